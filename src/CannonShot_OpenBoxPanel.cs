/*
 * Runs the chest-opening screen. Each enable resets the click counter, key icons and box buttons,
 * and picks the first unowned bullet skin at index 27 or above as the prize, writing its id into
 * every box item. CheckBtnStatu locks the boxes once keys run out and offers either a rewarded ad
 * for three more keys or a give-up button. GiveUpLottory saves, reloads the level through the game
 * controller and returns to the game panel.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class CannonShot_OpenBoxPanel : MonoBehaviour
{
    public Text coinCount;
    public Image bulletSkinImg;
    public Transform[] boxBtn;
    public Button getKeyBtn;
    public Button giveUpBtn;
    /// <summary>
    /// Reset to 0 on every enable and compared with 9 in CheckBtnStatu to decide whether the key ad
    /// is still offered.
    /// </summary>
    public int clickCount;
    public CannonShot_GameData data;
    public GameObject gamePanel;
    public GameObject getPrizePanel;
    public GameObject keyImg;
    private int coins;
    private int id;

    private void OnEnable()
    {

        data = Singleton<CannonShot_DataManager>.Instance.data;
        coinCount.text = data.coinsCount.ToString();
        clickCount = 0;
        AudioManager.Instance.PlaySound(18, 1.0F);
        giveUpBtn.gameObject.SetActive(false);
        getKeyBtn.gameObject.SetActive(false);
        keyImg.SetActive(true);
        // Shows all three key icons' inner images; HideKeyImg turns one off by its index.
        keyImg.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        keyImg.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
        keyImg.transform.GetChild(2).GetChild(0).gameObject.SetActive(true);

        // If every bullet at index 27 or above is owned, id stays 0 and the skin image keeps its
        // previous sprite. If 27 and 28 are owned but 29 is not, id becomes 29.
        id = 0;
        for (int i = 27; i < data.bulletList.Count; i++)
        {
            if (data.bulletList[i]==false)
            {
                id = i;
                bulletSkinImg.sprite = Singleton<CannonShot_ResManager>.Instance.LoadBallSprits()[i];
                break;
            }
        }

        // Resets each box: child 0 is hidden, children 1 and 3 are shown, child 1's Button is made
        // clickable, and the prize id is written into the box's item component.
        for (int i = 0; i < boxBtn.Length; i++)
        {
            boxBtn[i].GetChild(0).gameObject.SetActive(false);
            boxBtn[i].GetChild(1).gameObject.SetActive(true);
            boxBtn[i].GetChild(3).gameObject.SetActive(true);
            boxBtn[i].GetChild(1).GetComponent<Button>().interactable = true;
            boxBtn[i].GetComponent<CannonShot_BoxBtnItems>().id = id;
        }
    }
    void Start()
    {
        getKeyBtn.onClick.AddListener(GetKeyByAds);
        giveUpBtn.onClick.AddListener(GiveUpLottory);
    }

    /// <summary>
    /// Does nothing while keys remain. At 0 keys it hides the key row and disables every box. It
    /// then offers only give-up after 9 or more clicks, otherwise the key ad if slot 1 is ready,
    /// otherwise give-up.
    /// </summary>
    public void CheckBtnStatu()
    {
        if (data.keyCount<=0)
        {
            keyImg.SetActive(false);
            for (int i = 0; i < boxBtn.Length; i++)
            {
                boxBtn[i].GetChild(1).GetComponent<Button>().interactable = false;
            }
            if (clickCount>=9)
            {
                getKeyBtn.gameObject.SetActive(false);
                giveUpBtn.gameObject.SetActive(true);
            }
            else if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[1]))
            {
                getKeyBtn.gameObject.SetActive(true);
                // Invoke finds the method by its string name, so renaming ShowGiveUpBtn stops the
                // delayed give-up button without any compile error.
                Invoke("ShowGiveUpBtn",0.5f);
            }
            else
            {
                getKeyBtn.gameObject.SetActive(false);
                giveUpBtn.gameObject.SetActive(true);
            }
            
        }
    }

    public void HideKeyImg(int i)
    {
        keyImg.transform.GetChild(i).GetChild(0).gameObject.SetActive(false);

    }
    public void MoveCoins(Transform tr)
    {

    }

    /// <summary>
    /// Rewarded ad slot 1. A rewarded close adds 3 keys, hides both buttons, restores the three key
    /// icons and makes the boxes clickable again. Nothing is saved here; the save happens in
    /// GiveUpLottory.
    /// </summary>
    private void GetKeyByAds()
    {
        lygame.OpenAdResultCallback openCallback = (isSucces) =>
        {
            if (isSucces==false) lygame.LyGames.showToast("暂无视频广告，请稍后再试");
        };
        lygame.OnAdCloseCallback closeCallback = (isReward) =>
        {
            Debug.Log(isReward);
            if (isReward)
            {
                Debug.Log("回调成功");
                data.keyCount += 3;
                getKeyBtn.gameObject.SetActive(false);
                giveUpBtn.gameObject.SetActive(false);
                keyImg.SetActive(true);
                keyImg.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                keyImg.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                keyImg.transform.GetChild(2).GetChild(0).gameObject.SetActive(true);
                for (int i = 0; i < boxBtn.Length; i++)
                {
                    boxBtn[i].GetChild(1).GetComponent<Button>().interactable = true;
                }
                Debug.Log("回调完成");

            }
        };
        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[1], openCallback, closeCallback);
    }


    void ShowGiveUpBtn()
    {
        giveUpBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// Saves before reloading the level, then resets the data manager's currentCount to 0 and swaps
    /// this panel for the game panel.
    /// </summary>
    public void GiveUpLottory()
    {

        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        MonoSingleton<CannonShot_GameCol>.Instance.LoadLv();
        Singleton<CannonShot_DataManager>.Instance.currentCount = 0;
        gamePanel.SetActive(true);
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {

    }
}
