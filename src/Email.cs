/*
 * Holds one mail record: a name, a description, item fields, receive and send times and a key, all
 * kept as strings, plus an integer ID that alone decides Equals and GetHashCode. It is built
 * either from an EmailMap with a separate key string or from explicit values for every field.
 */
using System;
using Assets.Scripts.Bean;

public class Email : Framework.DataStruct.Base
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
    /// Unlike the integer fields in the other record types, ItemID and ItemNum are strings, and
    /// both field-setting constructors pass them through unparsed.
    /// </summary>
    [Framework.DataStruct.Sync(3)]
    public string ItemID { get; set; }

    [Framework.DataStruct.Sync(4)]
    public string ItemNum { get; set; }

    [Framework.DataStruct.Sync(5)]
    public string ReceiveTime { get; set; }

    [Framework.DataStruct.Sync(6)]
    public string SendTime { get; set; }

    [Framework.DataStruct.Sync(7)]
    public string EmailKey { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public Email() : base()
    {

    }

    /// <summary>
    /// EmailKey comes from the globalKey argument rather than from the map, while the other six
    /// text fields are copied unchanged from the map.
    /// </summary>
    public Email(EmailMap map, string globalKey) : base()
    {
        Name = map.Name;
        Description = map.Description;
        ItemID = map.ItemID;
        ItemNum = map.ItemNum;
        SendTime = map.SendTime;
        EmailKey = globalKey;
        ReceiveTime = map.ReceiveTime;
    }

    public Email(int InID
        , string InName
        , string InDescription
        , string InItemID
        , string InItemNum
        , string InReceiveTime
        , string InSendTime
        , string InEmailKey
    ) : base()
    {
        ID = InID;
        Name = InName;
        Description = InDescription;
        ItemID = InItemID;
        ItemNum = InItemNum;
        ReceiveTime = InReceiveTime;
        SendTime = InSendTime;
        EmailKey = InEmailKey;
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
        return "Email : ID = " + ID
            + ", Name = " + Name
            + ", Description = " + Description
            + ", ItemID = " + ItemID
            + ", ItemNum = " + ItemNum
            + ", ReceiveTime = " + ReceiveTime
            + ", SendTime = " + SendTime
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
            // Only IDs are compared, so two mails with different keys or times but the same ID are
            // equal.
            return (InObj is Email) && (((Email)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
