/*
 * Stores and restores one object per Base type in PlayerPrefs, keyed by the type's simple name.
 * SetT reads each sync property by reflection, turns its value into an invariant-culture string
 * and writes the name-to-string map as JSON. GetT reverses this: it builds an instance without
 * running a constructor and converts each stored string back to its property's type. A property
 * missing from the stored JSON keeps its default value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Assets.Scripts.Data.BeanMap;
using Framework.DataStruct;
using UnityEngine;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// Keeps one object per type in PlayerPrefs under the type's name ("SaleBundle"), as JSON of
    /// its [Sync] properties by name. GetT gives null when none is stored.
    /// </summary>
    public class PlayerPrefsUtility
    {
        public static T GetT<T>() where T : Base
        {
            string json = PlayerPrefs.GetString(typeof(T).Name, string.Empty);
            // A missing key comes back as the empty-string default, so a missing key and an empty
            // stored value both give null.
            if (string.Empty.Equals(json))
            {
                return null;
            }
            Dictionary<string, string> values = JsonUtility.FromJson<Serialization<string, string>>(json).ToDictionary();
            // GetUninitializedObject skips every constructor and field initializer, so only the
            // properties set below carry values.
            T t = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            foreach (PropertyInfo property in Base.GetSyncProperties(typeof(T)))
            {
                string value;
                if (property != null && values.TryGetValue(property.Name, out value))
                {
                    property.SetValue(t, Base.ConvertTo(value, property.PropertyType));
                }
            }
            return t;
        }

        public static void SetT<T>(T t) where T : Base
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (PropertyInfo property in Base.GetSyncProperties(typeof(T)))
            {
                if (property != null)
                {
                    // Invariant culture keeps the text the same on every device locale. A null
                    // property value becomes the empty string.
                    values[property.Name] = Convert.ToString(property.GetValue(t), CultureInfo.InvariantCulture);
                }
            }
            // Overwrites any earlier object of the same type. Two types with the same simple name
            // in different namespaces share one key.
            PlayerPrefs.SetString(typeof(T).Name, JsonUtility.ToJson(new Serialization<string, string>(values)));
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
}
