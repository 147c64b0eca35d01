/*
 * Drives the in-level HUD. On enable it resets counters from the saved data and the current
 * level's config. It also pins a count label under each Tong and each Gun, by projecting their
 * world positions through the main camera into the UI camera's space, and shows one-time tutorial
 * tips. Other game code calls the public Update*UI methods to refresh Tong, Gun and key labels,
 * and calls UpdateUI to fill two star bars from the shared currentCount in CannonShot_DataManager.
 * Filling the second bar schedules PassLv. UpdateInfo must run before anything that reads data,
 * winCount or ballCount.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CannonShot_GamePanel : MonoSingleton<CannonShot_GamePanel>
{
    public Button addBulletBtn;
    public Button reStartBtn;
    public Button btnJieSuan;
    public Button passLvBtn;
    public GameObject stars;
    public GameObject failPanel;
    public GameObject passPanel;
    public GameObject luckyBoxPanel;
    public GameObject mainPanel;
    public GameObject revivePanel;
    public GameObject[] keyImg;
    public Image[] starImg;
    public Camera UICamera;
    public Transform tongCount;
    public Transform gunCount;
    public Transform leaderTip;
    public Text currentLv;

    /// <summary>
    /// Saved game data, cached by UpdateInfo. PassThisLevel and UpdateKeyInfo rely on an earlier
    /// OnEnable having set it.
    /// </summary>
    CannonShot_GameData data;
    int bulletCount;
    /// <summary>
    /// Sum of the level's WinCount entries, recomputed in UpdateInfo. It is the currentCount value
    /// where the first star bar starts.
    /// </summary>
    public int winCount;
    /// <summary>
    /// Width of each star bar in currentCount units: 32.5% of the surplus of total bullets over
    /// winCount, truncated to an int.
    /// </summary>
    int ballCount;
    /// <summary>
    /// Set by UpdateUI: 0 while currentCount is in the first bar's range, otherwise 1.
    /// </summary>
    public int index;
    void OnEnable()
    {
        // Runs first because it sets data and resets currentCount, which the rest of OnEnable and
        // the bar logic read.
        UpdateInfo();
        btnJieSuan.gameObject.SetActive(false);
        // Tong i uses tongCount child i and WinCount[i], so the label container needs at least as
        // many children as Tongs has slots.
        for (int i = 0; i < MonoSingleton<CannonShot_GameCol>.Instance.Tongs.Length; i++)
        {
            if (MonoSingleton<CannonShot_GameCol>.Instance.Tongs[i] != null)
            {
                // Labels sit 3 world units below each Tong on the world Y axis. The screen point
                // is then mapped onto the plane of the label's RectTransform as seen by UICamera.
                var pos = Camera.main.WorldToScreenPoint(MonoSingleton<CannonShot_GameCol>.Instance.Tongs[i].transform.position + new Vector3(0, -3f, 0));
                Vector3 newPos;
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(tongCount.GetChild(i).GetComponent<RectTransform>(), pos, UICamera, out newPos))
                {
                    tongCount.GetChild(i).gameObject.SetActive(true);
                    tongCount.GetChild(i).transform.position = newPos;
                    // Child 2 is the target-reached marker that UpdateTongUI switches on, so it
                    // starts hidden. The texts read 0 against the target, e.g. 0 and /5.
                    tongCount.GetChild(i).GetChild(2).gameObject.SetActive(false);
                    tongCount.GetChild(i).GetChild(0).GetComponent<Text>().text = 0 + "";
                    tongCount.GetChild(i).GetChild(1).GetComponent<Text>().text = "/" +
                        Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).WinCount[i];
                }
            }
            else
            {
                tongCount.GetChild(i).gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < MonoSingleton<CannonShot_GameCol>.Instance.Guns.Length; i++)
        {
            if (MonoSingleton<CannonShot_GameCol>.Instance.Guns[i] != null)
            {
                // The offset is along the gun's own down direction, so the label follows the gun's
                // rotation, unlike the Tong labels.
                var p = MonoSingleton<CannonShot_GameCol>.Instance.Guns[i].transform.position + MonoSingleton<CannonShot_GameCol>.Instance.Guns[i].transform.up * -3f;
                var pos = Camera.main.WorldToScreenPoint(p);
                Vector3 newPos;
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(gunCount.GetChild(i).GetComponent<RectTransform>(), pos, UICamera, out newPos))
                {
                    gunCount.GetChild(i).gameObject.SetActive(true);
                    gunCount.GetChild(i).transform.position = newPos;
                    // Shows the configured starting bullets for this gun; UpdateGunUI later
                    // replaces the text with the live count.
                    gunCount.GetChild(i).GetChild(0).GetComponent<Text>().text = Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).BulletCount[i].ToString();
                }
            }
            else
            {
                gunCount.GetChild(i).gameObject.SetActive(false);
            }
        }
        // isNoKey[0] and isNoKey[4] mark the tips for levels 1 and 5 as shown. Saving right away
        // means each tip appears only once, even across sessions.
        if (data.currentLv == 1 && !data.isNoKey[0])
        {
            data.isNoKey[0] = true;
            leaderTip.GetChild(0).gameObject.SetActive(true);
            Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        }

        if (data.currentLv == 5 && !data.isNoKey[4])
        {
            data.isNoKey[4] = true;
            leaderTip.GetChild(1).gameObject.SetActive(true);
            Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        }


        // Ad readiness is checked only on enable, so the button stays hidden if an ad becomes
        // ready mid-level.
        if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[11]))
        {
            passLvBtn.gameObject.SetActive(true);
        }
        else
        {
            passLvBtn.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        addBulletBtn.onClick.AddListener(AddBulletByAds);
        reStartBtn.onClick.AddListener(ReStartGame);
        btnJieSuan.onClick.AddListener(BtnJieSuan);
        passLvBtn.onClick.AddListener(PassThisLevel);
    }

    //过关
    void PassThisLevel()
    {
        // On a rewarded close, the level counter advances and is saved before LoadLv runs; then
        // the HUD hides and mainPanel returns. A failed open only shows a toast.
        lygame.OpenAdResultCallback openResult = delegate (bool isSucces)
        {
            if (!isSucces)
            {
                lygame.LyGames.showToast("暂无视频广告，请稍后再试");
            }
        };

        lygame.OnAdCloseCallback closeResult = delegate (bool isReward)
        {
            if (isReward)
            {
                data.currentLv++;
                Singleton<CannonShot_DataManager>.Instance.currentCount = 0;
                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                MonoSingleton<CannonShot_GameCol>.Instance.LoadLv();
                mainPanel.SetActive(true);
                this.gameObject.SetActive(false);
            }
        };
        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[11], openResult, closeResult);
    }

    void Update()
    {
        // Repositions the gun labels every frame with the same projection as OnEnable, because
        // guns can move. The text is left to UpdateGunUI.
        for (int i = 0; i < MonoSingleton<CannonShot_GameCol>.Instance.Guns.Length; i++)
        {
            if (MonoSingleton<CannonShot_GameCol>.Instance.Guns[i] != null)
            {
                var p = MonoSingleton<CannonShot_GameCol>.Instance.Guns[i].transform.position + MonoSingleton<CannonShot_GameCol>.Instance.Guns[i].transform.up * -3f;
                var pos = Camera.main.WorldToScreenPoint(p);
                Vector3 newPos;
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(gunCount.GetChild(i).GetComponent<RectTransform>(), pos, UICamera, out newPos))
                {
                    gunCount.GetChild(i).gameObject.SetActive(true);
                    gunCount.GetChild(i).transform.position = newPos;
                }
            }
            else
            {
                gunCount.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    //手动结算
    void BtnJieSuan()
    {
        MonoSingleton<CannonShot_GameCol>.Instance.PanDuanIsPass();
    }

    //关闭第一个新手引导
    public void LeaderTip1()
    {
        leaderTip.GetChild(0).gameObject.SetActive(false);
    }

    //关闭第二个新手引导
    public void LeaderTip2()
    {
        leaderTip.GetChild(1).gameObject.SetActive(false);
    }

    //更新游戏界面渲染
    void UpdateInfo()
    {
        // Refreshes the cached reference on every enable, then clears the HUD: keys, both star
        // fills, the star group and the shared currentCount.
        data = Singleton<CannonShot_DataManager>.Instance.data;
        currentLv.text = data.currentLv + "";
        mainPanel.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            keyImg[i].SetActive(false);
        }

        starImg[0].fillAmount = 0;
        starImg[1].fillAmount = 0;
        stars.SetActive(false);

        Singleton<CannonShot_DataManager>.Instance.currentCount = 0;

        bulletCount = 0;
        winCount = 0;
        // Sums the level's per-gun bullets and per-Tong targets. For example, BulletCount {20, 10}
        // and WinCount {10} give 30 and 10.
        for (int i = 0; i < Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).BulletCount.Count; i++)
        {
            bulletCount += Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).BulletCount[i];
        }

        for (int i = 0; i < Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).WinCount.Count; i++)
        {
            winCount += Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).WinCount[i];
        }
        // Continuing the example, (30 − 10) × 0.325 = 6.5, truncated to 6, so each star bar spans
        // 6 counts. A surplus below 4 gives 0.
        ballCount = (int)((bulletCount - winCount) * 0.325f);

        UpdateKeyInfo();

    }

    //通渲染
    public void UpdateTongUI()
    {
        for (int i = 0; i < MonoSingleton<CannonShot_GameCol>.Instance.Tongs.Length; i++)
        {
            if (MonoSingleton<CannonShot_GameCol>.Instance.Tongs[i] != null)
            {
                // Shows each Tong's live pass count. The marker turns on once the count reaches
                // WinCount[i], and only OnEnable turns it off again.
                tongCount.GetChild(i).GetChild(0).GetComponent<Text>().text = MonoSingleton<CannonShot_GameCol>.Instance.Tongs[i].GetComponent<CannonShot_TongCol>().CurrentPassBallCounts.ToString();

                if (MonoSingleton<CannonShot_GameCol>.Instance.Tongs[i].GetComponent<CannonShot_TongCol>().CurrentPassBallCounts >=
                    Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).WinCount[i])
                {
                    tongCount.GetChild(i).GetChild(2).gameObject.SetActive(true);
                }
            }
        }
    }

    //更新炮台的小球数
    public void UpdateGunUI()
    {
        for (int i = 0; i < MonoSingleton<CannonShot_GameCol>.Instance.Guns.Length; i++)
        {
            if (MonoSingleton<CannonShot_GameCol>.Instance.Guns[i] != null)
            {
                gunCount.GetChild(i).GetChild(0).GetComponent<Text>().text = MonoSingleton<CannonShot_GameCol>.Instance.Guns[i].GetComponent<CannonShot_GunCol>().CurrentBallCounts.ToString();
            }
        }
    }

    //更新钥匙
    public void UpdateKeyInfo()
    {
        // Shows the first keyCount key images, so keyCount must not exceed keyImg.Length. This
        // method never hides keys; only UpdateInfo does.
        for (int i = 0; i < data.keyCount; i++)
        {
            keyImg[i].SetActive(true);
        }
    }

    //获取是否满足三星条件
    public void ActiveStarUI()
    {
        // Only the first call per enable acts. It plays the sound, reveals the stars and jumps
        // currentCount to winCount, the zero point of the first bar.
        if (!stars.activeInHierarchy)
        {
            AudioManager.Instance.PlaySound(7, 1f);
            stars.SetActive(true);
            Singleton<CannonShot_DataManager>.Instance.currentCount = winCount;
        }
    }

    //更新界面
    public void UpdateUI()
    {
        // With winCount 10 and ballCount 6: currentCount 13 fills star 0 to 0.5, and 16 fills it
        // and plays its animation. 19 fills star 1 to 0.5, and 22 fills it and schedules Pass.
        // Counts below 10 or above 22 change no fill and leave index at 1.
        index = 1;
        if (Singleton<CannonShot_DataManager>.Instance.currentCount >= winCount && Singleton<CannonShot_DataManager>.Instance.currentCount <= winCount + ballCount)
        {
            //进度条
            starImg[0].fillAmount = (float)(Singleton<CannonShot_DataManager>.Instance.currentCount - winCount) / ballCount;
            index = 0;
            if (starImg[0].fillAmount >= 1)
            {
                starImg[0].transform.GetComponent<Animator>().Play("x", 0, 0);
            }
        }
        else if (Singleton<CannonShot_DataManager>.Instance.currentCount > winCount + ballCount && Singleton<CannonShot_DataManager>.Instance.currentCount <= winCount + ballCount * 2)
        {
            starImg[1].fillAmount = (float)(Singleton<CannonShot_DataManager>.Instance.currentCount - winCount - ballCount) / ballCount;
            index = 1;
            // Both checks fire on a full second bar: one replays the animation, the other
            // schedules Pass 2 seconds later.
            if (starImg[1].fillAmount == 1)
            {
                starImg[1].transform.GetComponent<Animator>().Play("x", 0, 0);
            }

            if (starImg[1].fillAmount >= 1)
            {
                // Pass is invoked by its name as a string, so renaming that method requires
                // updating this string.
                Invoke("Pass", 2f);
            }
        }
    }

    void Pass()
    {
        MonoSingleton<CannonShot_GameCol>.Instance.PassLv();
    }

    void AddBulletByAds()
    {
        lygame.OpenAdResultCallback openResult = delegate (bool isSucces)
        {
            if (!isSucces)
            {
                lygame.LyGames.showToast("暂无视频广告，请稍后再试");
            }
        };

        lygame.OnAdCloseCallback closeResult = delegate (bool isReward)
        {
            if (isReward)
            {
                // A rewarded close adds 10 to the level-wide count and to the first gun only, then
                // refreshes the gun labels. Other guns keep their counts.
                MonoSingleton<CannonShot_GameCol>.Instance.CurrentBallCount += 10;

                if (MonoSingleton<CannonShot_GameCol>.Instance.Guns[0] != null)
                {
                    MonoSingleton<CannonShot_GameCol>.Instance.Guns[0].GetComponent<CannonShot_GunCol>().CurrentBallCounts += 10;
                }
                UpdateGunUI();
            }
        };
        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[5], openResult, closeResult);
    }

    void ReStartGame()
    {
        // isOldLv is set before LoadLv runs. The HUD closes after the level reloads, and then an
        // ad opens with no result handling.
        MonoSingleton<CannonShot_GameCol>.Instance.isOldLv = true;
        MonoSingleton<CannonShot_GameCol>.Instance.LoadLv();
        mainPanel.SetActive(true);
        this.CloseCurrentPage();
        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[9]);

    }

    public void CloseCurrentPage()
    {
        this.gameObject.SetActive(false);
    }

    protected override void Init()
    {

    }

    protected override void UnInit()
    {

    }
}
