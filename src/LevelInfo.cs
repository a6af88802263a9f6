/*
 * Holds one level's result counters, SuccessTime and FailTime, plus ClickDifficuty, keyed by ID.
 * The three-argument constructor sets ID and the two counters. ClickDifficuty then keeps the int
 * default of 0 until it is assigned.
 */
using System;

/// <summary>
/// Results of one level so far: SuccessTime counts wins, and FailTime counts losses since the
/// last win.
/// </summary>
public class LevelInfo : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public int SuccessTime { get; set; }

    [Framework.DataStruct.Sync(2)]
    public int FailTime { get; set; }

    [Framework.DataStruct.Sync(3)]
    public int ClickDifficuty { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public LevelInfo() : base()
    {

    }

    /// <summary>
    /// ID's setter is private, so use this constructor to create a row with a set ID; for example,
    /// new LevelInfo(101, 0, 0) gives a row with both counters at zero.
    /// </summary>
    public LevelInfo(int InID
        , int InSuccessTime
        , int InFailTime
    ) : base()
    {
        ID = InID;
        SuccessTime = InSuccessTime;
        FailTime = InFailTime;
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
        return "LevelInfo : ID = " + ID
            + ", SuccessTime = " + SuccessTime
            + ", FailTime = " + FailTime
            + ", ClickDifficuty = " + ClickDifficuty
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
            // Equality ignores the counters, so a row updated after a win still equals its earlier
            // copy.
            return (InObj is LevelInfo) && (((LevelInfo)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
