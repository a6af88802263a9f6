using System;
using Framework.DataStruct;

/// <summary>
/// The shop sale kept in PlayerPrefs: its window in Unix seconds and the minutes a player has once
/// it opened for him.
/// </summary>
[Serializable]
public class ShopSale : Base
{
    public ShopSale(string startTime, string endTime, int timeLimit)
    {
        this.StartTime = startTime;
        this.EndTime = endTime;
        this.TimeLimit = timeLimit;
    }

    [Sync(0)]
    public string StartTime { get; private set; }

    [Sync(1)]
    public string EndTime { get; private set; }

    [Sync(2)]
    public int TimeLimit { get; private set; }
}
