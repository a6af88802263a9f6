/*
 * Holds one booster row, an ID and an integer Num. Equals and GetHashCode compare ID only, so a
 * row's Num never affects lookups.
 */
using Framework.DataStruct;

/// <summary>
/// The power (Num) of a booster.
/// </summary>
public class ItemSkill : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public int Num { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "ItemSkill : ID = " + ID + ", Num = " + Num;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is ItemSkill && (InObj as ItemSkill).ID == ID;
    }
}
