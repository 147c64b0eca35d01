/*
 * Holds the multiplier CannonShot_BallCol applies to a ball leaving this bed, and at Start moves
 * the third child (yuan) up to the bed's parent.
 */
using UnityEngine;

public class CannonShot_BouncyBedCol : MonoBehaviour
{
    /// <summary>
    /// 弹力系数
    /// </summary>
    public float BouncyValue=1;
    public Transform yuan;
    private Animator animator;
    void Start()
    {
        // yuan is taken from the children only when there are at least three.
        if (transform.childCount >= 3)
        {
            yuan = transform.GetChild(2);
        }

        animator=GetComponent<Animator>();

        yuan.SetParent(transform.parent);

    }

    private void OnEnable()
    {
        
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.transform.tag == "Ball")
        {
        }
    }

}
