using UnityEngine;

public class CannonShot_TpCol : MonoBehaviour
{
    [Header("传送出口对象")]
    public Transform Tp_Exit;

    Vector3 v3Chu;
    float veValue;
    float du;
    float touYingValue;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Ball")
        {
            //计算速度方向 和初始速度大小
            v3Chu = other.transform.GetComponent<Rigidbody>().velocity;//得到初始速度
            veValue = v3Chu.magnitude;//得到速度大小
            v3Chu = v3Chu.normalized;//方向
            du = Vector3.Angle(transform.right, v3Chu);//求出进入传送口入射角
            other.transform.GetComponent<Rigidbody>().velocity = Vector3.zero;//把速度等于0

            //计算小球出口以传送口右方向为法线到传送口入射线的投影 
            touYingValue = Vector3.Dot(transform.right, other.transform.position - transform.position);//计算投影长度

            //设置小球传送到另一个传送口
            other.transform.position = Tp_Exit.transform.position - Tp_Exit.transform.right * touYingValue;

            //给予小球新方向
            Vector3 xinFangXiang = Quaternion.AngleAxis(du, -Tp_Exit.transform.forward) * -Tp_Exit.transform.right;
            //给小球给方向施加1个同大小的速度
            other.transform.GetComponent<Rigidbody>().velocity = xinFangXiang* veValue;

        }
    }
}
