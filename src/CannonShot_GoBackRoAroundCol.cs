/*
 * Swings an object back and forth along an arc around AroundPos in the XY plane. The Rota
 * coroutine flips direction every GoBack_Time seconds and stops rotation for GoBack_TimeJianGe
 * between legs, while Update does the turning at RotateSpeed degrees per second.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class CannonShot_GoBackRoAroundCol : MonoBehaviour
{
    // 围绕的点
    [Header("围绕的点")] 
    public Transform AroundPos;
    //旋转速度/每秒
    [Header("旋转速度/每秒")]
    public int RotateSpeed = 30;
    //来回需要的时间
    [Header("来回需要的时间")]
    public float GoBack_Time = 2;
    //来回的时间间隔
    [Header("来回的时间间隔")]
    public float GoBack_TimeJianGe;
    public bool IsShunShi = true;
    private bool IsRotate = true;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine("Rota");
    }

    private IEnumerator Rota()
    {
        while (true)
        {
            // With GoBack_Time 2 and RotateSpeed 30, each leg covers about 60 degrees. After the
            // pause, the opposite direction brings the object back over the same arc.
            yield return new WaitForSeconds(GoBack_Time);
            IsShunShi = !IsShunShi;
            IsRotate = false;
            yield return new WaitForSeconds(GoBack_TimeJianGe);
            IsRotate = true;
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        if (IsRotate)
        {
            if (IsShunShi)
            {
                // -forward and forward give opposite directions of rotation about the pivot's Z
                // axis.
                transform.RotateAround(AroundPos.position, -Vector3.forward, RotateSpeed * Time.deltaTime);
            }
            else
            {
                transform.RotateAround(AroundPos.position, Vector3.forward, RotateSpeed * Time.deltaTime);

            }
        }
    }
}
