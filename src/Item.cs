using Framework.DataStruct;

/// <summary>
/// An item. Icon names its sprite, and UnlockInfo and ItemBuyInfo are the ids of its
/// ItemUnlockInfo and ItemBuyInfo rows.
/// </summary>
public class Item : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public string Name { get; set; }

    [Sync(2)]
    public string Des { get; set; }

    [Sync(3)]
    public string Icon { get; set; }

    [Sync(4)]
    public int UnlockInfo { get; set; }

    [Sync(5)]
    public int ItemBuyInfo { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "Item : ID = " + ID + ", Name = " + Name + ", Des = " + Des + ", Icon = " + Icon
            + ", UnlockInfo = " + UnlockInfo + ", ItemBuyInfo = " + ItemBuyInfo;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is Item && (InObj as Item).ID == ID;
    }
}
