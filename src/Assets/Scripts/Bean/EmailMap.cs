/*
 * Serializable record of an email entry whose fields are all strings: name, item, description,
 * count, times, type, uid and platform. ToDictionary turns it into a string-keyed map for the
 * BeanDic base.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Bean
{
    [Serializable]
    public class EmailMap : BeanDic
    {
        public string Name;
        public string ItemID;
        public string Description;
        public string ItemNum;
        public string SendTime;
        public string Start;
        public string End;
        public string Type;
        public string ReceiveTime;
        public string Uid;
        public string Platform;

        /// <summary>
        /// Only eight of the eleven fields are copied, each under a key equal to its field name.
        /// Start, End and Platform do not appear in the map.
        /// </summary>
        public override Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            dict["Description"] = this.Description;
            dict["ItemID"] = this.ItemID;
            dict["ItemNum"] = this.ItemNum;
            dict["Name"] = this.Name;
            dict["ReceiveTime"] = this.ReceiveTime;
            dict["SendTime"] = this.SendTime;
            dict["Type"] = this.Type;
            dict["Uid"] = this.Uid;

            return dict;
        }
    }

}
