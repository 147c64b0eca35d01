/*
 * Each time this pooled object is enabled, it returns itself to the "TX" pool after one second.
 */
using UnityEngine;

public class CannonShot_TXDesCol : MonoBehaviour
{

    private float delay = 1;
    void Start()
    {
        
    }
    private void OnEnable()
    {
        Invoke("Des", delay);
    }
    private void Des()
    {
        PathologicalGames.PoolManager.Pools["TX"].Despawn(transform);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
