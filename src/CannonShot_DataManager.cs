/*
 * Saves CannonShot_GameData as JSON with LitJson in persistentDataPath/gameData_1.json and loads
 * it back at Init. When the file is missing, defaults are written to disk first.
 */
using UnityEngine;
using System.IO;
using LitJson;

/// <summary>
/// 用于处理本地存储数据和游戏加载数据的工具
/// </summary>
public class CannonShot_DataManager : Singleton<CannonShot_DataManager>
{
    private string defaultJsonPath;
    public CannonShot_GameData data;
    protected override void Init()
    {
        // Both save and read use this path, so it must be set before ReadJsonData runs.
        defaultJsonPath = Application.persistentDataPath + "/gameData_1.json";
        Debug.Log(defaultJsonPath);
        data = ReadJsonData();
    }

    protected override void UnInit()
    {

    }

    public void SaveByJson()
    {
        //首先把我们的数据给序列化 转换成 Josn对象
        string jsonData = JsonMapper.ToJson(data);
        //数据存储
        StreamWriter streamWriter = new StreamWriter(defaultJsonPath);
        streamWriter.Write(jsonData);
        //关闭
        streamWriter.Close();
    }


    public CannonShot_GameData ReadJsonData()
    {
        //判断有没有
        if (File.Exists(defaultJsonPath))
        {
            //读取
            StreamReader sr = new StreamReader(defaultJsonPath);
            string jsonDataRead = sr.ReadToEnd();
            sr.Close();
            //转化单los对象 方便后期进行数据修改
            return JsonMapper.ToObject<CannonShot_GameData>(jsonDataRead);
        }
        else
        {
            // SaveByJson serializes the data field, so data must be filled first to write
            // defaults.
            data = new CannonShot_GameData();
            SaveByJson();
            //不存在
            return new CannonShot_GameData();
        }

    }

    public int currentCount;
}
