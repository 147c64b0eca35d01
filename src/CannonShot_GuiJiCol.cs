/*
 * Each time a pooled preview ball is enabled, it returns itself to the "GuiJi" pool two seconds
 * later.
 */
using PathologicalGames;
using UnityEngine;

public class CannonShot_GuiJiCol : MonoBehaviour
{

    private void OnEnable()
    {
        Invoke("DespawnGameObject",2);
    }

    private void DespawnGameObject()
    {
        PoolManager.Pools["GuiJi"].Despawn(transform);
    }
}
