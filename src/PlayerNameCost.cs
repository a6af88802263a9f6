/*
 * Holds one rename-price row under Sync indices 0 to 3. Equality and the hash both come from ID
 * alone, so two rows with the same ID but a different Cost compare equal and share a hash bucket.
 */
using Framework.DataStruct;

/// <summary>
/// The rename price: Cost plus Interval per rename, at most LimitThreshold.
/// </summary>
public class PlayerNameCost : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public int Cost { get; set; }

    [Sync(2)]
    public int Interval { get; set; }

    [Sync(3)]
    public int LimitThreshold { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "PlayerNameCost : ID = " + ID + ", Cost = " + Cost + ", Interval = " + Interval
            + ", LimitThreshold = " + LimitThreshold;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        // The is test also matches subclasses, so a derived row with the same ID counts as equal.
        return InObj is PlayerNameCost && (InObj as PlayerNameCost).ID == ID;
    }
}
