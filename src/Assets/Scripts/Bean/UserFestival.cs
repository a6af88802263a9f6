/*
 * 节日 player data: a serializable record of an ID, two string fields and an int flag, flattened
 * into a dictionary on demand.
 */
using System.Collections.Generic;
using System;

namespace Assets.Scripts.Bean
{
    /// <summary>
    /// 节日玩家数据类
    /// </summary>
    [Serializable]
    public class UserFestival : Assets.Scripts.Bean.BeanDic
    {
        public int ID;
        public string State;
        public string Levels;
        public int IsFinish;


        /// <summary>
        /// Each key is the field name as written; null State or Levels strings are stored as null
        /// entries.
        /// </summary>
        public override Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["ID"] = this.ID;
            dic["State"] = this.State;
            dic["Levels"] = this.Levels;
            dic["IsFinish"] = this.IsFinish;
            return dic;
        }
    }
}
