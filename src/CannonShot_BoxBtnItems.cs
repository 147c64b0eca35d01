/*
 * Opens one treasure box per click while the player has keys, then pays out either coins or a ball
 * skin. Lottery spends a key, plays the opening animation and schedules CloseBox, which picks the
 * prize from the panel's shared click count and this box's id. Prize handlers write into the
 * shared game data and save it straight away. The coin prize also plays a flying-coin animation
 * that updates the on-screen total as each coin arrives.
 */
using DG.Tweening;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CannonShot_BoxBtnItems : MonoBehaviour
{
    public GameObject openBoxPanel;
    public Text getCoinCount;
    public Image coinImg;
    public Image skinImg;
    public Button boxBtn;
    public GameObject effects;
    public GameObject box;

    /// <summary>
    /// Amount won by the last coin prize, picked from coinslist.
    /// </summary>
    private int coins;
    /// <summary>
    /// Lottery result for boxes opened fourth to eighth: 1 means skin, 2 means coins.
    /// </summary>
    private int rotNum;

    /// <summary>
    /// Skin index this box can award; 0 never awards a skin.
    /// </summary>
    public int id;
    /// <summary>
    /// Coin amounts, indexed by the draw in GetCoinsPrize.
    /// </summary>
    private List<int> coinslist = new List<int>() {20, 25, 30, 35, 40, 45, 50 };
    private CannonShot_OpenBoxPanel boxPanel;
    private CannonShot_GameData data;
    private List<Transform> coinsImg = new List<Transform>();

    private void OnEnable()
    {
        boxPanel = openBoxPanel.GetComponent<CannonShot_OpenBoxPanel>();
        // The button is hidden once a box is opened, so re-enabling the panel makes the box
        // clickable again.
        boxBtn.gameObject.SetActive(true);
    }
    // Start is called before the first frame update
    void Start()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;
        // data must be set before the first click, since Lottery reads it.
        boxBtn.onClick.AddListener(Lottery);
    }
    private void Lottery()
    {
        Debug.Log(id);
        // A click with no keys does nothing.
        if (data.keyCount > 0)
        {
            AudioManager.Instance.PlaySound(11, 1);
            // clickCount is shared by every box on the panel, so it counts how many boxes have
            // been opened in total, and CloseBox uses it.
            boxPanel.clickCount++;
            Debug.Log(boxPanel.clickCount);
            data.keyCount--;
            Debug.Log(data.keyCount);
            boxPanel.HideKeyImg(boxPanel.data.keyCount);
            box.GetComponent<Animator>().Play("UI-bx_003");
            effects.SetActive(true);
            // CloseBox runs after 0.7 s so the open animation plays before the prize appears.
            Invoke("CloseBox", 0.7f);
            // Hiding the button stops a second click on the same box from spending another key.
            boxBtn.gameObject.SetActive(false);

        }
    }

    // randRate 根据概率计算随机数
    // 参数 rate 为 数组 表示 概率表 
    // 参数 total 为概率总数 表示概率表中 数的总和
    public static int randRate(int[] rate, int total)
    {
        // 生成总数范围的随机值 random value  范围从 0 开始 到 总和total
        int rv = UnityEngine.Random.Range(0, total + 1);
        // Walks the table, subtracting each weight until the value drops to zero or below. With
        // {10, 90} and total 100, rv 0..10 gives 0 and 11..100 gives 1.
        for (int i = 0; i < rate.Length; i++)
        {
            rv -= rate[i];  // 减去 概率表中的概率 
            if (rv <= 0)     // 为该返回的值了
            {
                return i;  // 返回 概率表中的下标  
            }
        }
        // Reached only when rv is larger than the sum of the weights.
        return 5;
    }
    private void CloseBox()
    {
        box.SetActive(false);
        effects.SetActive(false);
        transform.GetChild(0).gameObject.SetActive(true);
        // The first three boxes opened always give coins.
        if (boxPanel.clickCount <= 3)
        {
            GetCoinsPrize();
        }
        else if (boxPanel.clickCount == 9)
        {
            // The ninth box gives this box's skin if it is not owned yet; otherwise it gives
            // coins. Counts above nine match no branch here.
            if (id!=0 && boxPanel.data.bulletList[id]==false)
            {
                GetSkinPrize();
            }
            else
            {
                GetCoinsPrize();
            }

        }
        else if (boxPanel.clickCount > 3 && boxPanel.clickCount < 9)
        {
            if (id!=0 && boxPanel.data.bulletList[id] == false)
            {
                Debug.Log(true);
                // Adds 1 so the result matches the case labels: 1 (skin, about 11 of the 101
                // possible draws) or 2 (coins).
                rotNum = randRate(new int[2] { 10, 90 }, 100)+1;
                switch (rotNum)
                {
                    case 1:
                        Debug.Log(rotNum);
                        GetSkinPrize();
                        break;
                    case 2:
                        Debug.Log(rotNum);
                        GetCoinsPrize();
                        break;
                    default:
                        break;
                } 
            }
            else
            {
                Debug.Log(false);
                GetCoinsPrize();
            }
        }
        boxPanel.CheckBtnStatu();
    }

    private void GetCoinsPrize()
    {
        // Weights sum to exactly 100, so the fallback index is never used. For example, a draw of
        // 45 gives 45−20=25, 25−20=5, 5−20=−15, so index 2 awards 30 coins.
        coins = coinslist[randRate(new int[7] { 20, 20, 20, 10, 10, 10, 10 }, 100)];
        transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        skinImg.gameObject.SetActive(false);
        coinImg.sprite = Singleton<CannonShot_ResManager>.Instance.LoadSprits("coin");
        getCoinCount.text = coins.ToString();
        AudioManager.Instance.PlaySound(14, 1);
        // The saved total is raised at once, while the displayed counter is only refreshed as each
        // animated coin lands in InitCoin.
        boxPanel.data.coinsCount += coins;
        StartCoroutine("InitCoin");
        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        
    }
    private void GetSkinPrize()
    {
        AudioManager.Instance.PlaySound(13, 1);
        transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        skinImg.gameObject.SetActive(true);
        skinImg.sprite = Singleton<CannonShot_ResManager>.Instance.LoadBallSprits()[id];
        // Marks the skin as owned and equips it, then saves.
        boxPanel.data.bulletList[id] = true;
        boxPanel.data.currentBulletID = id;
        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
        boxPanel.getPrizePanel.SetActive(true);
        
    }
    IEnumerator InitCoin()
    {
        // Spawns 20 to 25 pooled coins, because the integer Range excludes its upper bound. Each
        // coin starts within 0.5 units of the box, is staggered by 0.05 s, and flies to the
        // counter over 1 s before it is despawned.
        coinsImg = new List<Transform>();
        int coinNum = Random.Range(20, 26);
        for (int i = 0; i < coinNum; i++)
        {
            Transform coin = PathologicalGames.PoolManager.Pools["UIPool"].Spawn("coin");
            coinsImg.Add(coin);
            Vector2 v2 = Random.insideUnitCircle * 0.5f;
            coin.transform.position = new Vector3(this.transform.position.x + v2.x, this.transform.position.y + v2.y, this.transform.position.z);
            coin.transform.DOMove(boxPanel.coinCount.transform.position, 1).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                boxPanel.coinCount.text = boxPanel.data.coinsCount.ToString();
                PathologicalGames.PoolManager.Pools["UIPool"].Despawn(coin);
            });
            yield return new WaitForSeconds(0.05f);
        }
    }
    private void OnDisable()
    {
        // Stopping by name only halts further spawning; coins already tweening still land and
        // despawn.
        StopCoroutine("InitCoin");
    }
}
