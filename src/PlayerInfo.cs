/*
 * Holds the player's profile row: name, icon and card choices, level, lives and their time fields,
 * gold, the EmailKey text, daily state and subscription time. Counts such as Gold and Life are
 * ints, while times and EmailKey are strings. The sixteen-argument constructor fills every
 * property in Sync order, and equality and hashing use ID alone.
 */
using System;

/// <summary>
/// The player's profile, row 0 of the save database, kept by Framework.SQLite3.Player. Times
/// are epoch seconds as text, "0" for none. player_update is stamped on every save.
/// </summary>
public class PlayerInfo : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public string Name { get; set; }

    [Framework.DataStruct.Sync(2)]
    public int IconId { get; set; }

    [Framework.DataStruct.Sync(3)]
    public int CardFront { get; set; }

    [Framework.DataStruct.Sync(4)]
    public int CardBack { get; set; }

    [Framework.DataStruct.Sync(5)]
    public int Level { get; set; }

    [Framework.DataStruct.Sync(6)]
    public int Life { get; set; }

    /// <summary>
    /// Parse these time strings before comparing them, because as text "99" sorts after "100".
    /// </summary>
    [Framework.DataStruct.Sync(7)]
    public string MaxLifeTime { get; set; }

    /// <summary>
    /// Life and MaxLife are separate ints, with no check here that Life stays within MaxLife.
    /// </summary>
    [Framework.DataStruct.Sync(8)]
    public int MaxLife { get; set; }

    [Framework.DataStruct.Sync(9)]
    public string InfiniteTme { get; set; }

    /// <summary>
    /// Gold is an int, so a total above int.MaxValue (2147483647) overflows if it is added
    /// unchecked.
    /// </summary>
    [Framework.DataStruct.Sync(10)]
    public int Gold { get; set; }

    [Framework.DataStruct.Sync(11)]
    public string EmailKey { get; set; }

    [Framework.DataStruct.Sync(12)]
    public string DailyTime { get; set; }

    /// <summary>
    /// DailyId is an int paired with the DailyTime string, and nothing here keeps the two in step.
    /// </summary>
    [Framework.DataStruct.Sync(13)]
    public int DailyId { get; set; }

    [Framework.DataStruct.Sync(14)]
    public string SubscribeTime { get; set; }

    [Framework.DataStruct.Sync(15)]
    public string player_update { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public PlayerInfo() : base()
    {

    }

    /// <summary>
    /// The parameters map one for one to Sync indices 0 to 15, so argument order must match
    /// property order. Swapping two adjacent string or int arguments would still compile and would
    /// store the wrong values.
    /// </summary>
    public PlayerInfo(int InID
        , string InName
        , int InIconId
        , int InCardFront
        , int InCardBack
        , int InLevel
        , int InLife
        , string InMaxLifeTime
        , int InMaxLife
        , string InInfiniteTme
        , int InGold
        , string InEmailKey
        , string InDailyTime
        , int InDailyId
        , string InSubscribeTime
        , string Inplayer_update
    ) : base()
    {
        ID = InID;
        Name = InName;
        IconId = InIconId;
        CardFront = InCardFront;
        CardBack = InCardBack;
        Level = InLevel;
        Life = InLife;
        MaxLifeTime = InMaxLifeTime;
        MaxLife = InMaxLife;
        InfiniteTme = InInfiniteTme;
        Gold = InGold;
        EmailKey = InEmailKey;
        DailyTime = InDailyTime;
        DailyId = InDailyId;
        SubscribeTime = InSubscribeTime;
        player_update = Inplayer_update;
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
        // Each property prints in Sync order, and null strings show as empty.
        return "PlayerInfo : ID = " + ID
            + ", Name = " + Name
            + ", IconId = " + IconId
            + ", CardFront = " + CardFront
            + ", CardBack = " + CardBack
            + ", Level = " + Level
            + ", Life = " + Life
            + ", MaxLifeTime = " + MaxLifeTime
            + ", MaxLife = " + MaxLife
            + ", InfiniteTme = " + InfiniteTme
            + ", Gold = " + Gold
            + ", EmailKey = " + EmailKey
            + ", DailyTime = " + DailyTime
            + ", DailyId = " + DailyId
            + ", SubscribeTime = " + SubscribeTime
            + ", player_update = " + player_update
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
            // Two PlayerInfo objects with the same ID are equal even if their gold, lives or times
            // differ.
            return (InObj is PlayerInfo) && (((PlayerInfo)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
