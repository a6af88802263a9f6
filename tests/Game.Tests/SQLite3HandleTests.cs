/*
 * Exercises SQLite3Handle directly against a throwaway database file in the temp folder. Each test
 * gets a new handle opened with Create, and Dispose closes it and deletes the file. The cases
 * cover reads from missing tables, typed inserts, updates, selects by key and index, and deletes,
 * reading untyped columns back, column checks after ALTER TABLE, and creating a table and row on
 * select.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Framework.SQLite3;
using Xunit;

namespace Game.Tests
{
    /// <summary>The handle's selects and writes in the forms DynamicData and StaticData use them.</summary>
    public class SQLite3HandleTests : IDisposable
    {
        /// <summary>
        /// A unique file name per test instance, so no test reads another's rows.
        /// </summary>
        readonly string path = Path.Combine(Path.GetTempPath(), "handle-" + Guid.NewGuid().ToString("N") + ".db");
        readonly SQLite3Handle handle;

        public SQLite3HandleTests()
        {
            handle = new SQLite3Handle(path, SQLite3OpenFlags.ReadWrite | SQLite3OpenFlags.Create);
        }

        public void Dispose()
        {
            // The handle is closed before the file is deleted, since deletion may fail while the
            // database is still open.
            handle.CloseDB();
            File.Delete(path);
        }

        [Fact]
        public void AMissingTableReadsAsNullAndBadSqlThrows()
        {
            // With no table at all, list and row selects return null rather than throwing.
            Assert.Null(handle.SelectListT<ItemData>(string.Empty));
            Assert.Null(handle.SelectTByID<ItemData>(1));
            Assert.False(handle.TableExists<ItemData>());
            // ALTER TABLE on a table that does not exist surfaces as an exception from Exec.
            Assert.ThrowsAny<Exception>(() => handle.Exec("alter table FriendData add column borderId;"));
        }

        [Fact]
        public void RowsAreWrittenUpdatedFoundAndDeleted()
        {
            handle.CreateTable<ItemData>();
            handle.InsertAllT(new List<ItemData> { new ItemData(20300003, 20300003, 2, 0), new ItemData(20300004, 20300004, 1, 0), new ItemData(20600001, 20600001, 5, 1) });
            // Rows are keyed by their ids, not by position, so id 1 finds nothing.
            Assert.Null(handle.SelectTByID<ItemData>(1));

            ItemData hint = handle.SelectTByKeyValue<ItemData, ItemDataEnum>(ItemDataEnum.itemID, SQLite3Operator.Equal, 20300003);
            hint.Count = 7;
            handle.UpdateT(hint);
            Assert.Equal(7, handle.SelectTByID<ItemData>(20300003).Count);

            // Between includes both ends, so 20300003 and 20300004 are both counted.
            Assert.Equal(2, handle.SelectListT<ItemData, ItemDataEnum>(ItemDataEnum.itemID, SQLite3Operator.Between, 20300003, 20300004).Count);
            // The raw WHERE clause is strict on both sides: 20300003 is excluded by '>' and
            // 20600001 by '<', leaving one row.
            Assert.Single(handle.SelectListT<ItemData>("WHERE itemID > 20300003 and itemID < 20400001"));
            // The index is zero-based in insertion order, so index 1 is the second row inserted.
            Assert.Equal(20300004, handle.SelectTByIndex<ItemData>(1).ID);

            handle.UpdateOrInsert(new ItemData(20300009, 20300009, 3, 0));
            // The second call updates the row written by the first, so the count is 4 and no
            // duplicate row is created.
            handle.UpdateOrInsert(new ItemData(20300009, 20300009, 4, 0));
            Assert.Equal(4, handle.SelectTByID<ItemData>(20300009).Count);
            Assert.True(handle.DataExistsByID<ItemData>(20300009));

            handle.DeleteT(hint);
            Assert.False(handle.DataExistsByID<ItemData>(20300003));
            handle.DeleteAllT<ItemData>();
            Assert.Empty(handle.SelectListT<ItemData>(string.Empty));
        }

        [Fact]
        public void UntypedColumnsAndAddedColumnsReadBack()
        {
            handle.Exec("create table DailyLogin(ID integer PRIMARY KEY NOT NULL,ItemID,ItemName,ItemNum);");
            // The columns have no declared type. The text '20000001' and the real 20.0 still read
            // back into the row's numeric fields as 20000001 and 20.
            handle.Exec("insert into DailyLogin values (1, '20000001', 'Coins', 20.0)");
            DailyLogin row = handle.SelectTByIndex<DailyLogin>(0);
            Assert.Equal(20000001, row.ItemID);
            Assert.Equal(20, row.ItemNum);

            Assert.False(handle.FieldExists("DailyLogin", "isTemp"));
            // The column is added with no type, and FieldExists then reports it.
            handle.Exec("alter table DailyLogin add column isTemp;");
            Assert.True(handle.FieldExists("DailyLogin", "isTemp"));
        }

        [Fact]
        public void SelectOrInsertCreatesTheTableAndRow()
        {
            // Neither the PropInfo table nor the row exists yet; the call creates both and returns
            // the new row.
            PropInfo prop = handle.SelectOrInsertByID<PropInfo>(20300003);
            Assert.Equal(20300003, prop.ID);
            Assert.True(handle.DataExistsByID<PropInfo>(20300003));
        }
    }
}
