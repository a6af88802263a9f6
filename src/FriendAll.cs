/*
 * Holds one friend row keyed by ID, with an fb_id string and an isSend flag. Equality and hashing
 * look only at ID, so two rows with the same ID but different fields count as the same entry in
 * sets and dictionaries.
 */
using System;

/// <summary>
/// A friend who can be asked for a heart. isSend is 1 once asked today.
/// </summary>
public class FriendAll : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public string fb_id { get; set; }

    [Framework.DataStruct.Sync(2)]
    public int isSend { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public FriendAll() : base()
    {

    }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "FriendAll : ID = " + ID
            + ", fb_id = " + fb_id
            + ", isSend = " + isSend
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
            // The is test also rejects other row types that share the ID, so a FriendData with ID
            // 5 never equals a FriendAll with ID 5.
            return (InObj is FriendAll) && (((FriendAll)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
