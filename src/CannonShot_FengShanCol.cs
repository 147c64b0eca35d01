/*
 * Holds FengForce, which CannonShot_BallCol reads on entering this fan's trigger and applies as
 * acceleration.
 */
using Timers;
using UnityEngine;

public class CannonShot_FengShanCol : MonoBehaviour
{
    [Header("作用到小球的风速")]
    public int FengForce=100;
    Transform Ball;
    bool isFeng;

    void Start()
    {



    }

    void Update()
    {
        
    }

    void FixedUpdate()
    {
       
        
    }
    
    

}
