using System;
using Framework.DataStruct;

/// <summary>
/// The limited-time sale bundle kept in PlayerPrefs: original and sale price, the sale window in
/// Unix seconds, the items as "id|id" with counts "n|n", the minutes a player has once the sale
/// opened for him, the store product ids, and the levels that bring the Facebook reward and the
/// rate prompt.
/// </summary>
[Serializable]
public class SaleBundle : Base
{
    public SaleBundle(float costPrice, float currentPrice, string startTime, string endTime, string itemIds, string itemNums, int timeLimit, string bundleId, string bundleId2, int fbLevel, int rateLevel)
    {
        this.CostPrice = costPrice;
        this.CurrentPrice = currentPrice;
        this.StartTime = startTime;
        this.EndTime = endTime;
        this.ItemIds = itemIds;
        this.ItemNums = itemNums;
        this.TimeLimit = timeLimit;
        this.BundleId = bundleId;
        this.BundleId2 = bundleId2;
        this.FBLevel = fbLevel;
        this.RateLevel = rateLevel;
    }

    [Sync(0)]
    public float CostPrice { get; private set; }

    [Sync(1)]
    public float CurrentPrice { get; private set; }

    [Sync(2)]
    public string StartTime { get; private set; }

    [Sync(3)]
    public string EndTime { get; private set; }

    [Sync(4)]
    public string ItemIds { get; private set; }

    [Sync(5)]
    public string ItemNums { get; private set; }

    [Sync(6)]
    public int TimeLimit { get; set; }

    [Sync(7)]
    public string BundleId { get; private set; }

    [Sync(8)]
    public string BundleId2 { get; private set; }

    [Sync(9)]
    public int FBLevel { get; private set; }

    [Sync(10)]
    public int RateLevel { get; private set; }
}
