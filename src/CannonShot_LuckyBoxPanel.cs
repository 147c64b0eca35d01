/*
 * Runs a reward box. Each enable raises a luck value by 25%, up to 100%, and displays it. The open
 * button plays a rewarded ad whose reward draws either a new ball skin from IDs 18–26 or a coin
 * prize, with higher luck favouring the skin. A coin result waits in coinPrizeBg until GetPrize
 * credits it once, or GetPrizeByAds credits it three times after another ad. A skin result is
 * saved at once and switches to getSkinPanel. Each exit path leads to passPanel or getSkinPanel
 * and disables this panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class CannonShot_LuckyBoxPanel : MonoBehaviour
{
    public Image luckValueImg;
    public Text luckValueTxt;
    public Text value;
    public Button openBtn;
    public Button giveUpBtn;
    public Button getPrizeBtn;
    public Button getByAdBtn;

    public GameObject passPanel;
    public GameObject coinPrizeBg;
    public GameObject getSkinPanel;
    public GameObject boxPos;

    /// <summary>
    /// Not saved; it persists across enables of this panel instance. It starts at 0.25 so that the
    /// first enable shows 50%.
    /// </summary>
    float luckValue = 0.25f;
    int[] coinPrizes = { 100, 50, 20 };
    int coinCount;
    /// <summary>
    /// 1 for a skin, 2 for coins. GetPrize credits coins only when it is 2, and the value carries
    /// over between openings.
    /// </summary>
    int rotNum;
    CannonShot_GameData data;
    void OnEnable()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;
        AudioManager.Instance.PlaySound(12, 1f);
        // Rises 0.25 per enable up to a cap of 1, giving 0.5, 0.75, 1, 1, … until an opening
        // resets it.
        if (luckValue < 1)
        {
            luckValue += 0.25f;
        }
        coinPrizeBg.SetActive(false);

        luckValueImg.fillAmount = luckValue;
        luckValueTxt.text = (int)(luckValue * 100) + "%";
        value.text = (int)(luckValue * 100) + "%";
        Debug.Log(luckValue);

        // Each ad button is shown only if its ad is ready when the panel is enabled.
        if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[2]))
        {
            openBtn.gameObject.SetActive(true);
        }
        else
        {
            openBtn.gameObject.SetActive(false);
        }

        if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[6]))
        {
            getByAdBtn.gameObject.SetActive(true);
        }
        else
        {
            getByAdBtn.gameObject.SetActive(false);
        }

    }
    void Start()
    {
        openBtn.onClick.AddListener(OpenLuckyBoxByAds);

        giveUpBtn.onClick.AddListener(GiveUpOpenBox);

        getPrizeBtn.onClick.AddListener(GetPrize);

        getByAdBtn.onClick.AddListener(GetPrizeByAds);
    }

    void OpenLuckyBoxByAds()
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
            Debug.Log(isReward);

            if(isReward)
            {
                Debug.Log("回调成功");
                boxPos.GetComponent<Animator>().Play("UI_lihe1");
                //新皮肤背包的ID要大于18
                int tempId = 0;
                // Finds the first unowned skin among IDs 18–26. tempId stays 0 when all of them
                // are owned, and 0 can mean "none" because it lies outside the scanned range.
                for (int i = 18; i < 27; i++)
                {
                    if (!data.bulletList[i])
                    {
                        tempId = i;
                        break;
                    }
                }

                //获取新的皮肤
                if (luckValue == 0.5f)
                {
                    // Quarter steps are exact in binary floating point, so these equality tests
                    // match. At 50%, a skin wins with weight 65 against 35 for coins; with no skin
                    // left, coins are forced.
                    if (tempId != 0)
                    {
                        rotNum = randRate(new int[] { 65, 35 }, 100) + 1;
                    }
                    else
                    {
                        rotNum = 2;
                    }

                    switch (rotNum)
                    {
                        case 1:
                            data.bulletList[tempId] = true;
                            data.currentBulletID = tempId;

                            Singleton<CannonShot_DataManager>.Instance.SaveByJson();

                            AudioManager.Instance.PlaySound(15, 1f);

                            Invoke("OpenGetSkinPanel", 0.5f);

                            break;
                        case 2:
                            // Random.Range with int bounds excludes the maximum, so this picks
                            // 100, 50 or 20 with equal chance.
                            coinCount = coinPrizes[Random.Range(0, 3)];
                            coinPrizeBg.SetActive(true);

                            AudioManager.Instance.PlaySound(16, 1f);
                            coinPrizeBg.transform.GetChild(2).GetChild(2).GetComponent<Text>().text = "X" + coinCount;
                            break;
                        default:
                            break;
                    }
                }
                else if (luckValue == 0.75f)
                {
                    Debug.Log(0.75);
                    if (tempId != 0)
                    {
                        // At 75% the skin-to-coin split is 75 to 25.
                        rotNum = randRate(new int[] { 75, 25 }, 100) + 1;
                    }
                    else
                    {
                        rotNum = 2;
                    }

                    Debug.Log(rotNum);
                    switch (rotNum)
                    {
                        case 1:
                            data.bulletList[tempId] = true;
                            data.currentBulletID = tempId;

                            AudioManager.Instance.PlaySound(15, 1f);

                            Singleton<CannonShot_DataManager>.Instance.SaveByJson();

                            Invoke("OpenGetSkinPanel", 0.5f);

                            break;
                        case 2:
                            coinCount = coinPrizes[Random.Range(0, 3)];
                            coinPrizeBg.SetActive(true);

                            AudioManager.Instance.PlaySound(16, 1f);
                            coinPrizeBg.transform.GetChild(2).GetChild(2).GetComponent<Text>().text = "X" + coinCount;
                            break;
                        default:
                            break;
                    }
                }
                else if (luckValue == 1)
                {

                    // At 100% an available skin is guaranteed; otherwise the prize is a fixed 100
                    // coins.
                    if (tempId != 0)
                    {
                        AudioManager.Instance.PlaySound(15, 1f);
                        data.bulletList[tempId] = true;
                        data.currentBulletID = tempId;
                        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                        Invoke("OpenGetSkinPanel", 0.5f);
                    }
                    else
                    {
                        rotNum = 2;
                        coinCount = 100;
                        coinPrizeBg.SetActive(true);
                        AudioManager.Instance.PlaySound(16, 1f);
                        coinPrizeBg.transform.GetChild(2).GetChild(2).GetComponent<Text>().text = "X" + coinCount;
                    }

                }

                // Resets after any opening. If the value is 0.25 on open, e.g. on a second press
                // in the same enable, no branch matches and nothing is awarded.
                luckValue = 0.25f;

                Debug.Log("回调完成");
            }

        };
        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[2], openResult, closeResult);
    }

    void GiveUpOpenBox()
    {
        passPanel.SetActive(true);
        this.gameObject.SetActive(false);
    }

    void GetPrize()
    {
        // Credits coins only for a coin result; a skin result was already saved when it was won.
        if (rotNum == 2)
        {
            data.coinsCount += coinCount;
            Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        }
        passPanel.SetActive(true);
        coinPrizeBg.SetActive(false);

        this.gameObject.SetActive(false);

    }

    void GetPrizeByAds()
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
            Debug.Log(isReward);

            if (isReward)
            {
                Debug.Log("回调完成1");
                // The ad route triples the coin prize instead of GetPrize's single credit, e.g. 50
                // becomes 150.
                data.coinsCount += coinCount * 3;
                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                passPanel.SetActive(true);
                coinPrizeBg.SetActive(false);
                this.gameObject.SetActive(false);
            }
        };
        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[6], openResult, closeResult);
    }

    public static int randRate(
    int[] rate,
    int total //total 需要传进去是概率的总和
    )
    {
        // Random.Range with ints returns 0 to total inclusive. For {65, 35} with 100, values 0–65
        // give index 0 and 66–100 give 1; e.g. 70 − 65 = 5, then 5 − 35 < 0, returning 1.
        var randnum = Random.Range(0, total + 1);
        for (int i = 0; i < rate.Length; i++)
        {
            randnum -= rate[i];
            if (randnum <= 0)
            {
                return i; //返回的i 就是 rate 的下标
            }
        }
        // Reached only when the draw exceeds the sum of rate, which can happen if total is larger
        // than that sum.
        return 5;
    }

    /// <summary>
    /// Called by name through Invoke, half a second after a skin win.
    /// </summary>
    void OpenGetSkinPanel()
    {
        getSkinPanel.SetActive(true);
        this.gameObject.SetActive(false);
    }
    void OnDisable()
    {
        // Saves whenever the panel hides, so every exit path persists its changes.
        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
    }
}
