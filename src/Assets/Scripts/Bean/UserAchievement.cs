/*
 * 成就 data record: a serializable class holding four ints that can be flattened into a dictionary
 * for storage or transfer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Bean
{
    /// <summary>
    /// 成就
    /// </summary>
    [Serializable]
    public class UserAchievement : Assets.Scripts.Bean.BeanDic
    {
        public int Level;
        public int Count;
        public int id;
        public int achiId;

        /// <summary>
        /// Keys match the field names exactly, including the lower-case "id" and "achiId"; each
        /// call returns a fresh dictionary.
        /// </summary>
        public override Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["Count"] = this.Count;
            dic["Level"] = this.Level;
            dic["id"] = this.id;
            dic["achiId"] = this.achiId;
            return dic;
        }
    }
}
