using Framework.DataStruct;

/// <summary>
/// A planet. Its ID is the base of its level ids; resId picks its art, and MapResource is the
/// map colour "r|g|b".
/// </summary>
public class Planet : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public string Name { get; set; }

    [Sync(2)]
    public int resId { get; set; }

    [Sync(3)]
    public string MapResource { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "Planet : ID = " + ID + ", Name = " + Name + ", resId = " + resId
            + ", MapResource = " + MapResource;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is Planet && (InObj as Planet).ID == ID;
    }
}
