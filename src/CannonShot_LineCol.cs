/*
 * Draws a dotted aiming arc. A pooled probe body is fired from firePos with Force, and once its
 * Rigidbody2D reports a nonzero velocity, Update captures that velocity. setTrajectoryPoints then
 * lays nine dots along the matching parabola from this object's position. When isGunMove is set, a
 * 0.01 s looping timer keeps firing fresh probes while isPress is true, so the arc tracks the gun;
 * releasing freezes the arc.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class CannonShot_LineCol : MonoBehaviour
{
    public GameObject TrajectoryPointPrefeb;
    public Transform firePos;
    public bool isBallMove;
    public bool isGunMove;
    public bool isPress;
    Transform ball;
    List<GameObject> trajectoryPoints;
    Vector3 velocity;
    /// <summary>
    /// Fixed at 9 dots; each dot's alpha drops by 0.07 per index.
    /// </summary>
    int numOfTrajectoryPoints = 9;
    public float offset;
    float trajectoryPointSpeed;
    public int Force = 500;
    /// <summary>
    /// Time step in seconds between dots; the first dot sits at t = jiange, not at 0.
    /// </summary>
    public float jiange = 0.1f;


    void OnEnable()
    {
        isBallMove = false;
    }
    void Start()
    {
        trajectoryPoints = new List<GameObject>();
        // The probe is a pooled physics body. Only its resulting velocity is used, never its
        // actual path.
        ball = PoolManager.Pools["GuiJi"].Spawn("guiji1");
        ball.position = firePos.position;
        ball.rotation = firePos.rotation;
        ball.GetComponent<Rigidbody2D>().AddForce(ball.transform.forward * Force);

        for (int i = 0; i < numOfTrajectoryPoints; i++)
        {
            GameObject dot = Instantiate(TrajectoryPointPrefeb);
            dot.GetComponent<Renderer>().enabled = false;
            // Alpha runs from 1 for dot 0 down to 0.44 for dot 8. Renderers stay off until
            // setTrajectoryPoints first places the dots.
            dot.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1 - 0.07f * i);
            dot.transform.SetParent(transform);
            trajectoryPoints.Insert(i, dot);
        }

        if (isGunMove)
        {
            // While pressed, each tick replaces the tracked probe and clears isBallMove, so Update
            // recomputes the dots from the new velocity. Releasing sets isBallMove, which stops
            // updates and freezes the dots.
            MonoSingleton<Timers.TimersManager>.Instance.SetLoopableTimer(this, 0.01f, () =>
            {
                if (isPress)
                {
                    ball = PoolManager.Pools["GuiJi"].Spawn("guiji1");
                    ball.transform.position = firePos.position;
                    ball.transform.rotation = firePos.rotation;
                    ball.GetComponent<Rigidbody2D>().AddForce(ball.transform.forward * Force);
                    isBallMove = false;
                }
                else
                {
                    isBallMove = true;
                }
            });
        }
    }

    public void Update()
    {
        if (ball != null)
        {
            //isBallMove为bool变量，判定子弹是不否进入运动状态
            //ball.GetComponent<Rigidbody2D>().velocity 判定子弹是否拥有加速度
            if (!isBallMove)
            {
                // The velocity is read once per probe, on the first frame it is nonzero. The dots
                // start at this object's position, not at firePos.
                if (ball.GetComponent<Rigidbody2D>().velocity != Vector2.zero)
                {
                    isBallMove = true;
                    velocity = ball.GetComponent<Rigidbody2D>().velocity;
                    Debug.Log(velocity);
                    setTrajectoryPoints(transform.position, velocity);
                }
            }

        }
    }

    void setTrajectoryPoints(Vector3 pStartPosition, Vector3 pVelocity)
    {
        //求击打出来的真实速度
        float velocity = Vector3.Magnitude(pVelocity);
        //求出发射角度
        float angle = Mathf.Rad2Deg * (Mathf.Atan2(pVelocity.y, pVelocity.x));

        float fTime = 0;
        //下一个点的间距
        fTime += jiange;
        for (int i = 0; i < numOfTrajectoryPoints; i++)
        {
            // Projectile motion example: for speed 10 at 45°, jiange 0.1 and gravity 9.81, the
            // first dot lands at dx 0.707 and dy 0.707 − 0.049 = 0.658.
            float dx = velocity * fTime * Mathf.Cos(angle * Mathf.Deg2Rad);
            float dy = velocity * fTime * Mathf.Sin(angle * Mathf.Deg2Rad) - (Physics2D.gravity.magnitude * fTime * fTime / 2.0f);
            Vector3 pos = new Vector3(pStartPosition.x + dx, pStartPosition.y + dy, 0);
            if (!isGunMove)
            {
                trajectoryPoints[i].transform.position = pos;
            }
            else
            {
                // When the gun moves, each recompute moves a dot 10% of the way to its new spot,
                // smoothing the arc.
                trajectoryPoints[i].transform.position = Vector3.Lerp(trajectoryPoints[i].transform.position, pos, 0.1f);
            }
            trajectoryPoints[i].GetComponent<Renderer>().enabled = true;
            // Each dot faces its flight direction at time t, the angle of (vx, vy − g·t), with g
            // taken from the 3D physics gravity.
            trajectoryPoints[i].transform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(pVelocity.y - Physics.gravity.magnitude * fTime, pVelocity.x) * Mathf.Rad2Deg);
            //得到下个点的位置
            fTime += jiange;
        }
    }
}
