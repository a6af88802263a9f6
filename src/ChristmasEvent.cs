/*
 * One row of the holiday event table: Base maps each [Sync(n)] property to column n, and rows hash
 * and compare by ID alone, so two rows with one ID are equal whatever their other fields hold.
 */
using Framework.DataStruct;

/// <summary>
/// A holiday event. RewardType 1 is a planet's box, opened with NeedToolNum of ToolID; RewardType
/// 2 is the Santa gift. RewardID and RewardNum are '|' lists.
/// </summary>
public class ChristmasEvent : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    /// <summary>
    /// ChristmasEventEnum gives Planet as 1, ToolID as 2 and RewardType as 7, so key selects find
    /// these columns by these Sync numbers; renumbering them breaks those lookups.
    /// </summary>
    [Sync(1)]
    public int Planet { get; set; }

    [Sync(2)]
    public int ToolID { get; set; }

    [Sync(3)]
    public int NeedToolNum { get; set; }

    [Sync(4)]
    public int ResetToolNum { get; set; }

    [Sync(5)]
    public int ResetCost { get; set; }

    [Sync(6)]
    public int ResetCostCur { get; set; }

    [Sync(7)]
    public int RewardType { get; set; }

    [Sync(8)]
    public string RewardID { get; set; }

    [Sync(9)]
    public string RewardNum { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "ChristmasEvent : ID = " + ID + ", Planet = " + Planet + ", ToolID = " + ToolID
            + ", NeedToolNum = " + NeedToolNum + ", ResetToolNum = " + ResetToolNum
            + ", ResetCost = " + ResetCost + ", ResetCostCur = " + ResetCostCur
            + ", RewardType = " + RewardType + ", RewardID = " + RewardID
            + ", RewardNum = " + RewardNum;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        // The is test rejects rows of other types even when their ID matches.
        return InObj is ChristmasEvent && (InObj as ChristmasEvent).ID == ID;
    }
}
