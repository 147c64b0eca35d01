/*
 * Fail screen shown after a lost level. On each enable it may show an ad (from level 2 on), shows
 * the level number and one image per key held, and refreshes up to two promotion buttons. Retry
 * reloads the same level and swaps back to the game panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class CannonShot_FailPanel : MonoBehaviour
{
    public Button reTryBtn;
    public Button promoBtn1;
    public Button promoBtn2;
    public Text currentLv;
    public Image[] keyImg;
    public GameObject gamePanel;
    private CannonShot_GameData data;

    private lygame.IPromoteAppData iPromoteAppData_1;
    private lygame.IPromoteAppData iPromoteAppData_2;
    private void OnEnable()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;
        if (data.currentLv>1)
        {
            // Level 1 failures show no ad.
            lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[8]);
        }
        currentLv.text = data.currentLv.ToString();
        // Assumes keyCount is no larger than keyImg.Length.
        for (int i = 0; i < data.keyCount; i++)
        {
            keyImg[i].gameObject.SetActive(true);
        }
        CheckSDKButtonStatus();
        // OnEnable runs every time the panel opens, so old listeners are cleared first to keep
        // them from stacking.
        promoBtn1.onClick.RemoveAllListeners();
        promoBtn1.onClick.AddListener(()=> {
            Dictionary<string, string> p = new Dictionary<string, string>();
            // open() reports whether the promoted app opened; afterwards the click is logged and
            // both buttons are refreshed.
            if (iPromoteAppData_1.open())
            {
                p.Add("success", 1 + "");
            }
            else
            {
                p.Add("success", 0 + "");
            }
            lygame.LyAnalytics.eventNum("ht_click");
            CheckSDKButtonStatus();
        });
        promoBtn2.onClick.RemoveAllListeners();
        promoBtn2.onClick.AddListener(() => {
            Dictionary<string, string> p = new Dictionary<string, string>();
            if (iPromoteAppData_2.open())
            {
                p.Add("success", 1 + "");
            }
            else
            {
                p.Add("success", 0 + "");
            }
            lygame.LyAnalytics.eventNum("ht_click");
            CheckSDKButtonStatus();
        });
    }
    void Start()
    {
        reTryBtn.onClick.AddListener(ReSatrtGame);
        
    }
    private void ReSatrtGame()
    {
        // Flags the reload as a replay of the current level, then resets the counter and shows the
        // game panel.
        MonoSingleton<CannonShot_GameCol>.Instance.isOldLv = true;
        MonoSingleton<CannonShot_GameCol>.Instance.LoadLv();
        Singleton<CannonShot_DataManager>.Instance.currentCount=0;
        gamePanel.SetActive(true);
        gameObject.SetActive(false);
    }
    private void CheckSDKButtonStatus()
    {
        // Buttons whose data comes back null are hidden; the others have their media loaded.
        iPromoteAppData_1 = lygame.LyGames.fetchPromoteAppData("1");
        iPromoteAppData_2 = lygame.LyGames.fetchPromoteAppData("2");
        if (iPromoteAppData_1 != null)
        {
            promoBtn1.gameObject.SetActive(true);
            string url1 = iPromoteAppData_1.getIconUrl();
            StartCoroutine(CheckSDKButtonCoroutine(promoBtn1, url1));
        }
        else
        {
            promoBtn1.gameObject.SetActive(false);
        }
        if (iPromoteAppData_2 != null)
        {
            promoBtn2.gameObject.SetActive(true);
            string url2 = iPromoteAppData_2.getIconUrl();
            StartCoroutine(CheckSDKButtonCoroutine(promoBtn2, url2));
        }
        else
        {
            promoBtn2.gameObject.SetActive(false);
        }
    }
    private IEnumerator CheckSDKButtonCoroutine(Button button, string url)
    {
        // Waits for the download to finish, then hands the same URL to the button's VideoPlayer
        // and makes sure the button is visible.
        WWW targetFile = new WWW(url);
        yield return new WaitUntil(() => targetFile.isDone);
        targetFile.Dispose();
        button.GetComponent<VideoPlayer>().url= url;
        if (!button.gameObject.activeInHierarchy)
        {
            button.gameObject.SetActive(true);
            Debug.Log(button.name + " enabled.");
        }
    }
    private void OnDisable()
    {
        for (int i = 0; i < keyImg.Length; i++)
        {
            // All key images are hidden here so the next OnEnable can show exactly keyCount of
            // them.
            keyImg[i].gameObject.SetActive(false);//闭合所有钥匙图片
        }
        Singleton<CannonShot_DataManager>.Instance.currentCount = 0;
    }
}
