/*
 * A single-key row: Base reads its three Sync properties as columns 0 to 2, and ID alone decides
 * its hash and equality.
 */
using Framework.DataStruct;

/// <summary>
/// The reward for connecting Facebook, as '|' lists.
/// </summary>
public class FBCnctRwd : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    /// <summary>
    /// A null stored value comes back as null here, since string is a reference type.
    /// </summary>
    [Sync(1)]
    public string RewardID { get; set; }

    [Sync(2)]
    public string RewardNum { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "FBCnctRwd : ID = " + ID + ", RewardID = " + RewardID + ", RewardNum = " + RewardNum;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is FBCnctRwd && (InObj as FBCnctRwd).ID == ID;
    }
}
