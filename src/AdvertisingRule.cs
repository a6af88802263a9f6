/*
 * Holds one row of interstitial-ad rule data, each property tied to a data column by its Sync
 * index, and identifies the row by ID alone.
 */
using Framework.DataStruct;

/// <summary>
/// When interstitials play: from level StageAdsID, ContinuousAdsTime games in a row, then
/// SpacingTime games without.
/// </summary>
public class AdvertisingRule : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public int PlayAds { get; set; }

    [Sync(2)]
    public int StageAdsID { get; set; }

    [Sync(3)]
    public int ContinuousAdsTime { get; set; }

    [Sync(4)]
    public int SpacingTime { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "AdvertisingRule : ID = " + ID + ", PlayAds = " + PlayAds
            + ", StageAdsID = " + StageAdsID + ", ContinuousAdsTime = " + ContinuousAdsTime
            + ", SpacingTime = " + SpacingTime;
    }

    /// <summary>
    /// Equality and the hash both use only ID, so two rules with ID 3 but different SpacingTime
    /// count as one key in a HashSet or Dictionary.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is AdvertisingRule && (InObj as AdvertisingRule).ID == ID;
    }
}
