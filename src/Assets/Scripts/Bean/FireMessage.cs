/*
 * A serializable chat-style message record whose four string fields are copied into a dictionary
 * under keys matching their field names.
 */
using Assets.Scripts.Bean;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Bean
{
    [Serializable]
    public class FireMessage : BeanDic
    {
        public string Content;
        public string Time;
        public string From;
        public string Type;

        /// <summary>
        /// Builds a new dictionary on each call; null fields are stored as null values rather than
        /// skipped.
        /// </summary>
        public override Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["Content"] = Content;
            data["Time"] = Time;
            data["From"] = From;
            data["Type"] = Type;
            return data;
        }
    }
}
