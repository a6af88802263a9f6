/*
 * 里程碑 progress: a serializable record of unlocked level count and lottery spin count, exported as
 * a two-entry dictionary keyed by field name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Bean
{
    /// <summary>
    /// 里程碑成就类
    /// </summary>
    [Serializable]
    public class UserMileStone : Assets.Scripts.Bean.BeanDic
    {
        /// <summary>
        /// 用户解锁的关卡数
        /// </summary>
        public int UnlockLevel;
        /// <summary>
        /// 用户完成的转盘次数
        /// </summary>
        public int LotteryTime;

        /// <summary>
        /// Only the two counters are exported; a new dictionary is built on every call.
        /// </summary>
        public override Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["UnlockLevel"] = this.UnlockLevel;
            dic["LotteryTime"] = this.LotteryTime;
            return dic;
        }
    }
}
