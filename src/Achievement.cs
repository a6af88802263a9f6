using Framework.DataStruct;

/// <summary>
/// An achievement. Progress lists the stage targets split by '|'; RewardID and RewardNum list
/// the rewards of each stage split by '&', items within a stage by '|'.
/// </summary>
public class Achievement : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public int Type { get; set; }

    [Sync(2)]
    public string Des { get; set; }

    [Sync(3)]
    public string Progress { get; set; }

    [Sync(4)]
    public string RewardID { get; set; }

    [Sync(5)]
    public string RewardNum { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "Achievement : ID = " + ID + ", Type = " + Type + ", Des = " + Des
            + ", Progress = " + Progress + ", RewardID = " + RewardID + ", RewardNum = " + RewardNum;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is Achievement && (InObj as Achievement).ID == ID;
    }
}
