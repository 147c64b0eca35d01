/*
 * Drives a UI button that rotates another object while it is held. Start centres RotateObj on the
 * button in X and Y with Z at 0, picks the button sprite from a digit in RotateObj's material name
 * and sizes the button to 200 by 200. PointDown and PointUp switch rotation on and off, and Update
 * turns RotateObj about its Z axis at RotateSpeed degrees per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class CannonShot_RotateObjCol : MonoBehaviour {

    [Header("旋转对象")]
    public Transform RotateObj;

    [Header("转速")]
    public float RotateSpeed = 45f;
    private bool StartRotate;
    private int index;
	// Use this for initialization
	void Start () {
        Vector3 center = transform.position;
        RotateObj.transform.position = new Vector3(center.x, center.y, 0);
        string name = RotateObj.GetComponent<Renderer>().material.name;
        // Digits are checked from 1 to 4 in order, so the first match wins: a name containing both
        // 1 and 3 gives 1. A name with none of them falls back to sprite 5.
        if (name.Contains("1"))
        {
            index = 1;
        }
        else if (name.Contains("2"))
        {
            index = 2;
        }
        else if (name.Contains("3"))
        {
            index = 3;
        }
        else if (name.Contains("4"))
        {
            index = 4;
        }
        else
        {
            index = 5;
        }
        transform.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("UI/rotate" + index);
        GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 200);
        GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 200);
    }
	
	// Update is called once per frame
	void Update () {
        if (StartRotate)
        {
            RotateObj.Rotate(-Vector3.forward * Time.deltaTime * RotateSpeed);
        }
	}

    public void PointDown()
    {
        StartRotate = true;
    }

    public void PointUp()
    {
        StartRotate = false;
    }
}
