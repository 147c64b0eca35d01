/*
 * Runs the daily sign-in panel. On enable it reads the shared game data and asks the lygame sign
 * service whether today can still be signed and how many consecutive days are recorded, then marks
 * that many day items as claimed. The plain button and the rewarded-ad button both sign through
 * GameSign.sign. On success, the reward is chosen from the consecutive count read before signing,
 * added to the data, saved, and the day marks are refreshed. Coin rewards then run InitCoin, which
 * flies pooled coin icons from the last marked day to the coin label and hides the panel
 * afterwards. Every coin amount on the ad route is three times the plain one.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

public class CannonShot_SignPanel : MonoBehaviour
{
    /// <summary>
    /// Fetched from CannonShot_DataManager on each enable. Rewards are written straight into it and
    /// persisted with SaveByJson.
    /// </summary>
    private CannonShot_GameData data;
    /// <summary>
    /// Day items in reward order. Child 2 of each is the claimed mark, shown for indices below
    /// continuousSignTimes. InitCoin uses items[continuousSignTimes - 1] as the coin start point.
    /// </summary>
    public Transform[] items;
    public Text coinCountTxt;
    public Text day7countTxt;
    public Button closeBtn;
    public Button signBtn;
    public Button signByAdsBtn;
    /// <summary>
    /// Consecutive sign count from GameSign.getSignNum, where -1 means it could not be read. The
    /// sign handlers switch on it as a zero-based day, so 0 pays the first day's reward and 6 the
    /// seventh.
    /// </summary>
    public int continuousSignTimes;
    public GameObject imgDiamond;

    /// <summary>
    /// True while gun 17 is not yet owned. It makes the seventh-day reward unlock that gun instead
    /// of paying coins.
    /// </summary>
    private bool isSkinPrize;
    private bool isCoinPrize;
    private int currentID;

    private List<Transform> coinsImg;

    /// <summary>
    /// Runs on every opening, so ad readiness and sign availability are rechecked each time the
    /// panel is shown.
    /// </summary>
    void OnEnable()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;
        coinCountTxt.text = "" + data.coinsCount;

        // Hides the reward popup that a previous sign may have left visible.
        imgDiamond.SetActive(false);

        //检查广告是否就绪
        if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[3]))
        {
            // The ad sign button appears only when the ad in slot 3 of AdList is ready at the
            // moment the panel opens.
            signByAdsBtn.gameObject.SetActive(true);
        }
        else {
            signByAdsBtn.gameObject.SetActive(false);
        }

        // Child 0 of each sign button acts as an overlay that is shown whenever signing is blocked
        // for today.
        if (lygame.GameSign.isNeedSign(Singleton<Const>.Instance.modeId))
        {
            signBtn.interactable = true;
            signByAdsBtn.interactable = true;

            signBtn.transform.GetChild(0).gameObject.SetActive(false);
            signByAdsBtn.transform.GetChild(0).gameObject.SetActive(false);

        }
        else
        {
            signBtn.interactable = false;
            signByAdsBtn.interactable = false;

            signBtn.transform.GetChild(0).gameObject.SetActive(true);
            signByAdsBtn.transform.GetChild(0).gameObject.SetActive(true);
        }

        // Owning gun 17 already switches the seventh-day reward to coins.
        if (data.gunList[17])
        {
            isSkinPrize = false;
        }
        else
        {
            isSkinPrize = true;
        }

        // Runs last, so a -1 count found here overrides buttons just enabled by the isNeedSign
        // check.
        CheckItemStatus();

    }

    /// <summary>
    /// Listeners are added once here rather than in OnEnable, so reopening the panel does not
    /// register duplicate handlers.
    /// </summary>
    void Start()
    {

        signBtn.onClick.AddListener(SignClick);
        signByAdsBtn.onClick.AddListener(SignByAdsClick);
        closeBtn.onClick.AddListener(ClosePanelClick);

    }

    /// <summary>
    /// Reads the consecutive count, restarts it when a cycle is complete or a day was missed, and
    /// then shows claimed marks for the first count items. Any failed read disables both sign
    /// buttons and returns before the marks are touched.
    /// </summary>
    private void CheckItemStatus()
    {

        continuousSignTimes = lygame.GameSign.getSignNum(Singleton<Const>.Instance.modeId);
        Debug.Log(continuousSignTimes);
        // A count of -1 blocks signing for this opening, leaving the marks as they were.
        if (continuousSignTimes == -1)
        {
            signBtn.interactable = false;
            signByAdsBtn.interactable = false;

            signBtn.transform.GetChild(0).gameObject.SetActive(true);
            signByAdsBtn.transform.GetChild(0).gameObject.SetActive(true);

            Debug.Log("Can't acquire continuous signTimes! SignIn forbidden.");
            return;
        }

        // A finished seven-day cycle restarts only when today still needs a sign. For example, a
        // count of 7 after already signing today keeps all seven marks until the next day.
        if (continuousSignTimes >= 7 && lygame.GameSign.isNeedSign(Singleton<Const>.Instance.modeId))
        {
            lygame.GameSign.resetSignNum(Singleton<Const>.Instance.modeId);

            //重置后需要重新读取
            continuousSignTimes = lygame.GameSign.getSignNum(Singleton<Const>.Instance.modeId);

            // The count is re-read after resetSignNum, so the marks and the reward switch use the
            // value the service now reports, and a failed re-read is handled like the first one.
            if (continuousSignTimes == -1)
            {
                signBtn.interactable = false;
                signByAdsBtn.interactable = false;

                signBtn.transform.GetChild(0).gameObject.SetActive(true);
                signByAdsBtn.transform.GetChild(0).gameObject.SetActive(true);

                Debug.Log("Reset: Can't acquire continuous signTimes! SignIn forbidden.");
                return;
            }
        }

        // A gap of more than one day between the last sign and today breaks the streak. For
        // example, a last sign two days ago gives an interval of 2 and resets the count, while
        // signing yesterday gives 1 and keeps it.
        if (lygame.GameSign.getLastAndCurrentIntervalSignDay(Singleton<Const>.Instance.modeId) > 1)
        {
            lygame.GameSign.resetSignNum(Singleton<Const>.Instance.modeId);

            //重置后需要重新读取
            continuousSignTimes = lygame.GameSign.getSignNum(Singleton<Const>.Instance.modeId);
            Debug.Log(continuousSignTimes);
            if (continuousSignTimes == -1)
            {
                signBtn.interactable = false;
                signByAdsBtn.interactable = false;

                signBtn.transform.GetChild(0).gameObject.SetActive(true);
                signByAdsBtn.transform.GetChild(0).gameObject.SetActive(true);

                Debug.Log("Reset: Can't acquire continuous signTimes! SignIn forbidden.");
                return;
            }
        }

        // For a count of 3, items 0, 1 and 2 show the claimed mark and the rest hide it.
        for (int i = 0; i < items.Length; i++)
        {
            if (i < continuousSignTimes)
            {
                items[i].GetChild(2).gameObject.SetActive(true);
            }
            else
            {
                items[i].GetChild(2).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Signs without an ad. The reward depends on continuousSignTimes as it stood before this sign,
    /// so a fresh streak with count 0 pays the first-day 200 coins.
    /// </summary>
    private void SignClick()
    {

        lygame.GameSign.sign(Singleton<Const>.Instance.modeId, delegate (int retCode)
        {

            // Only 0 grants a reward. The codes -1 and 1 each show a toast, and any other code is
            // ignored.
            if (retCode == 0)
            {
                //签到成功，一个model当天只能签到一次
                signBtn.interactable = false;
                signByAdsBtn.interactable = false;

                // Both buttons lock together because the ad route signs the same mode and could
                // not sign again today either.
                signBtn.transform.GetChild(0).gameObject.SetActive(true);
                signByAdsBtn.transform.GetChild(0).gameObject.SetActive(true);

                // Counts 0 to 5 pay 200 to 700 coins in steps of 100, and 6 is the seventh day. A
                // value outside 0 to 6 matches no case and grants nothing, although the sign has
                // already been recorded.
                switch (continuousSignTimes)
                {
                    case 0:
                        data.coinsCount += 200;
                        imgDiamond.gameObject.SetActive(true);
                        imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "200";
                        AudioManager.Instance.PlaySound(14, 1f);
                        // The data is saved before CheckItemStatus re-reads the count. InitCoin
                        // then indexes items with that re-read count to find its start point.
                        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                        CheckItemStatus();
                        StartCoroutine("InitCoin");
                        break;
                    case 1:
                        data.coinsCount += 300;
                        imgDiamond.gameObject.SetActive(true);
                        imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "300";
                        AudioManager.Instance.PlaySound(14, 1f);
                        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                        CheckItemStatus();
                        StartCoroutine("InitCoin");
                        break;
                    case 2:
                        data.coinsCount += 400;
                        imgDiamond.gameObject.SetActive(true);
                        imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "400";
                        AudioManager.Instance.PlaySound(14, 1f);
                        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                        CheckItemStatus();
                        StartCoroutine("InitCoin");
                        break;
                    case 3:
                        data.coinsCount += 500;
                        imgDiamond.gameObject.SetActive(true);
                        imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "500";
                        AudioManager.Instance.PlaySound(14, 1f);
                        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                        CheckItemStatus();
                        StartCoroutine("InitCoin");
                        break;
                    case 4:
                        data.coinsCount += 600;
                        imgDiamond.gameObject.SetActive(true);
                        imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "600";
                        AudioManager.Instance.PlaySound(14, 1f);
                        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                        CheckItemStatus();
                        StartCoroutine("InitCoin");
                        break;
                    case 5:
                        data.coinsCount += 700;
                        imgDiamond.gameObject.SetActive(true);
                        imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "700";
                        AudioManager.Instance.PlaySound(14, 1f);
                        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                        CheckItemStatus();
                        StartCoroutine("InitCoin");
                        break;
                    case 6:
                        // The skin branch unlocks and equips gun 17 without the popup or InitCoin,
                        // so the panel stays open instead of closing itself.
                        if (isSkinPrize)
                        {
                            data.gunList[17] = true;
                            data.currentGunID = 17;
                            Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                            CheckItemStatus();
                        }
                        else
                        {
                            data.coinsCount += 1500;
                            imgDiamond.gameObject.SetActive(true);
                            imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "1500";
                            AudioManager.Instance.PlaySound(14, 1f);
                            Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                            CheckItemStatus();
                            StartCoroutine("InitCoin");
                        }
                        break;
                }
            }
            else if (retCode == -1)
            {

                // -1 is treated as a network failure. Nothing is changed, and the buttons stay as
                // they were, so the player can retry.
                Debug.Log("Network Error. Sign in FAILED!");
                lygame.LyGames.showToast("网络异常，签到失败");

            }
            else if (retCode == 1)
            {

                Debug.Log("Sign in FAILED!");
                lygame.LyGames.showToast("签到失败");

            }
        });

    }

    /// <summary>
    /// Signs after a rewarded video from slot 4 of AdList. resultCallback only reports an ad that
    /// could not be shown, and playCloseCallback signs only when the video was watched to reward,
    /// so closing it early neither signs nor pays.
    /// </summary>
    private void SignByAdsClick()
    {

        lygame.OpenAdResultCallback resultCallback = delegate (bool isSucces)
        {
            if (!isSucces)
            {

                lygame.LyGames.showToast("暂无视频广告，请稍后再试");

            }
        };

        lygame.OnAdCloseCallback playCloseCallback = delegate (bool isReward)
        {

            if (isReward)
            {

                //签到
                lygame.GameSign.sign(Singleton<Const>.Instance.modeId, delegate (int retCode)
                {

                    if (retCode == 0)
                    {

                        //签到成功，一个model当天只能签到一次
                        signBtn.interactable = false;
                        signByAdsBtn.interactable = false;

                        signBtn.transform.GetChild(0).gameObject.SetActive(true);
                        signByAdsBtn.transform.GetChild(0).gameObject.SetActive(true);

                        // Same day mapping as SignClick with each amount tripled, for example 600
                        // for the first day and 2100 for the sixth. The seventh day pays 4500 when
                        // gun 17 is already owned.
                        switch (continuousSignTimes)
                        {
                            case 0:
                                data.coinsCount += 600;
                                imgDiamond.gameObject.SetActive(true);
                                imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "600";
                                AudioManager.Instance.PlaySound(14, 1f);
                                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                                CheckItemStatus();
                                StartCoroutine("InitCoin");
                                break;
                            case 1:
                                data.coinsCount += 900;
                                imgDiamond.gameObject.SetActive(true);
                                imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "900";
                                AudioManager.Instance.PlaySound(14, 1f);
                                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                                CheckItemStatus();
                                StartCoroutine("InitCoin");
                                break;
                            case 2:
                                data.coinsCount += 1200;
                                imgDiamond.gameObject.SetActive(true);
                                imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "1200";
                                AudioManager.Instance.PlaySound(14, 1f);
                                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                                CheckItemStatus();
                                StartCoroutine("InitCoin");
                                break;
                            case 3:
                                data.coinsCount += 1500;
                                imgDiamond.gameObject.SetActive(true);
                                imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "1500";
                                AudioManager.Instance.PlaySound(14, 1f);
                                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                                CheckItemStatus();
                                StartCoroutine("InitCoin");
                                break;
                            case 4:
                                data.coinsCount += 1800;
                                imgDiamond.gameObject.SetActive(true);
                                imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "1800";
                                AudioManager.Instance.PlaySound(14, 1f);
                                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                                CheckItemStatus();
                                StartCoroutine("InitCoin");
                                break;
                            case 5:
                                data.coinsCount += 2100;
                                imgDiamond.gameObject.SetActive(true);
                                imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "2100";
                                AudioManager.Instance.PlaySound(14, 1f);
                                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                                CheckItemStatus();
                                StartCoroutine("InitCoin");
                                break;
                            case 6:
                                if (isSkinPrize)
                                {
                                    // The seventh-day skin is the same whichever button was used;
                                    // only the coin alternative is tripled.
                                    data.gunList[17] = true;
                                    data.currentGunID = 17;
                                    Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                                    CheckItemStatus();
                                }
                                else
                                {
                                    data.coinsCount += 4500;
                                    imgDiamond.gameObject.SetActive(true);
                                    imgDiamond.transform.GetChild(0).GetComponent<Text>().text = "4500";
                                    AudioManager.Instance.PlaySound(14, 1f);
                                    Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                                    CheckItemStatus();
                                    StartCoroutine("InitCoin");
                                }
                                break;
                        }
                    }
                    else if (retCode == -1)
                    {
                        Debug.Log("Network Error. Sign in FAILED!");
                        lygame.LyGames.showToast("网络异常，签到失败");
                    }
                    else if (retCode == 1)
                    {
                        Debug.Log("Sign in FAILED!");
                        lygame.LyGames.showToast("签到失败");
                    }
                });
            }
        };

        //打开视频播放
        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[3], resultCallback, playCloseCallback);
    }
    /// <summary>
    /// Spawns 20 to 25 coin icons from the "UIPool" pool, one every 0.05 s. Each starts at a random
    /// point within 0.5 units of the last claimed day and tweens to the coin label over one second.
    /// The panel hides itself after the last one is spawned.
    /// </summary>
    private IEnumerator InitCoin()
    {

        // Rebuilt on each run, so coins from an earlier run are no longer referenced here.
        coinsImg = new List<Transform>();

        // The integer Random.Range excludes its upper bound, so coinNum is 20 to 25.
        int coinNum = Random.Range(20, 26);
        for (int i = 0; i < coinNum; i++)
        {
            Transform coin = PoolManager.Pools["UIPool"].Spawn("coin");
            coinsImg.Add(coin);

            Vector2 pos = Random.insideUnitCircle * 0.5f;
            // CheckItemStatus ran just before this coroutine started, so continuousSignTimes - 1
            // points at the last marked day. For example, a re-read count of 1 starts the coins at
            // items[0].
            coin.transform.position = new Vector3(items[continuousSignTimes - 1].position.x + pos.x, items[continuousSignTimes - 1].position.y + pos.y, items[continuousSignTimes - 1].position.z);
            // InQuint keeps each coin near its start before accelerating into the label. The data
            // total already includes the reward, so the first arriving coin sets both labels to
            // the final amount and later coins only repeat it.
            coin.transform.DOMove(coinCountTxt.transform.position, 1).SetEase(Ease.InQuint).OnComplete(()=>
            {
                
                coinCountTxt.text = "" + data.coinsCount;
                MonoSingleton<CannonShot_MainPanel>.Instance.coinCount.text = coinCountTxt.text;
                // Returning each coin to the pool on arrival keeps the pooled instances reusable
                // by the next reward.
                PoolManager.Pools["UIPool"].Despawn(coin);

            });
            yield return new WaitForSeconds(0.05f);
        }

        // Hides the panel about 1 to 1.25 s after the first spawn, which is coinNum times 0.05 s,
        // so the last coins are still in flight when it closes.
        gameObject.SetActive(false);
          
    }

    private void ClosePanelClick()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops InitCoin by the same string name it was started with. This matters because
    /// StopCoroutine with a string only affects coroutines that were started by name.
    /// </summary>
    void OnDisable()
    {
        StopCoroutine("InitCoin");
    }
}
