/*
 * Holds one tip row, an ID with its Content text. Equality and hashing use ID alone, so rows with
 * equal IDs but different text compare equal.
 */
using Framework.DataStruct;

/// <summary>
/// A tip of the day.
/// </summary>
public class GameStrings : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public string Content { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "GameStrings : ID = " + ID + ", Content = " + Content;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is GameStrings && (InObj as GameStrings).ID == ID;
    }
}
