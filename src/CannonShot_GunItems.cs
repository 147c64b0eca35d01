/*
 * Represents one gun skin tile identified by itemId. On enable it shows the gun's sprite, and
 * covers it with a mask sprite when data.gunList marks the gun unowned. It also asks skinPanel to
 * highlight the tile if it is the selected gun. Clicking an owned tile saves it as currentGunID,
 * moves the highlight and tells skinPanel which gun was chosen; clicks on unowned tiles do
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CannonShot_GunItems : MonoBehaviour
{
    public int itemId;
    public CannonShot_SkinPanel skinPanel;
    CannonShot_GameData data;
    void OnEnable()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;
        transform.GetChild(0).GetComponent<Image>().sprite = Singleton<CannonShot_ResManager>.Instance.LoadGunSprits()[itemId];
        if (data.gunList[itemId])
        {
            transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            transform.GetChild(1).gameObject.SetActive(true);
            transform.GetChild(1).GetComponent<Image>().sprite = Singleton<CannonShot_ResManager>.Instance.LoadGunMaskSprits()[itemId];
        }
        if (data.currentGunID == itemId)
        {
            skinPanel.ChangeCurrentChoose(transform);
        }
    }

    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(ChooseCurrentSkin);
    }

    void ChooseCurrentSkin()
    {
        if (data.gunList[itemId])
        {
            data.currentGunID = itemId;

            skinPanel.ChangeCurrentChoose(transform);
            Singleton<CannonShot_DataManager>.Instance.SaveByJson();
            skinPanel.ChooseCurrentGunSkin(itemId);
        }
    }
}
