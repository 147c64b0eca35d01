using UnityEngine;

public class CannonShot_SelfRotateCol : MonoBehaviour {

    [Header("是否为顺时针")]
    public bool IsCw = true;

    [Header("转速")]
    public float RotateSpeed=30;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if (IsCw)
        {
            transform.Rotate(-Vector3.forward * Time.deltaTime * RotateSpeed);
        }
        else
        {
            transform.Rotate(Vector3.forward * Time.deltaTime * RotateSpeed);

        }
	}
}
