/*
 * Holds the weekly subscription row under Sync indices 0 to 7, and equality and the hash use ID
 * only. Price, SalePrice and LiveCd are kept as strings, so any arithmetic on them needs parsing
 * outside this class.
 */
using Framework.DataStruct;

/// <summary>
/// The weekly subscription. LiveCd is the heart cooldown factor; UnlockRewardID and
/// UnlockRewardNum are '|' lists of what it unlocks.
/// </summary>
public class Subscription : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public string AndroidCode { get; set; }

    [Sync(2)]
    public string Price { get; set; }

    [Sync(3)]
    public string SalePrice { get; set; }

    [Sync(4)]
    public int SubscribeReward { get; set; }

    [Sync(5)]
    public string LiveCd { get; set; }

    /// <summary>
    /// Nothing here pairs UnlockRewardID with UnlockRewardNum or checks that both lists have the
    /// same number of entries.
    /// </summary>
    [Sync(6)]
    public string UnlockRewardID { get; set; }

    [Sync(7)]
    public string UnlockRewardNum { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        // Lists all eight properties in Sync order.
        return "Subscription : ID = " + ID + ", AndroidCode = " + AndroidCode + ", Price = " + Price
            + ", SalePrice = " + SalePrice + ", SubscribeReward = " + SubscribeReward
            + ", LiveCd = " + LiveCd + ", UnlockRewardID = " + UnlockRewardID
            + ", UnlockRewardNum = " + UnlockRewardNum;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is Subscription && (InObj as Subscription).ID == ID;
    }
}
