/*
 * A serializable score record for one user on one level, exported as a dictionary of Uid, Level
 * and Score.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Bean
{
    [Serializable]
    public class UserScore : Assets.Scripts.Bean.BeanDic
    {
        public string Uid;
        public int Level;
        public long Score;
        public string LevelUid;

        public override Dictionary<string, object> ToDictionary()
        {
            // Recomputes LevelUid as a side effect, e.g. Uid "u1", Level 3 gives "u1_3_scr", yet
            // LevelUid itself is not added to the returned dictionary.
            LevelUid = Uid + "_" + Level + "_scr";

            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["Uid"] = this.Uid;
            dic["Level"] = this.Level;
            dic["Score"] = this.Score;
            return dic;
        }
    }
}
