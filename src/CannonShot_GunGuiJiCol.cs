/*
 * Draws a dotted aiming guide for the parent cannon. At Start it launches a physics preview ball
 * from the muzzle with the gun's Force and creates nine hidden, fading dots. Once that ball has a
 * nonzero velocity, Update passes it to setTrajectoryPoints, which places the dots along the
 * projectile curve. For a rotating gun, a looping 0.01-second timer keeps launching new preview
 * balls while the gun reports isPress, so the guide follows the turning muzzle.
 */
using System.Collections.Generic;
using Timers;
using UnityEngine;
using PathologicalGames;

public class CannonShot_GunGuiJiCol : MonoBehaviour
{
    private GameObject TrajectoryPointPrefeb;
    private float jiange = 0.1f;
    private int numOfTrajectoryPoints = 9;
    /// <summary>
    /// True means the current preview ball's velocity has already been used; false makes Update
    /// read the next one.
    /// </summary>
    private bool isBallMove;
    private bool isGunRotate;
    private bool isPress;
    private Transform firePos;
    private Transform ball2d;
    private List<GameObject> trajectoryPoints;
    private Vector3 velocity;
    private int Force;
    private CannonShot_GunCol gunCol;
    private void Start()
    {
        gunCol = transform.parent.GetComponent<CannonShot_GunCol>();
        // These are copied once here, so later changes on the gun are not seen, except isPress,
        // which the timer reads from gunCol directly.
        isBallMove = gunCol.isBallMove;
        isGunRotate = gunCol.isGunRotate;
        isPress = gunCol.isPress;

        TrajectoryPointPrefeb = Resources.Load<GameObject>("Prefabs/guiji");
        Force = gunCol.Force;
        //将炮口对象作为辅助对象的父对象处理
        firePos = transform.GetChild(0);
        // The muzzle is moved up to the gun as a sibling of this object, and firePos keeps the
        // reference to it.
        transform.GetChild(0).SetParent(transform.parent);
        //生成辅助轨迹点对象
        trajectoryPoints = new List<GameObject>();
        ball2d = PoolManager.Pools["GuiJi"].Spawn("guiji1");
        ball2d.position = firePos.position;
        ball2d.rotation = firePos.rotation;
        ball2d.GetComponent<Rigidbody2D>().AddForce(ball2d.forward * Force);
        for (int i = 0; i < numOfTrajectoryPoints; i++)
        {
            //创建辅助轨迹点对象
            GameObject dot = Instantiate(TrajectoryPointPrefeb);
            dot.GetComponent<Renderer>().enabled = false;//辅助开始先不显示

            // Alpha falls by 0.07 per dot, from 1 for the first dot to 0.44 for the ninth.
            dot.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1 - 0.07f * i);
            dot.transform.SetParent(transform.parent);
            trajectoryPoints.Insert(i, dot);
        }
        if (isGunRotate)
        {
            MonoSingleton<TimersManager>.Instance.SetLoopableTimer(this, 0.01f, () =>
            {
                if (gunCol.isPress)
                {
                    //生成辅助轨迹点对象
                    ball2d = PoolManager.Pools["GuiJi"].Spawn("guiji1");
                    ball2d.position = firePos.position;
                    ball2d.rotation = firePos.rotation;
                    ball2d.GetComponent<Rigidbody2D>().AddForce(ball2d.transform.forward * Force);
                    // Setting this false makes Update wait for the new ball's velocity and redraw.
                    // When the gun is not pressed, the dots stay where they are.
                    isBallMove = false;
                }
                else
                {
                    isBallMove = true;
                }

            });
        }

    }

    private void Update()
    {
        if (ball2d != null)
        {
            if (!isBallMove)
            {
                // Force from AddForce shows up as velocity only after a physics step, so Update
                // polls until it is nonzero and then draws once.
                if (ball2d.GetComponent<Rigidbody2D>().velocity != Vector2.zero)
                {
                    isBallMove = true;
                    velocity = ball2d.GetComponent<Rigidbody2D>().velocity;
                    setTrajectoryPoints(firePos.position, velocity);
                }
                else
                {
                    isBallMove = false;
                }
            }
        }
    }

    /// <summary>
    /// 设置辅助轨迹点
    /// </summary>
    /// <param name="pStartPosition">轨迹的位置</param>
    /// <param name="pVelocity">初始速度</param>
    void setTrajectoryPoints(Vector3 pStartPosition, Vector3 pVelocity)
    {
        float velocity = Vector3.Magnitude(pVelocity); //初始速度大小 
        float angle = Mathf.Rad2Deg * (Mathf.Atan2(pVelocity.y, pVelocity.x)); //初始速度向量与水平方向的夹角 弧度转化为角度
        float fTime = 0;//时间

        // Dots sit at t = 0.1, 0.2 … 0.9 seconds.
        fTime += jiange;
        for (int i = 0; i < numOfTrajectoryPoints; i++)
        {
            // This is projectile motion: x = v t cos a, y = v t sin a − g t²/2. For velocity (5,
            // 5), g 9.81 and t 0.1, dx is 0.5 and dy is 0.451.
            float dx = velocity * fTime * Mathf.Cos(angle * Mathf.Deg2Rad);
            float dy = velocity * fTime * Mathf.Sin(angle * Mathf.Deg2Rad) - (Physics2D.gravity.magnitude * fTime * fTime / 2.0f);
            Vector3 pos = new Vector3(pStartPosition.x + dx, pStartPosition.y + dy, 0);
            if (!isGunRotate)
            {
                trajectoryPoints[i].transform.position = pos;
            }
            else
            {
                // When the gun rotates, each dot moves 10 percent of the way per update, so the
                // guide glides instead of jumping.
                trajectoryPoints[i].transform.position = Vector3.Lerp(trajectoryPoints[i].transform.position, pos, 0.1f);
            }
        
            trajectoryPoints[i].GetComponent<Renderer>().enabled = true;
            //指向
            trajectoryPoints[i].transform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(pVelocity.y - Physics.gravity.magnitude * fTime, pVelocity.x) * Mathf.Rad2Deg);
            fTime += jiange;
        }
    }
}
