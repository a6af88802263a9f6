using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Framework.DataStruct
{
    /// <summary>
    /// Base of every database row and of the objects kept in PlayerPrefs. A row's fields are its
    /// [Sync(n)] properties: property n is column n of the table, and Sync(0) is ID.
    /// </summary>
    [Serializable]
    public abstract class Base
    {
        private static readonly Dictionary<Type, PropertyInfo[]> syncProperties = new Dictionary<Type, PropertyInfo[]>();

        /// <summary>
        /// The [Sync] properties of a type, at the position of their Sync number. A number no
        /// property carries leaves a null entry.
        /// </summary>
        public static PropertyInfo[] GetSyncProperties(Type type)
        {
            PropertyInfo[] result;
            if (!syncProperties.TryGetValue(type, out result))
            {
                List<PropertyInfo> list = new List<PropertyInfo>();
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    SyncAttribute sync = (SyncAttribute)Attribute.GetCustomAttribute(property, typeof(SyncAttribute));
                    if (sync == null)
                    {
                        continue;
                    }
                    while (list.Count <= sync.SyncID)
                    {
                        list.Add(null);
                    }
                    list[sync.SyncID] = property;
                }
                result = list.ToArray();
                syncProperties[type] = result;
            }
            return result;
        }

        /// <summary>
        /// Turns a stored value into the property's type. SQLite hands back long, double, string
        /// or null whatever the column was declared as, so "25000", 25000L and 25000.0 all give
        /// the int 25000; null and "" give the type's default. int[] is kept as "a|b|c".
        /// </summary>
        public static object ConvertTo(object value, Type type)
        {
            if (value == null || value is DBNull)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (type == typeof(int[]))
            {
                string text = value.ToString();
                return text.Length == 0 ? new int[0] : Array.ConvertAll(text.Split('|'), int.Parse);
            }
            string str = value as string;
            if (str != null)
            {
                long number;
                if (str.Length == 0)
                {
                    return Activator.CreateInstance(type);
                }
                value = long.TryParse(str, out number) ? number : (object)double.Parse(str, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
