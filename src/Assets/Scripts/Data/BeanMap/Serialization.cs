/*
 * Wrappers that let Unity's serializer handle a generic list or dictionary. The dictionary form
 * keeps the live dictionary in an unserialized field. Through Unity's callbacks it copies that
 * dictionary into parallel key and value lists before saving, and rebuilds it from them after
 * loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Data.BeanMap
{
    [Serializable]
    public class Serialization<T>
    {
        public List<T> target;
        public Serialization(List<T> target)
        {
            this.target = target;
        }

        public List<T> ToList()
        {
            return this.target;
        }
    }

    [Serializable]
    public class Serialization<TKey, TValue> : ISerializationCallbackReceiver
    {
        [SerializeField]
        private List<TKey> keys;

        [SerializeField]
        private List<TValue> values;

        private Dictionary<TKey, TValue> target;

        public Serialization(Dictionary<TKey, TValue> target)
        {
            this.target = target;
        }

        public Dictionary<TKey, TValue> ToDictionary()
        {
            return this.target;
        }

        public void OnBeforeSerialize()
        {
            keys = new List<TKey>(target.Keys);
            values = new List<TValue>(target.Values);
        }

        /// <summary>
        /// Keys and values are paired by position up to the shorter list, so 3 keys with 2 values
        /// gives 2 entries. A repeated key makes Add throw.
        /// </summary>
        public void OnAfterDeserialize()
        {
            int count = Math.Min(keys.Count, values.Count);
            target = new Dictionary<TKey, TValue>(count);
            for (int i = 0; i < count; i++)
                target.Add(keys[i], values[i]);
        }
    }
}
