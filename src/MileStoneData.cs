/*
 * Holds one milestone's wheel state: the ID, its UnlockLevel and a LotteryTime counter. ID's
 * setter is private, so the three-argument constructor is the way to set ID from outside. Equals
 * and GetHashCode use ID alone.
 */
using System;

/// <summary>
/// The lucky wheel of a milestone. LotteryTime counts the spins taken at UnlockLevel.
/// </summary>
public class MileStoneData : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public int UnlockLevel { get; set; }

    [Framework.DataStruct.Sync(2)]
    public int LotteryTime { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public MileStoneData() : base()
    {

    }

    /// <summary>
    /// For example, new MileStoneData(2, 10, 0) makes row 2 with UnlockLevel 10 and a LotteryTime
    /// of 0.
    /// </summary>
    public MileStoneData(int InID
        , int InUnlockLevel
        , int InLotteryTime
    ) : base()
    {
        ID = InID;
        UnlockLevel = InUnlockLevel;
        LotteryTime = InLotteryTime;
    }

    /// <summary>
    /// The ID, which alone decides Equals.
    /// </summary>
    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "MileStoneData : ID = " + ID
            + ", UnlockLevel = " + UnlockLevel
            + ", LotteryTime = " + LotteryTime
        ;
    }

    public override bool Equals(Object InObj)
    {
        if (null == InObj)
        {
            return false;
        }
        else
        {
            // A row whose LotteryTime has changed still equals its earlier copy, because only ID
            // is compared.
            return (InObj is MileStoneData) && (((MileStoneData)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
