/*
 * Holds one wheel slot, its Weight and the ItemID and ItemNum it gives, under Sync indices 0 to 3.
 * Equality and the hash use ID only.
 */
using Framework.DataStruct;

/// <summary>
/// A lucky wheel slot and its draw weight.
/// </summary>
public class Turntable : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public int Weight { get; set; }

    [Sync(2)]
    public int ItemID { get; set; }

    [Sync(3)]
    public int ItemNum { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        // ItemID and ItemNum are left out, so two slots with different items print alike.
        return "Turntable : ID = " + ID + ", Weight = " + Weight;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is Turntable && (InObj as Turntable).ID == ID;
    }
}
