/*
 * A row whose Sync properties are its columns, hashed and compared by ID alone.
 */
using Framework.DataStruct;

/// <summary>
/// A daily login reward, copied into the save database's DailyLogin table.
/// </summary>
public class DailyLocal : Base
{
    /// <summary>
    /// The setter is private; SelectOrInsertByID fills ID through the property that Sync(0) names,
    /// found by reflection.
    /// </summary>
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public int ItemID { get; set; }

    [Sync(2)]
    public string ItemName { get; set; }

    [Sync(3)]
    public int ItemNum { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "DailyLocal : ID = " + ID + ", ItemID = " + ItemID + ", ItemName = " + ItemName
            + ", ItemNum = " + ItemNum;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        // A row of another type never equals this one, even with the same ID.
        return InObj is DailyLocal && (InObj as DailyLocal).ID == ID;
    }
}
