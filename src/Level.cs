/*
 * Holds one level's tuning row: a name, two '|'-separated text lists, an int array of reward ids
 * and thirty numeric settings for cards, costs, bombs, timing, points and gold. ToString flattens
 * every field into one line for logging. Equals and GetHashCode key the row on ID alone.
 */
using Framework.DataStruct;

/// <summary>
/// One level. Its ID is the planet's ID plus its number; StarScore and SelectableTool are
/// '|' lists, and StreakBonus lists the ids of its streak rewards.
/// </summary>
public class Level : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public string Name { get; set; }

    /// <summary>
    /// StarScore and SelectableTool stay raw text here, so splitting on '|' and parsing falls to
    /// whoever reads the row; for example, "100|200|300" gives three parts.
    /// </summary>
    [Sync(2)]
    public string StarScore { get; set; }

    [Sync(3)]
    public string SelectableTool { get; set; }

    /// <summary>
    /// StreakBonus is an array reference and may be null. ToString handles that case, and other
    /// readers should check for it too.
    /// </summary>
    [Sync(4)]
    public int[] StreakBonus { get; set; }

    [Sync(5)]
    public int ToolsForEventWeight { get; set; }

    [Sync(6)]
    public int StageCostGold { get; set; }

    [Sync(7)]
    public int GoldReward { get; set; }

    [Sync(8)]
    public int UsableCardNum { get; set; }

    [Sync(9)]
    public int JokerCardNum { get; set; }

    [Sync(10)]
    public int ExtraGetCardNum { get; set; }

    [Sync(11)]
    public int ExtraCardNum { get; set; }

    [Sync(12)]
    public int ExtraCardCost { get; set; }

    [Sync(13)]
    public int CostInterval { get; set; }

    [Sync(14)]
    public int CostThreshold { get; set; }

    [Sync(15)]
    public int BackoutCost { get; set; }

    [Sync(16)]
    public int BackoutCostInterval { get; set; }

    [Sync(17)]
    public int BackoutCostThreshold { get; set; }

    [Sync(18)]
    public int HandCardBombNum { get; set; }

    [Sync(19)]
    public int HandCardBombTime { get; set; }

    [Sync(20)]
    public int BombRemoveCardNum { get; set; }

    [Sync(21)]
    public int CountdownTime { get; set; }

    /// <summary>
    /// CardRemoveInitial and CardRemovePara are the only float fields; every other setting is an
    /// int.
    /// </summary>
    [Sync(22)]
    public float CardRemoveInitial { get; set; }

    [Sync(23)]
    public float CardRemovePara { get; set; }

    [Sync(24)]
    public int CardRemoveBasePoint { get; set; }

    [Sync(25)]
    public int StreakPointInterval { get; set; }

    /// <summary>
    /// The coin range is stored as given, with no check that CoinNumIntervalMin is at most
    /// CoinNumIntervalMax.
    /// </summary>
    [Sync(26)]
    public int CoinNumIntervalMin { get; set; }

    [Sync(27)]
    public int CoinNumIntervalMax { get; set; }

    [Sync(28)]
    public int HandCardPoint { get; set; }

    [Sync(29)]
    public int HandCardGold { get; set; }

    [Sync(30)]
    public int HandCardInterval { get; set; }

    [Sync(31)]
    public int AddGoldInterval { get; set; }

    [Sync(32)]
    public int AddGoldLimit { get; set; }

    [Sync(33)]
    public int PointPerSecond { get; set; }

    [Sync(34)]
    public int NewCardSpace { get; set; }

    /// <summary>
    /// Returning ID as the hash means that distinct IDs never collide.
    /// </summary>
    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        // A null StreakBonus prints as empty, because concatenating null adds nothing, while {3,
        // 5} prints as "3|5". The two float fields print in the current culture's format, so 1.5
        // may appear as "1,5".
        return "Level : ID = " + ID + ", Name = " + Name + ", StarScore = " + StarScore
            + ", SelectableTool = " + SelectableTool
            + ", StreakBonus = " + (StreakBonus == null ? null : string.Join("|", StreakBonus))
            + ", ToolsForEventWeight = " + ToolsForEventWeight
            + ", StageCostGold = " + StageCostGold + ", GoldReward = " + GoldReward
            + ", UsableCardNum = " + UsableCardNum + ", JokerCardNum = " + JokerCardNum
            + ", ExtraGetCardNum = " + ExtraGetCardNum + ", ExtraCardNum = " + ExtraCardNum
            + ", ExtraCardCost = " + ExtraCardCost + ", CostInterval = " + CostInterval
            + ", CostThreshold = " + CostThreshold + ", BackoutCost = " + BackoutCost
            + ", BackoutCostInterval = " + BackoutCostInterval
            + ", BackoutCostThreshold = " + BackoutCostThreshold
            + ", HandCardBombNum = " + HandCardBombNum + ", HandCardBombTime = " + HandCardBombTime
            + ", BombRemoveCardNum = " + BombRemoveCardNum + ", CountdownTime = " + CountdownTime
            + ", CardRemoveInitial = " + CardRemoveInitial + ", CardRemovePara = " + CardRemovePara
            + ", CardRemoveBasePoint = " + CardRemoveBasePoint
            + ", StreakPointInterval = " + StreakPointInterval
            + ", CoinNumIntervalMin = " + CoinNumIntervalMin
            + ", CoinNumIntervalMax = " + CoinNumIntervalMax + ", HandCardPoint = " + HandCardPoint
            + ", HandCardGold = " + HandCardGold + ", HandCardInterval = " + HandCardInterval
            + ", AddGoldInterval = " + AddGoldInterval + ", AddGoldLimit = " + AddGoldLimit
            + ", PointPerSecond = " + PointPerSecond + ", NewCardSpace = " + NewCardSpace;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        // Two levels with the same ID are equal even if every tuning value differs, which matches
        // GetHashCode.
        return InObj is Level && (InObj as Level).ID == ID;
    }
}
