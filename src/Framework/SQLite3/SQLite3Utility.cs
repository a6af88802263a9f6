using Framework.DataStruct;

namespace Framework.SQLite3
{
    public static class SQLite3Utility
    {
        /// <summary>
        /// The row with this ID. A missing row is saved first with every other field at its
        /// default, and a missing table is created for it.
        /// </summary>
        public static T SelectOrInsertByID<T>(this SQLite3Handle InHandle, int InID) where T : Base, new()
        {
            if (!InHandle.TableExists<T>())
            {
                InHandle.CreateTable<T>();
            }
            T result = InHandle.SelectTByID<T>(InID);
            if (result == null)
            {
                result = new T();
                Base.GetSyncProperties(typeof(T))[0].SetValue(result, InID);
                InHandle.InsertT(result);
            }
            return result;
        }
    }
}
