/*
 * Maps Base-derived row types onto SQLite tables over one open connection. Each statement is built
 * as text with table and column names in double quotes, while values travel as parameters $p0,
 * $p1, … in the order passed. Reads go through Query, which fills a new T per result row by column
 * position and converts each value with Base.ConvertTo. Writes take names and values from Fields.
 * UpdateOrInsert and DeleteT find a row by the value of its first Sync property, and Count backs
 * the three existence checks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Framework.DataStruct;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace Framework.SQLite3
{
    /// <summary>
    /// One open SQLite file. A row type's table is named after its class, and its Sync(n) property
    /// is column n of that table, Sync(0) being ID. Rows are written by property name. Selects
    /// return null when the query fails, for example on a missing table. Writes and Exec throw.
    /// </summary>
    public class SQLite3Handle
    {
        /// <summary>
        /// The one connection every command is created on. It is opened in the constructor and
        /// closed only by CloseDB.
        /// </summary>
        private readonly SqliteConnection connection;

        /// <summary>
        /// The file is opened here, before any statement runs.
        /// </summary>
        public SQLite3Handle(string InPath, SQLite3OpenFlags InFlags)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = InPath;
            // Create wins over ReadWrite, and with neither flag set the file is read-only. For
            // example, ReadWrite | Create gives ReadWriteCreate, and ReadOnly alone gives
            // ReadOnly.
            builder.Mode = (InFlags & SQLite3OpenFlags.Create) != 0 ? SqliteOpenMode.ReadWriteCreate
                : (InFlags & SQLite3OpenFlags.ReadWrite) != 0 ? SqliteOpenMode.ReadWrite : SqliteOpenMode.ReadOnly;
            // Without pooling, CloseDB really releases the file.
            builder.Pooling = false;
            connection = new SqliteConnection(builder.ToString());
            connection.Open();
        }

        #region Select
        /// <summary>
        /// InCondition follows "SELECT * FROM table", e.g. "WHERE ID >= 5"; empty gives every row.
        /// </summary>
        public List<T> SelectListT<T>(string InCondition) where T : Base, new()
        {
            // InCondition is appended as plain text with no bound values, so any value inside it
            // must already be written as SQL.
            return Query<T>(InCondition);
        }

        public List<T> SelectListT<T, U>(U InKey, SQLite3Operator InOperator, params int[] InValues) where T : Base, new()
        {
            // The ints become $p0, $p1, …. Equal uses only $p0, and Between uses $p0 and $p1 as
            // inclusive bounds. For example, ItemDataEnum.itemID, Between, 3, 7 selects the rows
            // whose itemID is 3 to 7.
            return Query<T>(Where(InKey, InOperator), Array.ConvertAll(InValues, v => (object)v));
        }

        public T SelectT<T>(string InCondition) where T : Base, new()
        {
            // LIMIT 1 is appended after InCondition, so a condition carrying its own LIMIT would
            // not form valid SQL. No match and a failed query both give null.
            return First(Query<T>(InCondition + " LIMIT 1"));
        }

        public T SelectTByID<T>(int InID) where T : Base, new()
        {
            // The key column is found by the name ID, not by position.
            return First(Query<T>("WHERE \"ID\" = $p0 LIMIT 1", InID));
        }

        /// <summary>
        /// The row at this 0-based position, in the table's own order.
        /// </summary>
        public T SelectTByIndex<T>(int InIndex) where T : Base, new()
        {
            // An index past the last row gives null.
            return First(Query<T>("LIMIT 1 OFFSET $p0", InIndex));
        }

        public T SelectTByKeyValue<T, U>(U InKey, SQLite3Operator InOperator, object InValue) where T : Base, new()
        {
            // InValue binds $p0, the single value an Equal compare takes.
            return First(Query<T>(Where(InKey, InOperator) + " LIMIT 1", InValue));
        }
        #endregion

        #region Write
        public void InsertT<T>(T InValue) where T : Base
        {
            List<string> names;
            // Every Sync property is written, ID included, so the row keeps the caller's ID.
            List<object> values = Fields(typeof(T), InValue, out names);
            string[] parameters = new string[names.Count];
            for (int i = 0; i < parameters.Length; i++)
            {
                // Placeholders pair with values by index, so three properties give VALUES
                // ($p0,$p1,$p2).
                parameters[i] = "$p" + i;
            }
            Exec("INSERT INTO " + Quote(typeof(T).Name) + " (" + string.Join(",", names) + ") VALUES (" + string.Join(",", parameters) + ")", values.ToArray());
        }

        public void InsertAllT<T>(List<T> InValues) where T : Base
        {
            // Each row is its own statement with no transaction around them. A throw part way
            // leaves the earlier rows inserted.
            for (int i = 0; i < InValues.Count; i++)
            {
                InsertT(InValues[i]);
            }
        }

        /// <summary>
        /// Writes every field of the row whose ID matches.
        /// </summary>
        public void UpdateT<T>(T InValue) where T : Base
        {
            List<string> names;
            List<object> values = Fields(typeof(T), InValue, out names);
            // The first name is left out of SET because it becomes the WHERE key.
            string[] sets = new string[names.Count - 1];
            for (int i = 1; i < names.Count; i++)
            {
                // Placeholder numbers keep the property index, so $p0 stays free for the key. For
                // example, the names ID, stage_id and highscore give SET stage_id = $p1, highscore
                // = $p2 WHERE ID = $p0.
                sets[i - 1] = names[i] + " = $p" + i;
            }
            // An ID that is not in the table matches no row, so nothing changes and nothing
            // throws.
            Exec("UPDATE " + Quote(typeof(T).Name) + " SET " + string.Join(",", sets) + " WHERE " + names[0] + " = $p0", values.ToArray());
        }

        /// <summary>
        /// Updates the row with the same ID, or inserts it when there is none. Null is skipped.
        /// </summary>
        public void UpdateOrInsert<T>(T InValue) where T : Base
        {
            if (InValue == null)
            {
                return;
            }
            // The ID is read from the first Sync property and converted to int for the existence
            // check.
            if (DataExistsByID<T>(Convert.ToInt32(Base.GetSyncProperties(typeof(T))[0].GetValue(InValue))))
            {
                UpdateT(InValue);
            }
            else
            {
                InsertT(InValue);
            }
        }

        public void DeleteT<T>(T InValue) where T : Base
        {
            // Only the first Sync property's value is used, compared with the column named ID.
            Exec("DELETE FROM " + Quote(typeof(T).Name) + " WHERE \"ID\" = $p0", Base.GetSyncProperties(typeof(T))[0].GetValue(InValue));
        }

        public void DeleteAllT<T>() where T : Base
        {
            // With no WHERE, every row is removed, while the table itself stays.
            Exec("DELETE FROM " + Quote(typeof(T).Name));
        }

        /// <summary>
        /// Creates the table from the Sync properties, ID being the integer primary key.
        /// </summary>
        public void CreateTable<T>() where T : Base
        {
            PropertyInfo[] properties = Base.GetSyncProperties(typeof(T));
            List<string> columns = new List<string>();
            for (int i = 0; i < properties.Length; i++)
            {
                // Null slots in the Sync array get no column.
                if (properties[i] == null)
                {
                    continue;
                }
                Type type = properties[i].PropertyType;
                // Index 0 becomes the key whatever its type. Other columns are typed from the
                // property: int and long give INTEGER, float and double give REAL, and anything
                // else gives TEXT, where the pipe-joined int[] strings from Fields are stored.
                columns.Add(Quote(properties[i].Name) + (i == 0 ? " INTEGER PRIMARY KEY NOT NULL"
                    : type == typeof(int) || type == typeof(long) ? " INTEGER"
                    : type == typeof(float) || type == typeof(double) ? " REAL" : " TEXT"));
            }
            // There is no IF NOT EXISTS, so callers check TableExists first, as SelectOrInsertByID
            // does.
            Exec("CREATE TABLE " + Quote(typeof(T).Name) + " (" + string.Join(",", columns) + ")");
        }

        /// <summary>
        /// Runs one statement; an SQL error throws SqliteException.
        /// </summary>
        public void Exec(string InSql, params object[] InValues)
        {
            using (SqliteCommand command = Command(InSql, InValues))
            {
                command.ExecuteNonQuery();
            }
        }
        #endregion

        #region Exists
        public bool TableExists<T>() where T : Base
        {
            // The table name is bound as a value here rather than quoted into the SQL.
            return Count("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = $p0", typeof(T).Name) > 0;
        }

        public bool FieldExists(string InTable, string InField)
        {
            return Count("SELECT count(*) FROM pragma_table_info($p0) WHERE name = $p1", InTable, InField) > 0;
        }

        public bool DataExistsByID<T>(int InID) where T : Base
        {
            // Unlike the selects, this throws on a missing table, because Count does not catch.
            return Count("SELECT count(*) FROM " + Quote(typeof(T).Name) + " WHERE \"ID\" = $p0", InID) > 0;
        }
        #endregion

        public void CloseDB()
        {
            connection.Close();
        }

        #region Helpers
        private List<T> Query<T>(string InCondition, params object[] InValues) where T : Base, new()
        {
            // Properties are indexed by Sync number, so result column i fills properties[i].
            PropertyInfo[] properties = Base.GetSyncProperties(typeof(T));
            List<T> result = new List<T>();
            try
            {
                // SELECT * returns columns in table order, which the position mapping relies on.
                using (SqliteCommand command = Command("SELECT * FROM " + Quote(typeof(T).Name) + " " + InCondition, InValues))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        T row = new T();
                        // Column i fills Sync(i); columns past the last Sync property are left out.
                        for (int i = 0; i < properties.Length && i < reader.FieldCount; i++)
                        {
                            if (properties[i] != null)
                            {
                                // reader.GetValue gives SQLite's stored type, such as long for
                                // INTEGER, double for REAL and string for TEXT. Base.ConvertTo
                                // turns that into the property's type.
                                properties[i].SetValue(row, Base.ConvertTo(reader.GetValue(i), properties[i].PropertyType));
                            }
                        }
                        result.Add(row);
                    }
                }
            }
            catch (SqliteException e)
            {
                // Only SqliteException is caught. Its message is logged and null replaces the
                // list, so callers can tell a failed query from an empty one.
                Debug.Log(e.Message);
                return null;
            }
            return result;
        }

        private static T First<T>(List<T> InList) where T : class
        {
            // A null list (failed query) and an empty list (no match) both give null.
            return InList != null && InList.Count > 0 ? InList[0] : null;
        }

        /// <summary>
        /// The column is the key's name, e.g. ItemDataEnum.itemID compares the column itemID.
        /// </summary>
        private static string Where<U>(U InKey, SQLite3Operator InOperator)
        {
            // InKey.ToString() gives an enum member's name, which is used as the column. The
            // member's numeric value plays no part.
            return "WHERE " + Quote(InKey.ToString()) + (InOperator == SQLite3Operator.Between ? " BETWEEN $p0 AND $p1" : " = $p0");
        }

        /// <summary>
        /// The quoted Sync property names of a row and their values, int[] joined as "a|b|c".
        /// </summary>
        private static List<object> Fields(Type InType, Base InValue, out List<string> OutNames)
        {
            PropertyInfo[] properties = Base.GetSyncProperties(InType);
            List<object> values = new List<object>();
            OutNames = new List<string>();
            foreach (PropertyInfo property in properties)
            {
                if (property == null)
                {
                    continue;
                }
                object value = property.GetValue(InValue);
                int[] array = value as int[];
                // Names are quoted here, so callers can put them straight into SQL.
                OutNames.Add(Quote(property.Name));
                // An int[] such as {3, 5, 8} becomes "3|5|8", and an empty array becomes "". Any
                // other value passes through unchanged.
                values.Add(array != null ? string.Join("|", array) : value);
            }
            return values;
        }

        private long Count(string InSql, params object[] InValues)
        {
            using (SqliteCommand command = Command(InSql, InValues))
            {
                // count(*) comes back as a long, which Convert.ToInt64 keeps as is.
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        private SqliteCommand Command(string InSql, object[] InValues)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = InSql;
            for (int i = 0; i < InValues.Length; i++)
            {
                // A null value is bound as DBNull.Value, so a null property is written as SQL
                // NULL.
                command.Parameters.AddWithValue("$p" + i, InValues[i] ?? DBNull.Value);
            }
            return command;
        }

        private static string Quote(string InName)
        {
            // Double quotes make the name an identifier, so a column named after an SQL word, such
            // as Count, still works.
            return "\"" + InName + "\"";
        }
        #endregion
    }
}
