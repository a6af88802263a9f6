/*
 * Holds one friend row keyed by ID, with three text fields: fb_id, gs_id and name. ID has a
 * private setter, so only this class's own code can assign it. Equals and GetHashCode both use ID
 * alone, which keeps them consistent, since equal rows always hash alike.
 */
using System;

/// <summary>
/// A Facebook friend. Row 0 is the player's own entry.
/// </summary>
public class FriendData : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public string fb_id { get; set; }

    [Framework.DataStruct.Sync(2)]
    public string gs_id { get; set; }

    [Framework.DataStruct.Sync(3)]
    public string name { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public FriendData() : base()
    {

    }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        // Null text fields print as empty, so a fresh row prints as "FriendData : ID = 0, fb_id =
        // , gs_id = , name = ".
        return "FriendData : ID = " + ID
            + ", fb_id = " + fb_id
            + ", gs_id = " + gs_id
            + ", name = " + name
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
            return (InObj is FriendData) && (((FriendData)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
