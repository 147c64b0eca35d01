/*
 * Keeps DragObj at the Scrollbar handle's x and y with z set to 0, at Start and on every value
 * change. For a bounce bed, it shows the bed's yuan while dragging and hides it when the mouse is
 * released.
 */
using UnityEngine;
public class CannonShot_DragObjCol : MonoBehaviour
{
    [Header("拖动对象,对象会自动附在自身位置")]
    public Transform DragObj;
    Vector3 V3;
    void Start()
    {
        // targetGraphic is the handle, so its position follows the slider value.
        V3 = transform.GetComponent<UnityEngine.UI.Scrollbar>().targetGraphic.transform.position;
        DragObj.position = new Vector3(V3.x, V3.y, 0);
        transform.GetComponent<UnityEngine.UI.Scrollbar>().onValueChanged.AddListener((a)=> {
            V3 = transform.GetComponent<UnityEngine.UI.Scrollbar>().targetGraphic.transform.position;
            DragObj.position = new Vector3(V3.x, V3.y, 0);
            ActiveQuan();
        });

    }
    void ActiveQuan()
    {
        if (DragObj.tag== "TanChuang")
        {
            if (DragObj.GetComponent<CannonShot_BouncyBedCol>().yuan)
            {
                DragObj.GetComponent<CannonShot_BouncyBedCol>().yuan.localScale = Vector3.one;
                // Puts yuan 0.5 behind the bed along z at full scale before showing it.
                DragObj.GetComponent<CannonShot_BouncyBedCol>().yuan.position=DragObj.transform.position+new Vector3(0,0,0.5f);
                DragObj.GetComponent<CannonShot_BouncyBedCol>().yuan.gameObject.SetActive(true);
            }
        }
    }
    private void Update()
    {
        // True only on the frame the left button is released.
        if (Input.GetMouseButtonUp(0))
        {
            if (DragObj.tag == "TanChuang")
            {
                if (DragObj.GetComponent<CannonShot_BouncyBedCol>().yuan)
                {
                    DragObj.GetComponent<CannonShot_BouncyBedCol>().yuan.gameObject.SetActive(false);
                }
            }
        }
    }
}
