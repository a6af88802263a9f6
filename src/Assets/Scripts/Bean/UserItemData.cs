/*
 * 道具 record: a serializable class of four int fields that converts itself into a dictionary keyed
 * by field name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Bean
{
    /// <summary>
    /// 道具类
    /// </summary>
    [Serializable]
    public class UserItemData : Assets.Scripts.Bean.BeanDic
    {
        public int itemID;
        public int Count;
        public int id;
        public int isTemp;

        /// <summary>
        /// Returns a fresh dictionary per call, so callers may modify it without affecting this
        /// object.
        /// </summary>
        public override Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["Count"] = this.Count;
            dic["itemID"] = this.itemID;
            dic["id"] = this.id;
            dic["isTemp"] = this.isTemp;
            return dic;
        }
    }
}
