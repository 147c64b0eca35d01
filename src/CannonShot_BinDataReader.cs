/*
 * Loads the level table from the bytes at "TabtoyDataBaseBin/DataConfig_LevelConfig" through
 * CannonShot_ResManager, parses them with a tabtoy DataReader and caches the result in
 * _levelConfig. Both public getters share this lazy load, so whichever runs first deserializes the
 * table and later calls reuse it.
 */
using UnityEngine;
using DataBase;
using System.Collections.Generic;
using System.IO;

public class CannonShot_BinDataReader : Singleton<CannonShot_BinDataReader>
{
    private DataConfig_LevelConfig _levelConfig = null;
    protected override void Init()
    {

    }

    protected override void UnInit()
    {

    }

    tabtoy.DataReader GetDataReader(string dataConfigName)
    {
        var mem = new MemoryStream(Singleton<CannonShot_ResManager>.Instance.LoadDataConfig("TabtoyDataBaseBin/" + dataConfigName));
        mem.Position = 0;
        var bin = new tabtoy.DataReader(mem);

        // 读取头，并处理头部的标准问题
        if (!bin.ReadHeader())
        {
            // Returns null when the header check fails, and that null reader goes straight on to
            // Deserialize.
            Debug.LogWarning("#BinDataReader#Combine file corrupted!" );
            return null;
        }

        return bin;
    }

    public LevelConfigDefine GetLevelConfigData(int id)
    {
        if (_levelConfig == null)
        {
            _levelConfig = new DataConfig_LevelConfig();
            DataConfig_LevelConfig.Deserialize(_levelConfig, GetDataReader("DataConfig_LevelConfig"));
        }
        // Looks up one level by id in the cached table.
        return _levelConfig.GetLevelConfigByID(id, null);
    }

    public List<LevelConfigDefine> GetLevelConfigList()
    {
        if (_levelConfig == null)
        {
            _levelConfig = new DataConfig_LevelConfig();
            DataConfig_LevelConfig.Deserialize(_levelConfig, GetDataReader("DataConfig_LevelConfig"));
        }
        return _levelConfig.LevelConfig;
    }
}
