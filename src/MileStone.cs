/*
 * Holds one milestone row, an ID and the integer UnlockLevel. Equality and hashing use ID alone,
 * so the level value never affects lookups.
 */
using Framework.DataStruct;

/// <summary>
/// A milestone on the map, reached at UnlockLevel.
/// </summary>
public class MileStone : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public int UnlockLevel { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "MileStone : ID = " + ID + ", UnlockLevel = " + UnlockLevel;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is MileStone && (InObj as MileStone).ID == ID;
    }
}
