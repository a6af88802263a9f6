/*
 * Holds one global mail row: a name, a description, reward fields and time bounds, all kept as
 * strings, plus an EmailKey. Equals and GetHashCode use ID alone, so rows are matched by ID and
 * not by their key.
 */
using System;

/// <summary>
/// Mail sent to every player. It counts as claimed once its EmailKey is in Player.EmailKey.
/// SendTime and EndTime are epoch seconds, and an empty EndTime means the mail never expires.
/// </summary>
public class GlobalEmail : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public string Name { get; set; }

    [Framework.DataStruct.Sync(2)]
    public string Description { get; set; }

    /// <summary>
    /// ItemID and ItemNum are strings, so any number in them must be parsed before it can be used
    /// in arithmetic.
    /// </summary>
    [Framework.DataStruct.Sync(3)]
    public string ItemID { get; set; }

    [Framework.DataStruct.Sync(4)]
    public string ItemNum { get; set; }

    /// <summary>
    /// SendTime and EndTime are text as well, and comparing them as strings does not order numbers
    /// of different lengths: "900" sorts after "1000". Parse them before comparing.
    /// </summary>
    [Framework.DataStruct.Sync(5)]
    public string SendTime { get; set; }

    [Framework.DataStruct.Sync(6)]
    public string EndTime { get; set; }

    [Framework.DataStruct.Sync(7)]
    public string EmailKey { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public GlobalEmail() : base()
    {

    }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "GlobalEmail : ID = " + ID
            + ", Name = " + Name
            + ", Description = " + Description
            + ", ItemID = " + ItemID
            + ", ItemNum = " + ItemNum
            + ", SendTime = " + SendTime
            + ", EndTime = " + EndTime
            + ", EmailKey = " + EmailKey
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
            return (InObj is GlobalEmail) && (((GlobalEmail)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
