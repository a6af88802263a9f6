/*
 * Holds one shop offer row: an ID, a BuyType, two item counts, a Price string and two code
 * strings. Equality and hashing rest on ID alone.
 */
using Framework.DataStruct;

/// <summary>
/// A shop offer. BuyType 2 is a featured pack; AndroidCode and ProductCode are store ids.
/// </summary>
public class ItemBuyInfo : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public int BuyType { get; set; }

    /// <summary>
    /// ItemNum and ItemActualNum are separate counts, and nothing in this class ties one to the
    /// other.
    /// </summary>
    [Sync(2)]
    public int ItemNum { get; set; }

    [Sync(3)]
    public int ItemActualNum { get; set; }

    /// <summary>
    /// Price is text, not a number, so it is shown as stored, and any math on it needs parsing
    /// first.
    /// </summary>
    [Sync(4)]
    public string Price { get; set; }

    [Sync(5)]
    public string AndroidCode { get; set; }

    [Sync(6)]
    public string ProductCode { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "ItemBuyInfo : ID = " + ID + ", BuyType = " + BuyType + ", ItemNum = " + ItemNum
            + ", ItemActualNum = " + ItemActualNum + ", Price = " + Price
            + ", AndroidCode = " + AndroidCode + ", ProductCode = " + ProductCode;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is ItemBuyInfo && (InObj as ItemBuyInfo).ID == ID;
    }
}
