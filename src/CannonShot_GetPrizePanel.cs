/*
 * Shows the sprite of the ball skin saved as currentBulletID each time it is enabled. Its confirm
 * button closes the panel, first reopening passPanel when that ID is below 27.
 */
using UnityEngine;
using UnityEngine.UI;

public class CannonShot_GetPrizePanel : MonoBehaviour
{
    public Image skinImg;
    public Button sureBtn;

    CannonShot_GameData data;
    public GameObject passPanel;
    void OnEnable()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;
        skinImg.sprite = Singleton<CannonShot_ResManager>.Instance.LoadBallSprits()[data.currentBulletID];
    }
    void Start()
    {
        sureBtn.onClick.AddListener(() =>
        {
            if (data.currentBulletID < 27)
            {
                passPanel.SetActive(true);
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        });
    }
}
