/*
 * Runs the skin shop panel with a gun tab and a paged bullet tab. Bullet pages 0 and 1 each hold
 * nine bullet items, and a random unlock on them costs the first price in coinList1 or coinList2.
 * A purchase deducts coins, drops that price and starts a coroutine that hops the selection frame
 * across locked bullets. When the hops end, the last bullet picked is unlocked, equipped and
 * saved. A rewarded ad adds 100 coins, and closing the panel hides the gun previews and has
 * CannonShot_GameCol reload the level.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class CannonShot_SkinPanel : MonoBehaviour
{
    public Transform gunList;
    public Transform bulletList;
    public GameObject gunView;
    public GameObject bulletView;
    public GameObject tipTxt;
    public Button gunBtn;
    public Button bulletBtn;
    public Button unlockBtn;
    public Button getCoinBtn;
    public Button closeBtn;
    public Text coinCountTxt;
    /// <summary>
    /// Shows the current page's price, and UnlockSkinByRandom parses this text as the cost, so it
    /// must always hold a number for the page in view.
    /// </summary>
    public Text buyBulletCoin;
    /// <summary>
    /// Selection frame that is reparented onto an item and centred on it.
    /// </summary>
    public Transform curretnChoose;
    /// <summary>
    /// Tip children: 0 holds the price and unlock area for pages 0 and 1, while 1 and 2 are shown
    /// only on pages 2 and 3.
    /// </summary>
    public Transform tips;
    public SkinType currentType;
    /// <summary>
    /// One gun preview child per gun id; child index equals data.currentGunID.
    /// </summary>
    public Transform skinPos;
    public CannonShot_GameData data;

    private List<int> lockBulletId;
    private List<int> lockGunId;
    /// <summary>
    /// Starts at 0 and changes only through CurretnPage while the bullet tab is active, so
    /// reopening the panel returns to the last bullet page.
    /// </summary>
    private int currentPage;

    /// <summary>
    /// Start position of the not-enough-coins tip, recorded so its float-up animation can be
    /// undone.
    /// </summary>
    private Vector3 tipPos;
    void OnEnable()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;

        coinCountTxt.text = "" + data.coinsCount;
        tipTxt.SetActive(false);
        unlockBtn.interactable = true;
        // The bullet tab is always the one shown on opening.
        OpenBulletListView();

        if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[4]))
        {
            getCoinBtn.gameObject.SetActive(true);
        }
        else
        {
            getCoinBtn.gameObject.SetActive(false);
        }

        // OnDisable hid every preview, so only the equipped gun's preview shows.
        skinPos.GetChild(data.currentGunID).gameObject.SetActive(true);
    }

    void Start()
    {
        gunBtn.onClick.AddListener(OpenGunListView);
        bulletBtn.onClick.AddListener(OpenBulletListView);
        unlockBtn.onClick.AddListener(UnlockSkinByRandom);
        getCoinBtn.onClick.AddListener(GetCoinsByAds);
        closeBtn.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
        // Captured in Start before any tip animation has run, while the tip is still at its
        // resting position.
        tipPos = tipTxt.transform.position;

    }

    private void OpenBulletListView()
    {
        currentType = SkinType.Bullet;
        gunBtn.transform.GetChild(0).gameObject.SetActive(true);
        bulletBtn.transform.GetChild(0).gameObject.SetActive(false);
        bulletView.SetActive(true);
        gunView.SetActive(false);
        UpdateListInfo(currentPage);
    }

    private void OpenGunListView()
    {
        currentType = SkinType.Gun;
        bulletBtn.transform.GetChild(0).gameObject.SetActive(true);
        gunBtn.transform.GetChild(0).gameObject.SetActive(false);
        gunView.SetActive(true);
        bulletView.SetActive(false);
    }

    /// <summary>
    /// Shows the page's next price and hides the unlock area only when all nine items on the page
    /// are owned. The loop stops at the first locked item, so one locked bullet keeps the area
    /// visible. Indices other than 0 and 1 change nothing.
    /// </summary>
    private void UpdateListInfo(int index)
    {
        if (index == 0)
        {
            if (data.coinList1.Count > 0)
            {
                buyBulletCoin.text = data.coinList1[0].ToString();
            }
            for (int i = 0; i < 9; i++)
            {
                if (data.bulletList[bulletList.GetChild(0).GetChild(i).GetComponent<CannonShot_BulletItems>().itemId] == true)
                {
                    unlockBtn.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    unlockBtn.transform.parent.gameObject.SetActive(true);
                    return;
                }
            }
        }
        else if (index == 1)
        {
            if (data.coinList2.Count > 0)
            {
                buyBulletCoin.text = data.coinList2[0].ToString();
            }
            for (int i = 0; i < 9; i++)
            {
                if (data.bulletList[bulletList.GetChild(1).GetChild(i).GetComponent<CannonShot_BulletItems>().itemId] == true)
                {
                    unlockBtn.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    unlockBtn.transform.parent.gameObject.SetActive(true);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// The parameter hides Component.transform, so the frame is moved onto the passed item rather
    /// than onto this panel.
    /// </summary>
    public void ChangeCurrentChoose(Transform transform)
    {
        curretnChoose.parent = transform;
        curretnChoose.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Hides every preview before showing one, so id must be below skinPos.childCount.
    /// </summary>
    public void ChooseCurrentGunSkin(int id)
    {
        for (int i = 0; i < skinPos.childCount; i++)
        {
            skinPos.GetChild(i).gameObject.SetActive(false);
        }
        skinPos.GetChild(id).gameObject.SetActive(true);
    }

    /// <summary>
    /// The page is stored only on the bullet tab, so a call from the gun tab still re-centres the
    /// frame and refreshes the stored page. Pages 2 and 3 only switch tips, because UpdateListInfo
    /// ignores them.
    /// </summary>
    public void CurretnPage(int i)
    {
        curretnChoose.localPosition = Vector3.zero;
        if (currentType == SkinType.Bullet)
        {
            currentPage = i;
            switch (i)
            {
                case 0:
                    tips.GetChild(1).gameObject.SetActive(false);
                    tips.GetChild(2).gameObject.SetActive(false);
                    if (data.coinList1.Count > 0)
                    {
                        tips.GetChild(0).gameObject.SetActive(true);
                        buyBulletCoin.text = data.coinList1[0].ToString();
                    }
                    else
                    {
                        tips.GetChild(0).gameObject.SetActive(false);
                    }
                    break;
                case 1:
                    tips.GetChild(1).gameObject.SetActive(false);
                    tips.GetChild(2).gameObject.SetActive(false);
                    if (data.coinList2.Count > 0)
                    {
                        tips.GetChild(0).gameObject.SetActive(true);
                        buyBulletCoin.text = data.coinList2[0].ToString();
                    }
                    else
                    {
                        tips.GetChild(0).gameObject.SetActive(false);
                    }
                    break;
                case 2:
                    tips.GetChild(1).gameObject.SetActive(true);
                    tips.GetChild(0).gameObject.SetActive(false);
                    tips.GetChild(2).gameObject.SetActive(false);
                    break;
                case 3:
                    tips.GetChild(2).gameObject.SetActive(true);
                    tips.GetChild(0).gameObject.SetActive(false);
                    tips.GetChild(1).gameObject.SetActive(false);
                    break;
            }
        }

        UpdateListInfo(currentPage);
    }

    /// <summary>
    /// The cost comes from the label text; int.Parse throws when the text is not an integer.
    /// </summary>
    private void UnlockSkinByRandom()
    {
        Debug.Log(int.Parse(buyBulletCoin.text));
        if (data.coinsCount >= int.Parse(buyBulletCoin.text))
        {
            data.coinsCount -= int.Parse(buyBulletCoin.text);
            coinCountTxt.text = data.coinsCount.ToString();
            MonoSingleton<CannonShot_MainPanel>.Instance.coinCount.text = data.coinsCount.ToString();
            // The button stays disabled until the draw coroutine finishes and re-enables it, so a
            // second purchase cannot start mid-draw.
            unlockBtn.interactable = false;
            switch (currentPage)
            {
                case 0:
                    // The price is removed before the draw, so the label already shows the next
                    // price, and the tip hides once the list runs out.
                    data.coinList1.RemoveAt(0);
                    StartCoroutine("PageOneByRandom");
                    if (data.coinList1.Count > 0)
                    {
                        buyBulletCoin.text = data.coinList1[0].ToString();
                        Debug.Log(data.coinList1[0]);
                    }
                    else
                    {
                        tips.GetChild(0).gameObject.SetActive(false);
                    }
                    break;
                case 1:
                    data.coinList2.RemoveAt(0);
                    StartCoroutine("PageTwoByRandom");
                    if (data.coinList2.Count > 0)
                    {
                        Debug.Log(data.coinList2.Count);
                        buyBulletCoin.text = data.coinList2[0].ToString();
                    }
                    else
                    {
                        tips.GetChild(0).gameObject.SetActive(false);
                    }
                    break;
            }
            // StartCoroutine runs the draw up to its first yield before this loop. With several
            // locked bullets the winner is not chosen yet and keeps its lock overlay until the
            // coroutine hides it. With a single locked bullet the draw has already finished.
            for (int i = 0; i < 9; i++)
            {
                if (data.bulletList[bulletList.GetChild(currentPage).GetChild(i).GetComponent<CannonShot_BulletItems>().itemId] == true)
                {
                    bulletList.GetChild(currentPage).GetChild(i).GetChild(1).gameObject.SetActive(false);
                }
                else
                {
                    bulletList.GetChild(currentPage).GetChild(i).GetChild(1).gameObject.SetActive(true);
                }
            }
            Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        }
        else
        {
            // Floats the tip up one unit over one second, then snaps it back to tipPos and hides
            // it.
            tipTxt.SetActive(true);
            tipTxt.transform.DOLocalMoveY(tipTxt.transform.localPosition.y + 1, 1).SetEase(Ease.OutCirc).OnComplete(() =>
            {
                tipTxt.transform.position = tipPos;
                tipTxt.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Adds 100 coins and saves only when the video in slot 4 of AdList closes with a reward.
    /// </summary>
    private void GetCoinsByAds()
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
            Debug.Log(isReward);
            if (isReward)
            {

                Debug.Log("回调成功");
                data.coinsCount += 100;
                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
                coinCountTxt.text = data.coinsCount.ToString();
                MonoSingleton<CannonShot_MainPanel>.Instance.coinCount.text = data.coinsCount.ToString();
                Debug.Log("回调完成");
            }
        };

        //打开视频播放
        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[4], resultCallback, playCloseCallback);
    }

    /// <summary>
    /// Collects locked bullet ids 1 to 8 of page one, whose child index equals the id. With several
    /// locked, it makes ten random hops 0.1 s apart and the last hop wins; with one locked, it
    /// picks that one directly. With none locked, currentIndex stays 0 and id 0 is marked owned and
    /// equipped.
    /// </summary>
    public IEnumerator PageOneByRandom()
    {
        lockBulletId = new List<int>();
        int currentIndex = 0;
        for (int i = 1; i < 9; i++)
        {
            if (data.bulletList[i] == false)
            {
                lockBulletId.Add(i);
            }
        }
        if (lockBulletId.Count > 1)
        {
            for (int i = 0; i < 10; i++)
            {
                currentIndex = lockBulletId[Random.Range(0, lockBulletId.Count)];
                curretnChoose.parent = bulletList.GetChild(0).GetChild(currentIndex);
                curretnChoose.localPosition = Vector3.zero;
                yield return new WaitForSeconds(0.1f);
            }
        }
        else if (lockBulletId.Count > 0 && lockBulletId.Count <= 1)
        {
            currentIndex = lockBulletId[0];
            curretnChoose.parent = bulletList.GetChild(0).GetChild(currentIndex);
            curretnChoose.localPosition = Vector3.zero;
        }
        // Saving here, after the draw ends, is what persists the unlocked bullet.
        data.bulletList[currentIndex] = true;
        data.currentBulletID = currentIndex;
        bulletList.GetChild(0).GetChild(currentIndex).GetChild(1).gameObject.SetActive(false);
        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        unlockBtn.interactable = true;
        StopCoroutine("PageOneByRandom");
    }

    /// <summary>
    /// Same draw for page two, over ids 9 to 17. Child index is the id minus 9, so id 12 is child 3
    /// of the second list.
    /// </summary>
    public IEnumerator PageTwoByRandom()
    {
        lockBulletId = new List<int>();
        int currentIndex = 0;
        for (int i = 9; i < 18; i++)
        {
            if (data.bulletList[i] == false)
            {
                lockBulletId.Add(i);
            }
        }
        if (lockBulletId.Count > 1)
        {
            for (int i = 0; i < 10; i++)
            {
                currentIndex = lockBulletId[Random.Range(0, lockBulletId.Count)];
                curretnChoose.parent = bulletList.GetChild(1).GetChild(currentIndex - 9);
                curretnChoose.localPosition = Vector3.zero;
                yield return new WaitForSeconds(0.1f);
            }
        }
        else if (lockBulletId.Count > 0 && lockBulletId.Count <= 1)
        {
            currentIndex = lockBulletId[0];
            curretnChoose.parent = bulletList.GetChild(1).GetChild(currentIndex - 9);
            curretnChoose.localPosition = Vector3.zero;
        }
        Debug.Log(currentIndex);
        data.bulletList[currentIndex] = true;
        data.currentBulletID = currentIndex;
        bulletList.GetChild(1).GetChild(currentIndex - 9).GetChild(1).gameObject.SetActive(false);
        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        unlockBtn.interactable = true;
        StopCoroutine("PageTwoByRandom");
    }

    /// <summary>
    /// Hides every gun preview so the next OnEnable shows only the equipped one, then reloads the
    /// level so a newly chosen skin takes effect.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < skinPos.childCount; i++)
        {
            skinPos.GetChild(i).gameObject.SetActive(false);
        }
        MonoSingleton<CannonShot_GameCol>.Instance.LoadLv();
    }
}
