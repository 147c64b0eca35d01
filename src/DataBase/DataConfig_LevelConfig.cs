using System.Collections.Generic;

namespace DataBase
{
    /// <summary>
    /// 关卡配置: one row of the level table.
    /// </summary>
    public class LevelConfigDefine
    {
        public int ID;
        /// <summary>
        /// One entry a cannon.
        /// </summary>
        public List<int> BulletCount = new List<int>();
        /// <summary>
        /// One entry a bucket.
        /// </summary>
        public List<int> WinCount = new List<int>();
    }

    /// <summary>
    /// The level table as the table tool writes it: tag 1 is a row; in a row, tag 1 is ID, tag 2
    /// a BulletCount entry and tag 3 a WinCount entry.
    /// </summary>
    public class DataConfig_LevelConfig
    {
        public List<LevelConfigDefine> LevelConfig = new List<LevelConfigDefine>();

        /// <summary>
        /// def when no row has that ID.
        /// </summary>
        public LevelConfigDefine GetLevelConfigByID(int id, LevelConfigDefine def)
        {
            foreach (LevelConfigDefine row in LevelConfig)
            {
                if (row.ID == id)
                {
                    return row;
                }
            }
            return def;
        }

        public static void Deserialize(DataConfig_LevelConfig ins, tabtoy.DataReader reader)
        {
            int tag;
            while ((tag = reader.ReadTag()) != -1)
            {
                switch (tag)
                {
                    case 1:
                        ins.LevelConfig.Add(reader.ReadStruct<LevelConfigDefine>(Deserialize));
                        break;
                }
            }
        }

        public static void Deserialize(LevelConfigDefine ins, tabtoy.DataReader reader)
        {
            int tag;
            while ((tag = reader.ReadTag()) != -1)
            {
                switch (tag)
                {
                    case 1:
                        ins.ID = reader.ReadInt32();
                        break;
                    case 2:
                        ins.BulletCount.Add(reader.ReadInt32());
                        break;
                    case 3:
                        ins.WinCount.Add(reader.ReadInt32());
                        break;
                }
            }
        }
    }
}
