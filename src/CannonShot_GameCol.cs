/*
 * Runs one level of the cannon game. LoadLv clears the previous level, picks a level number,
 * instantiates its prefab under Guan and links every gun and bucket inside it to the bullet and
 * win counts from the level config. Fire button presses go to every gun in Guns, and the guns
 * spend the shared CurrentBallCount. At the end, PanDuanIsPass compares each bucket's caught count
 * with the config and calls PassLv or FailLv, which save progress and open the matching panel.
 * IsPlaying is set by a gun's Fire and cleared on load, pass and fail, so a repeat PassLv call
 * does nothing until a gun fires again.
 */
using System.Collections.Generic;
using lygame;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class CannonShot_GameCol : MonoSingleton<CannonShot_GameCol>
{
    // 剩余小球数量
    [Header("剩余小球数量")] public int CurrentBallCount = 30;
    // 几个炮
    [Header("几个炮")]
    public GameObject[] Guns = new GameObject[2];
    // 几个水桶
    [Header("几个水桶")]
    public GameObject[] Tongs = new GameObject[2];
    // 关卡配置文件名
    public string Lv = "Lv1";
    // 关卡结束
    public Transform Guan;

    [Header("是否游戏正在进行")]
    public bool IsPlaying;
    /// <summary>
    /// Shared save data from the data manager. It supplies level numbers, gun and key state, and
    /// PassLv writes progress back to it.
    /// </summary>
    private CannonShot_GameData data;
    /// <summary>
    /// Ball objects that DesLv hands back to the "Ball" pool; null or destroyed entries are skipped
    /// there.
    /// </summary>
    public List<GameObject> Balls;
    /// <summary>
    /// Next free slot in Guns while LoadLv scans the level. It is also the position into
    /// BulletCount, so the n-th gun found gets the n-th bullet count.
    /// </summary>
    private int index;
    private int tongIndex;
    private Transform[] allChilds;
    private int lastLv = 1;
    /// <summary>
    /// Level number actually loaded. Every config lookup uses it, not data.currentLv.
    /// </summary>
    public int lvIndex = 1;
    private bool isPass = true;
    private GameObject key;
    private GameObject gun;
    private int PassIndex;

    protected override void Init()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;
        Balls = new List<GameObject>();
    }

    protected override void UnInit()
    {
    }
    
    /// <summary>
    /// When true, the next LoadLv keeps the current lvIndex and replays that level instead of
    /// choosing one.
    /// </summary>
    public bool isOldLv = false;
    
    
    private void Start()
    {
        LoadLv();
        // Three or more collected keys open the box panel as soon as the scene starts.
        if (data.keyCount >= 3)
        {
            MonoSingleton<CannonShot_MainPanel>.Instance.openBoxPanel.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // S reloads the level and C swaps the gun models.
        if (Input.GetKeyDown(KeyCode.S))
        {
            LoadLv();
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            ChangeGun();
        }
    }

    /// <summary>
    /// 开炮按住时
    /// </summary>
    public void FireBtnDown()
    {
        foreach (var gun in Guns)
        {
            if (gun)
            {
                gun.GetComponent<CannonShot_GunCol>().Fire();
            }
        }
    }

    /// <summary>
    /// 开炮抬起时
    /// </summary>
    public void FireBtnUp()
    {
        foreach (var gun in Guns)
        {
            if (gun)
            {
                gun.GetComponent<CannonShot_GunCol>().StopFire();
            }
        }
    }

    /// <summary>
    /// 清除当前关卡的所有物体
    /// </summary>
    public void DesLv()
    {
        // Only Balls entries that are still alive are handed back to the pool.
        for (int i = 0; i < Balls.Count; i++)
        {
            if (Balls[i])
            {
                PoolManager.Pools["Ball"].Despawn(Balls[i].transform);
            }
        }
    }
    
    

    /// <summary>
    /// 加载关卡
    /// </summary>
    public void LoadLv()
    {
        DesLv();
        IsPlaying = false;
        // 清除
        foreach (Transform child in Guan)
        {
            Destroy(child.gameObject);
        }

        // Without a replay request, the level is data.currentLv, or a random level once the player
        // is past the last level.
        if (!isOldLv)
        {
            if (data.currentLv > data.MaxLv)
            {
                // Random.Range with ints excludes its upper bound, hence the +1: levels 25 to
                // MaxLv can come up.
                lvIndex = Random.Range(25, data.MaxLv + 1);
                lastLv = lvIndex;
            }
            else
            {
                lvIndex = data.currentLv;
            }
        }

        // 剩余小球数量赋值
        CurrentBallCount = Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(lvIndex).BulletCount[0] +
                           Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(lvIndex).BulletCount[1];
        // 加载关卡
        GameObject lvObj = Instantiate(Resources.Load("Prefabs/LV/Lv" + lvIndex), Guan) as GameObject;
        // GetComponentsInChildren returns the level root and its active descendants, so guns and
        // buckets can sit at any depth.
        allChilds = lvObj.transform.GetComponentsInChildren<Transform>();
        // 初始化Tongs
        Tongs = new GameObject[2];
        // 初始化Guns
        Guns = new GameObject[2];
        // The counters restart at zero so the first gun and bucket found map to config slot 0. For
        // example, BulletCount {12, 8} gives the first gun 12 shots, the second gun 8, and
        // CurrentBallCount 20.
        index = 0;
        tongIndex = 0;
        foreach (var child in allChilds)
        {
            if (child.GetComponent<CannonShot_GunCol>())
            {
                // 设置当前炮可以用几颗子弹
                child.GetComponent<CannonShot_GunCol>().CurrentBallCounts =
                    Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(lvIndex).BulletCount[index];
                Guns[index] = child.GetComponent<CannonShot_GunCol>().gameObject;
                // 清除
                foreach (Transform cChild in child)
                {
                    Destroy(cChild.gameObject);
                }
                // Gun models are numbered from 1, so gun ID 0 loads Gun1. The model sits 2.5 units
                // below its mount, and its first child becomes the muzzle.
                gun = Instantiate(Resources.Load<GameObject>("Prefabs/Guns/Gun" + (data.currentGunID + 1)), child);
                gun.transform.localPosition = new Vector3(0, -2.5f, 0);
                child.GetComponent<CannonShot_GunCol>().firePos = gun.transform.GetChild(0);
                Guns[index].GetComponent<CannonShot_GunCol>().animator = gun.GetComponent<Animator>();
                index++;
            }
            else if (child.GetComponent<CannonShot_TongCol>())
            {
                // Each bucket starts empty and needs WinCount[n] balls, where n is the order in
                // which it was found.
                child.GetComponent<CannonShot_TongCol>().CurrentPassBallCounts = 0;
                child.GetComponent<CannonShot_TongCol>().NeedBallCounts =
                    Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(lvIndex).WinCount[tongIndex];
                Tongs[tongIndex] = child.GetComponent<CannonShot_TongCol>().gameObject;
                tongIndex++;
            }
        }

        // A key appears only on a level divisible by 3 that has not been passed beyond and is not
        // flagged in isNoKey, for example level 6 with MaxPassLv 6. It is placed 1.5 units along
        // the first bucket's up direction.
        if (data.MaxPassLv <= lvIndex && lvIndex % 3 == 0 && !data.isNoKey[lvIndex])
        {
            key = Instantiate(Resources.Load<GameObject>("Prefabs/Key"), Guan);
            key.transform.position = Tongs[0].transform.position + Tongs[0].transform.up * 1.5f;
        }
        // Reset here so only the load that directly follows setting isOldLv is a replay.
        isOldLv = false;
    }
    

    /// <summary>
    /// 换炮
    /// </summary>
    public void ChangeGun()
    {
        // Removes every model under each gun mount, then attaches a model for the current gun ID
        // and sets firePos and animator again, the same way LoadLv does.
        int index = 0;
        foreach (var gun in Guns)
        {
            if (gun)
            {
                foreach (Transform cChild in gun.transform)
                {
                    Destroy(cChild.gameObject);
                }
            }
        }

        foreach (var gun in Guns)
        {
            if (gun)
            {
                this.gun = Instantiate(Resources.Load<GameObject>("Prefabs/Guns/Gun" + (data.currentGunID + 1)), Guns[index].transform);
                this.gun.transform.localPosition = new Vector3(0, -2.5f, 0);
                Guns[index].GetComponent<CannonShot_GunCol>().firePos = this.gun.transform.GetChild(0);
                Guns[index].GetComponent<CannonShot_GunCol>().animator = this.gun.GetComponent<Animator>();
                index++;
            }
        }
        
    }

    /// <summary>
    /// 判断是否过关
    /// </summary>
    public void PanDuanIsPass()
    {
        
        
        isPass = true;
        // PassIndex advances only for buckets that exist, matching the order WinCount was assigned
        // in LoadLv. Any bucket short of its count fails the level: WinCount {10, 5} with buckets
        // holding 10 and 4 fails.
        PassIndex = 0;
        foreach (var tong in Tongs)
        {
            if (tong && tong.GetComponent<CannonShot_TongCol>())
            {
                if (tong.GetComponent<CannonShot_TongCol>().CurrentPassBallCounts<Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(lvIndex).WinCount[PassIndex])
                {
                    isPass = false;
                }
                PassIndex++;
            }
        }

        if (isPass)
        {
            PassLv();
        }
        else
        {
            FailLv();
        }
    }

    public void PassLv()
    {
        // IsPlaying is cleared below, so this block runs once per round of play.
        if (IsPlaying)
        {
            print("过关,保存数据，调出PassUI");
            lygame.LyAnalytics.finishLevel("Level_" + data.currentLv, "");
            DesLv();
            // 过关,保存数据，调出PassUI
            data.MaxPassLv = data.currentLv + 1;
            Singleton<CannonShot_DataManager>.Instance.SaveByJson();
            IsPlaying = false;
            // Random.Range(1, 101) yields 1 to 100, so there is an even chance of the lucky box
            // panel instead of the pass panel.
            if (Random.Range(1, 101) <= 50)
            {
                MonoSingleton<CannonShot_GamePanel>.Instance.luckyBoxPanel.SetActive(true);
            }
            else
            {
                MonoSingleton<CannonShot_GamePanel>.Instance.passPanel.SetActive(true);
            }
            MonoSingleton<CannonShot_GamePanel>.Instance.CloseCurrentPage();
        }
    }
    public void FailLv()
    {
        print("失败,调出FailUI");
        lygame.LyAnalytics.failLevel("Level_" + data.currentLv, "");
        // 失败,调出FailUI
        IsPlaying = false;
        // The revive panel is offered only when the ad at AdList[10] is ready; otherwise the fail
        // panel opens and the current page closes.
        if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[10]))
        {
            MonoSingleton<CannonShot_GamePanel>.Instance.revivePanel.SetActive(true);
        }
        else
        {
            MonoSingleton<CannonShot_GamePanel>.Instance.failPanel.SetActive(true);
            MonoSingleton<CannonShot_GamePanel>.Instance.CloseCurrentPage();
        }
    }
}
