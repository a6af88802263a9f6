/*
 * Holds one unlock rule row with integer Type, UnlockType and ActualNeedNum fields. Rows are
 * equal, and hash alike, exactly when their IDs match.
 */
using Framework.DataStruct;

/// <summary>
/// How an item is unlocked. ActualNeedNum is the price or the stars needed.
/// </summary>
public class ItemUnlockInfo : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    /// <summary>
    /// Type and UnlockType are plain integers with no checks here, so any value in the data is kept
    /// as it is.
    /// </summary>
    [Sync(1)]
    public int Type { get; set; }

    [Sync(2)]
    public int UnlockType { get; set; }

    [Sync(3)]
    public int ActualNeedNum { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "ItemUnlockInfo : ID = " + ID + ", Type = " + Type + ", UnlockType = " + UnlockType
            + ", ActualNeedNum = " + ActualNeedNum;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is ItemUnlockInfo && (InObj as ItemUnlockInfo).ID == ID;
    }
}
