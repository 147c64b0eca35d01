/*
 * Restarts the "dianzi" animation from its beginning whenever a collision with this object ends.
 */
using UnityEngine;

public class SkinTanChuangCol : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        animator = GetComponent<Animator>();
	}
	
	void OnCollisionExit (Collision collision)
    {
        animator.Play("dianzi",0,0);
    }

    private Animator animator;
}
