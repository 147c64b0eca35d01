/*
 * Spins the object about its local Y axis by speed degrees every frame.
 */
using UnityEngine;

public class CannonShot_GunSkinCol : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        transform.Rotate(Vector3.up * speed);
    }

    public float speed = 1.5f;
}
