/*
 * Shows one ball-skin slot in the skin panel and lets the player equip it only if it is owned. On
 * each enable it reloads the shared data, draws the ball icon, shows an overlay with the skin
 * image when the skin is not owned, and marks itself as selected if it is the current skin.
 */
using UnityEngine;
using UnityEngine.UI;

public class CannonShot_BulletItems : MonoBehaviour
{
    public int itemId;
    public CannonShot_SkinPanel skinPanel;
    private CannonShot_GameData data;
    private void OnEnable()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;
        transform.GetChild(0).GetComponent<Image>().sprite = Singleton<CannonShot_ResManager>.Instance.LoadBallSprits()[itemId];
        if (data.bulletList[itemId] == true)
        {
            // Child 1 is the not-owned overlay, so it is hidden for owned skins.
            transform.GetChild(1).gameObject.SetActive(false);
        }
        else if (data.bulletList[itemId] == false)
        {
            transform.GetChild(1).gameObject.SetActive(true);
            transform.GetChild(1).GetComponent<Image>().sprite = Singleton<CannonShot_ResManager>.Instance.LoadBulletSkinSprits()[itemId];
        }
        if (data.currentBulletID == itemId)
        {
            skinPanel.ChangeCurrentChoose(transform);
        }
    }
    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(ChooseCurrentSkin);

    }
    private void ChooseCurrentSkin()
    {
        Debug.Log(itemId);
        // Clicks on unowned skins are ignored.
        if (data.bulletList[itemId])
        {
            
            data.currentBulletID = itemId;
            skinPanel.ChangeCurrentChoose(transform);
            Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        }
    }
}
