using System;

namespace Framework.DataStruct
{
    /// <summary>
    /// Marks a property as field number SyncID of its row: column SyncID of the table, counted
    /// from 0. Sync(0) is the ID.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SyncAttribute : Attribute
    {
        public int SyncID { get; private set; }

        public SyncAttribute(int InSyncID)
        {
            SyncID = InSyncID;
        }
    }
}
