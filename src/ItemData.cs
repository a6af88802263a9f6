using System;

/// <summary>
/// Owned count of one item. ID and itemID are both the item id, and isTemp above zero marks
/// an item lent by the subscription.
/// </summary>
public class ItemData : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public int itemID { get; set; }

    [Framework.DataStruct.Sync(2)]
    public int Count { get; set; }

    [Framework.DataStruct.Sync(3)]
    public int isTemp { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public ItemData() : base()
    {

    }

    public ItemData(int InID
        , int InitemID
        , int InCount
        , int InisTemp
    ) : base()
    {
        ID = InID;
        itemID = InitemID;
        Count = InCount;
        isTemp = InisTemp;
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
        return "ItemData : ID = " + ID
            + ", itemID = " + itemID
            + ", Count = " + Count
            + ", isTemp = " + isTemp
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
            return (InObj is ItemData) && (((ItemData)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
