/*
 * Drives the level-complete screen of a cannon-shot level. On enable it grants coins, shows the
 * collected keys, scores the run as zero to three stars, and uses the star count to decide how far
 * the progress bar of the next locked gun skin grows. A looping timer then animates that growth. A
 * full bar offers the skin through a rewarded ad or a give-up choice, while three keys route the
 * player to the key box panel instead. Each exit path saves the shared game data, reloads a level
 * through the game controller, resets the run counter and swaps panels. OnDisable restores the
 * screen for its next showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using lygame;
using PathologicalGames;
using Timers;
using UnityEngine;
using UnityEngine.UI;

public class CannonShot_PassPanel : MonoBehaviour
{
    public Text currentLv;
    public Text jinduTxt;
    public Image skinImg;
    public Image skinBgImg;
    public GameObject[] key;
    public GameObject[] starImg;

    public Button nextBtn;
    public Button unlockBtn;
    public Button reStartBtn;
    public Button giveUpBtn;
    public Button boxBtn;
    public Button promoBtn1;
    public Button promoBtn2;
    public Button getCoinBtn;
    public Button commentBtn;
    public Button closeBtn;

    public GameObject mainPanel;
    public GameObject gamePanel;
    public GameObject getPrizePanel;
    public GameObject keyBoxPanel;

    public GameObject tip1;
    public GameObject tip2;
    public GameObject pifu;
    public GameObject commentPanel;

    public Transform skinPos;

    /// <summary>
    /// Shared saved data, fetched from the data manager on every enable; changes made here persist
    /// only when a later path calls SaveByJson.
    /// </summary>
    private CannonShot_GameData data;
    /// <summary>
    /// Total bullets across all entries of the level config's BulletCount list, rebuilt from zero
    /// on each enable.
    /// </summary>
    private int bulletCount;
    /// <summary>
    /// Total required hits across the level config's WinCount list; a run scoring below this earns
    /// no star.
    /// </summary>
    private int winCount;
    /// <summary>
    /// Width of one star band: 32.5% of the bullets left over beyond the win requirement, truncated
    /// to an int.
    /// </summary>
    private int ballCount;
    /// <summary>
    /// Amount added to the skin bar for this result: 0.04, 0.08 or 0.12 for one, two or three
    /// stars; when no star branch matches, the previous value is left in place.
    /// </summary>
    private double schedule;
    /// <summary>
    /// Looping timer created by IncreaseProgress, kept so OnDisable can clear it.
    /// </summary>
    private Timer timer;
    private void OnEnable()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;
        // Tested before currentLv is incremented at the end of this method, so the ad opens on
        // every result screen except the one after level 1.
        if (data.currentLv > 1)
        {
            LyAds.openAd(Singleton<Const>.Instance.AdList[8]);
        }

        if (data.currentLv == 1 && LyGames.isComment())
        {
            commentPanel.SetActive(true);
            // OnEnable runs on every showing, so old handlers are removed first; otherwise each
            // showing would stack another handler and repeat the 50-coin reward.
            commentBtn.onClick.RemoveAllListeners();
            commentBtn.onClick.AddListener(delegate
            {
                LyGames.openComment(delegate
                {
                    data.coinsCount += 50;
                    Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                    commentPanel.SetActive(false);
                });
            });
            closeBtn.onClick.RemoveAllListeners();
            closeBtn.onClick.AddListener(delegate { commentPanel.SetActive(false); });
        }

        currentLv.text = data.currentLv.ToString();
        // Every completion grants 30 coins, but they are written to disk only by a later
        // SaveByJson call.
        data.coinsCount += 30;
        // keyCount must not exceed key.Length; OnDisable hides the first three entries again.
        for (int i = 0; i < data.keyCount; i++)
        {
            key[i].SetActive(true);
        }

        AudioManager.Instance.PlaySound(19, 1);
        AudioManager.Instance.PlaySound(20);
        bulletCount = 0;
        winCount = 0;
        for (int i = 0;
             i < Singleton<CannonShot_BinDataReader>.Instance
                 .GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).BulletCount.Count;
             i++)
        {
            bulletCount += Singleton<CannonShot_BinDataReader>.Instance
                .GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).BulletCount[i];
        }

        for (int i = 0;
             i < Singleton<CannonShot_BinDataReader>.Instance
                 .GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).WinCount.Count;
             i++)
        {
            winCount += Singleton<CannonShot_BinDataReader>.Instance
                .GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).WinCount[i];
        }

        // Example: 60 bullets and 20 wins give (60 - 20) * 0.325 = 13. A score of 20–32 earns one
        // star, 33–45 two stars, and 46 or more three stars.
        ballCount = (int)((bulletCount - winCount) * 0.325f);
        // Scores below winCount match no branch, so no star is shown and no sound plays.
        if (Singleton<CannonShot_DataManager>.Instance.currentCount >= winCount &&
            Singleton<CannonShot_DataManager>.Instance.currentCount < winCount + ballCount)
        {
            starImg[0].gameObject.SetActive(true);
            AudioManager.Instance.PlaySound(21);
            starImg[1].gameObject.SetActive(false);
            starImg[2].gameObject.SetActive(false);
            schedule = .04;
        }
        else if (Singleton<CannonShot_DataManager>.Instance.currentCount >= winCount + ballCount &&
                 Singleton<CannonShot_DataManager>.Instance.currentCount < winCount + ballCount * 2)
        {
            starImg[0].gameObject.SetActive(true);
            AudioManager.Instance.PlaySound(21);

            starImg[1].gameObject.SetActive(true);
            AudioManager.Instance.PlaySound(21);
            starImg[2].gameObject.SetActive(false);
            schedule = .08;
        }
        else if (Singleton<CannonShot_DataManager>.Instance.currentCount >= winCount + ballCount * 2)
        {
            starImg[0].gameObject.SetActive(true);
            AudioManager.Instance.PlaySound(21);
            starImg[1].gameObject.SetActive(true);
            AudioManager.Instance.PlaySound(21);
            starImg[2].gameObject.SetActive(true);
            AudioManager.Instance.PlaySound(21);
            schedule = .12;
        }
        // Every action button starts hidden; the branches below or the timer in IncreaseProgress
        // reveal the right ones.
        unlockBtn.gameObject.SetActive(false);
        giveUpBtn.gameObject.SetActive(false);
        nextBtn.gameObject.SetActive(false);
        boxBtn.gameObject.SetActive(false);
        reStartBtn.gameObject.SetActive(false);
        getCoinBtn.gameObject.SetActive(false);

        tip1.SetActive(true);
        tip2.SetActive(false);
        // The progress bar appears only while newSkinID indexes a gun that is not yet owned;
        // otherwise the bar is hidden and the buttons are chosen at once.
        if (data.newSkinID < data.gunList.Count && !data.gunList[data.newSkinID])
        {
            skinBgImg.sprite = Singleton<CannonShot_ResManager>.Instance.LoadGunBgSprits()[data.newSkinID];
            skinImg.sprite = Singleton<CannonShot_ResManager>.Instance.LoadGunSkinSprits()[data.newSkinID];
            skinImg.fillAmount = (float) data.currentSkinSchedule;
            jinduTxt.text = Mathf.Round(skinImg.fillAmount * 100) + "%";
            // Invoked by name after one second, so renaming IncreaseProgress would silently stop
            // the bar animation.
            Invoke("IncreaseProgress", 1);
        }
        else
        {
            skinBgImg.gameObject.SetActive(false);
            jinduTxt.gameObject.SetActive(false);
            // With three keys the box button replaces the next-level button, so the key box is
            // opened before moving on.
            if (data.keyCount == 3)
            {
                boxBtn.gameObject.SetActive(true);
                nextBtn.gameObject.SetActive(false);
                unlockBtn.gameObject.SetActive(false);
                giveUpBtn.gameObject.SetActive(false);
            }
            else
            {
                nextBtn.gameObject.SetActive(true);
                if (LyAds.isAdReady(Singleton<Const>.Instance.AdList[12]))
                {
                    getCoinBtn.gameObject.SetActive(true);
                }

                boxBtn.gameObject.SetActive(false);
                unlockBtn.gameObject.SetActive(false);
                giveUpBtn.gameObject.SetActive(false);
            }
        }


        // The level is advanced after the label has been set, so the screen shows the level just
        // finished; ReStartGame subtracts the one again.
        data.currentLv += 1;

        // Promo data is fetched before the click handlers are wired up, and each click fetches it
        // again to refresh both buttons.
        CheckSDKButtonStatus();
        promoBtn1.onClick.RemoveAllListeners();
        promoBtn1.onClick.AddListener(delegate
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (iPromoteAppData_1.open())
            {
                dict.Add("success", "1");
            }
            else
            {
                dict.Add("success", "0");
            }
            LyAnalytics.eventNum("ht_click");
            CheckSDKButtonStatus();
        });
        promoBtn2.onClick.RemoveAllListeners();
        promoBtn2.onClick.AddListener(delegate
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (iPromoteAppData_2.open())
            {
                dict.Add("success", "1");
            }
            else
            {
                dict.Add("success", "0");
            }
            LyAnalytics.eventNum("ht_click");
            CheckSDKButtonStatus();
        });
    }

    private void Start()
    {
        // Start runs once per component, so these listeners, added without removal, do not stack
        // across showings.
        boxBtn.onClick.AddListener(OpenBoxPanel);
        nextBtn.onClick.AddListener(StartNextGame);
        unlockBtn.onClick.AddListener(UnlockGunSkin);
        giveUpBtn.onClick.AddListener(GiveUpSkin);
        reStartBtn.onClick.AddListener(ReStartGame);
        getCoinBtn.onClick.AddListener(AddCoinCountByAds);
    }

    //看视频获得金币
    void AddCoinCountByAds()
    {
        OpenAdResultCallback callback = delegate(bool isSucces)
        {
            if (!isSucces)
            {
                LyGames.showToast("暂无视频广告，请稍后再试");
            }
        };
        // Coins are granted only when the ad closes with a reward; closing without one changes
        // nothing.
        OnAdCloseCallback close = delegate(bool isReward)
        {
            if (isReward)
            {
                data.coinsCount += 120;
                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                // Started by name so that StopCoroutine("InitCoin") in OnDisable can stop it.
                StartCoroutine("InitCoin");
            }
        };
        LyAds.openAd(Singleton<Const>.Instance.AdList[12], callback, close);
    }

    IEnumerator InitCoin()
    {
        // The int overload excludes its upper bound, so 10 to 14 coins fly.
        int coinNum = UnityEngine.Random.Range(10, 15);
        for (int i = 0; i < coinNum; i++)
        {
            Transform coin = PoolManager.Pools["UIPool"].Spawn("coin");
            // Each coin starts at a random point within 0.5 units of the get-coin button.
            Vector2 dir = UnityEngine.Random.insideUnitCircle * 0.5f;
            coin.transform.position = new Vector3(getCoinBtn.transform.position.x + dir.x,
                getCoinBtn.transform.position.y + dir.y, getCoinBtn.transform.position.z);
            // Each coin moves to the main panel's coin counter over one second and then returns to
            // the pool.
            coin.transform.DOMove(MonoSingleton<CannonShot_MainPanel>.Instance.coinCount.transform.position, 1)
                .SetEase(Ease.InQuint).OnComplete(() =>
                {
                    PoolManager.Pools["UIPool"].Despawn(coin);
                });
            yield return new WaitForSeconds(0.05f);
        }

        // Reached after the last coin is spawned, about 0.05 s apart; tweens still running finish
        // on their own after the panel hides.
        StartNextGame();
    }

    //下一关
    public void StartNextGame()
    {
        // Saves what this screen changed (coins, level, skin progress) before the level is
        // reloaded and the main panel is shown.
        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        MonoSingleton<CannonShot_GameCol>.Instance.LoadLv();

        // Cleared so the next run's score starts from zero.
        Singleton<CannonShot_DataManager>.Instance.currentCount = 0;
        mainPanel.SetActive(true);
        gameObject.SetActive(false);
    }

    //放弃本次解锁
    public void GiveUpSkin()
    {
        // With three keys the panel stays open and only swaps to the box button; otherwise it
        // returns to the game panel, not the main panel as StartNextGame does.
        if (data.keyCount == 3)
        {
            boxBtn.gameObject.SetActive(true);
            nextBtn.gameObject.SetActive(false);
            unlockBtn.gameObject.SetActive(false);
            giveUpBtn.gameObject.SetActive(false);
        }
        else
        {
            Singleton<CannonShot_DataManager>.Instance.SaveByJson();
            MonoSingleton<CannonShot_GameCol>.Instance.LoadLv();

            Singleton<CannonShot_DataManager>.Instance.currentCount = 0;
            gamePanel.SetActive(true);
            gameObject.SetActive(false);
        }
    }

    //增加炮台皮肤进度
    void IncreaseProgress()
    {
        // Progress at the start of the animation; the target is count plus schedule.
        double count = data.currentSkinSchedule;
        bool isAdd = true;
        // Every 0.1 s a tick adds 0.02 until the target or a full bar is reached; the timer keeps
        // looping after that until OnDisable clears it.
        timer = MonoSingleton<TimersManager>.Instance.SetLoopableTimer(this, 0.1f, delegate
        {
            if (isAdd)
            {
                // Both sides are rounded to two decimals, so repeated double additions still land
                // exactly on the target. Example: 0.30 with schedule 0.08 takes four ticks to
                // 0.38. Starting from 0.98 with 0.04, the bar stops at 1.00.
                if (Math.Round(data.currentSkinSchedule, 2) < Math.Round((count + schedule), 2) &&
                    Math.Round(data.currentSkinSchedule, 2) < 1)
                {
                    data.currentSkinSchedule = Math.Round((data.currentSkinSchedule + 0.02), 2);
                    AudioManager.Instance.PlaySound(22);
                    skinImg.fillAmount = (float) data.currentSkinSchedule;
                    jinduTxt.text = Mathf.Round(skinImg.fillAmount * 100) + "%";
                }
                else
                {
                    // Later ticks then do nothing, so the results below run once.
                    isAdd = false;

                    // Restarting is hidden when three keys are held, because the box path takes
                    // priority.
                    if (data.keyCount == 3)
                    {
                        reStartBtn.gameObject.SetActive(false);
                    }
                    else
                    {
                        reStartBtn.gameObject.SetActive(true);
                    }

                    // A full bar switches to the reward view: the skin model is shown and the
                    // player can unlock it or give up.
                    if (data.currentSkinSchedule >= 1 && data.newSkinID < data.gunList.Count)
                    {
                        tip1.SetActive(false);
                        tip2.SetActive(true);
                        // The unlock button needs a ready ad, while give-up is always offered so
                        // the player is never stuck.
                        if (LyAds.isAdReady(Singleton<Const>.Instance.AdList[0]))
                        {
                            unlockBtn.gameObject.SetActive(true);
                        }

                        giveUpBtn.gameObject.SetActive(true);
                        nextBtn.gameObject.SetActive(false);
                        boxBtn.gameObject.SetActive(false);
                        skinBgImg.gameObject.SetActive(false);
                        pifu.SetActive(true);
                        AudioManager.Instance.PlaySound(17);
                        // Removes the previous preview model so only one sits under skinPos.
                        if (skinPos.childCount > 0)
                        {
                            Destroy(skinPos.GetChild(0).gameObject);
                        }

                        Instantiate(Singleton<CannonShot_ResManager>.Instance.LoadGunSkin("Skin1/" + data.newSkinID),
                            skinPos);
                        // Progress is reset and newSkinID advanced and saved before the player
                        // chooses, so giving up still moves on to the next skin; UnlockGunSkin
                        // therefore uses newSkinID - 1.
                        data.currentSkinSchedule = 0;
                        data.newSkinID += 1;
                        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                    }
                    else
                    {
                        tip1.SetActive(true);
                        tip2.SetActive(false);
                        if ((data.keyCount == 3))
                        {
                            boxBtn.gameObject.SetActive(true);
                            nextBtn.gameObject.SetActive(false);
                            unlockBtn.gameObject.SetActive(false);
                            giveUpBtn.gameObject.SetActive(false);
                        }
                        else
                        {
                            nextBtn.gameObject.SetActive(true);
                            if (LyAds.isAdReady(Singleton<Const>.Instance.AdList[12]))
                            {
                                getCoinBtn.gameObject.SetActive(true);
                            }

                            boxBtn.gameObject.SetActive(false);
                            unlockBtn.gameObject.SetActive(false);
                            giveUpBtn.gameObject.SetActive(false);
                        }
                    }
                }
            }
        });
    }

    //解锁炮台皮肤
    void UnlockGunSkin()
    {
        OpenAdResultCallback callback = delegate(bool isSucces)
        {
            if (!isSucces)
            {
                LyGames.showToast("暂无视频广告，请稍后再试");
            }
        };
        OnAdCloseCallback close = delegate(bool isReward)
        {
            Debug.Log(isReward);
            if (isReward)
            {
                Debug.Log("回调成功");
                // Marks the skin just shown (already advanced past by IncreaseProgress) as owned
                // and equips it.
                data.gunList[data.newSkinID - 1] = true;
                data.currentGunID = data.newSkinID - 1;
                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                // Three keys send the player to the key box; otherwise a level is reloaded and
                // play resumes on the game panel.
                if (data.keyCount == 3)
                {
                    OpenBoxPanel();
                    Debug.Log("回调完成");
                }
                else
                {
                    Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                    MonoSingleton<CannonShot_GameCol>.Instance.LoadLv();

                    Singleton<CannonShot_DataManager>.Instance.currentCount = 0;
                    gamePanel.SetActive(true);
                    gameObject.SetActive(false);
                    Debug.Log("回调完成");
                }
            }
        };
        LyAds.openAd(Singleton<Const>.Instance.AdList[0], callback, close);
    }

    //打开钥匙盒子
    private void OpenBoxPanel()
    {
        // Saves before handing over so the key box panel works from stored data.
        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        keyBoxPanel.SetActive(true);
        gameObject.SetActive(false);
    }

    //退出本关重新开始挑战
    private void ReStartGame()
    {
        // Undoes the increment from OnEnable and sets isOldLv before LoadLv, so the same level is
        // loaded again.
        LyAds.openAd(Singleton<Const>.Instance.AdList[9]);
        MonoSingleton<CannonShot_GameCol>.Instance.isOldLv = true;
        data.currentLv -= 1;
        MonoSingleton<CannonShot_GameCol>.Instance.LoadLv();
        Singleton<CannonShot_DataManager>.Instance.currentCount = 0;
        gamePanel.SetActive(true);
        gameObject.SetActive(false);
    }

    private IPromoteAppData iPromoteAppData_1;
    private IPromoteAppData iPromoteAppData_2;

    /// <summary>
    /// Fetches promo data for slots "1" and "2"; a null result hides that slot's button.
    /// </summary>
    private void CheckSDKButtonStatus()
    {
        iPromoteAppData_1 = LyGames.fetchPromoteAppData("1");
        iPromoteAppData_2 = LyGames.fetchPromoteAppData("2");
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
        // Waits for the icon URL to finish loading, then passes the same URL to the button's
        // VideoPlayer, which the button must carry.
        WWW targetFile = new WWW(url);
        yield return new WaitUntil(() => targetFile.isDone);
        targetFile.Dispose();
        button.GetComponent<UnityEngine.Video.VideoPlayer>().url = url;
        // Shows the button again if it became hidden while the download ran.
        if (button.gameObject.activeInHierarchy == false)
        {
            button.gameObject.SetActive(true);
            Debug.Log(button.name + " enabled.");
        }
    }

    /// <summary>
    /// Scales the box button between 1 and 0.85 over 1.2 s each way; each completion starts the
    /// opposite tween, so the pulse repeats until it is killed.
    /// </summary>
    public void PlayTweenToBig()
    {
        boxBtn.transform.DOScale(1f, 1.2f).SetEase(Ease.InOutCirc)
            .OnComplete(() => { PlayTweenToSmall(); }).Play();
    }

    public void PlayTweenToSmall()
    {
        boxBtn.transform.DOScale(.85f, 1.2f).SetEase(Ease.InOutCirc)
            .OnComplete(() => { PlayTweenToBig(); }).Play();
    }

    private void OnDisable()
    {
        // Stopped by the same name it was started with.
        StopCoroutine("InitCoin");
        // Assumes key and starImg each have at least three entries.
        for (int i = 0; i < 3; i++)
        {
            key[i].SetActive(false);
            starImg[i].SetActive(false);
        }

        // Restores the defaults that OnEnable expects: a zero score, the bar background visible
        // and the skin preview hidden.
        Singleton<CannonShot_DataManager>.Instance.currentCount = 0;
        skinBgImg.gameObject.SetActive(true);
        pifu.SetActive(false);

        if (timer!=null)
        {
            // Clears the progress timer so its ticks no longer touch the hidden UI.
            MonoSingleton<TimersManager>.Instance.ClearTimer(timer.Delegate());
        }
        
    }
}
