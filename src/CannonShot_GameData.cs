/*
 * Save record that CannonShot_DataManager writes and reads as JSON. Its public fields are what
 * gets stored, and the constructor sets the defaults used when no save file exists yet.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用于处理游戏数据的工具
/// </summary>
[System.Serializable]
public class CannonShot_GameData
{
    public int MaxLv;
    public int currentLv;
    public bool isShake;
    public bool isSound;
    public int MaxPassLv;
    public int coinsCount;
    public int keyCount;
    public int newSkinID;
    public int currentGunID;
    public int currentBulletID;
    public double currentSkinSchedule;
    public int currentBuyCoinsId;
    public List<bool> gunList;
    public List<bool> bulletList;
    public List<int> coinList1;
    public List<int> coinList2;
    public bool[] isNoKey;
    /// <summary>
    /// Runs only for a fresh record; a loaded file replaces these values.
    /// </summary>
    public CannonShot_GameData()
    {
        MaxLv = 70;
        currentLv = 1;
        isShake = true;
        isSound = true;
        MaxPassLv = 1;
        newSkinID = 1;
        // Only the first entry starts true.
        gunList = new List<bool> { true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false};
        // Again only the first entry starts true.
        bulletList = new List<bool> { true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,false, false, false, false, false, false, false, false, false, false, false, false,false, false };

        coinList1 = new List<int> { 250, 500, 1000,2000,3000,4000,5000,6000};
        coinList2 = new List<int> { 1000, 2000, 3000, 4000, 5000, 6000, 7000, 8000,9000};
        // All 1000 entries start false.
        isNoKey=new bool[1000];
    }
}
