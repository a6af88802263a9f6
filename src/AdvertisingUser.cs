/*
 * Holds one row of player-segment ad data, each property tied to a data column by its Sync index,
 * and identifies the row by ID alone.
 */
using Framework.DataStruct;

/// <summary>
/// A player segment and its AdvertisingRule. The conditions are "rule|value" texts.
/// </summary>
public class AdvertisingUser : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public int Pay { get; set; }

    [Sync(2)]
    public string LoginDays { get; set; }

    [Sync(3)]
    public string LoginProportion { get; set; }

    [Sync(4)]
    public string StageCostGold { get; set; }

    [Sync(5)]
    public int RuleID { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "AdvertisingUser : ID = " + ID + ", Pay = " + Pay + ", LoginDays = " + LoginDays
            + ", LoginProportion = " + LoginProportion + ", StageCostGold = " + StageCostGold
            + ", RuleID = " + RuleID;
    }

    /// <summary>
    /// Only ID decides equality and the hash, so rows with an equal ID but different conditions or
    /// RuleID collapse to one key in a set or dictionary.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is AdvertisingUser && (InObj as AdvertisingUser).ID == ID;
    }
}
