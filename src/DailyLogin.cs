/*
 * Holds one daily-login item entry made of ID, ItemID, ItemName and ItemNum, filled from a
 * DailyLoginMap or from explicit values. Equality and hashing depend only on ID, so two entries
 * with the same ID but different items count as equal, for example as dictionary keys or in a
 * HashSet.
 */
using System;
using Assets.Scripts.Bean;

public class DailyLogin : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public int ItemID { get; set; }

    [Framework.DataStruct.Sync(2)]
    public string ItemName { get; set; }

    [Framework.DataStruct.Sync(3)]
    public int ItemNum { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public DailyLogin() : base()
    {

    }

    public DailyLogin(DailyLoginMap map) : base()
    {
        // ID comes from map.id, and the other three fields are copied one to one without any
        // checks.
        ID = map.id;
        ItemID = map.ItemID;
        ItemNum = map.ItemNum;
        ItemName = map.ItemName;
    }

    public DailyLogin(int InID
        , int InItemID
        , string InItemName
        , int InItemNum
    ) : base()
    {
        ID = InID;
        ItemID = InItemID;
        ItemName = InItemName;
        ItemNum = InItemNum;
    }

    /// <summary>
    /// The ID, which alone decides Equals.
    /// </summary>
    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "DailyLogin : ID = " + ID
            + ", ItemID = " + ItemID
            + ", ItemName = " + ItemName
            + ", ItemNum = " + ItemNum
        ;
    }

    public override bool Equals(Object InObj)
    {
        if (null == InObj)
        {
            return false;
        }
        else
        {
            // Any object that is not a DailyLogin returns false, even when it carries a matching
            // ID.
            return (InObj is DailyLogin) && (((DailyLogin)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
