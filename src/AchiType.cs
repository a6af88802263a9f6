/*
 * Holds an integer ID and a string Type, tagged with Sync positions 0 and 1; equality and hashing
 * use only ID, so records with equal IDs but different Types compare equal.
 */
using System;
using Framework.DataStruct;


public class AchiType : Base
{
    public AchiType ()
    {
    }

	// 初始化赋值
    public AchiType (int InID, string InType)
	{
        ID = InID;
        Type = InType;
    }

    [Sync (0)]
    public int ID {
        get;
        private set;
    }

    [Sync (1)]
    public string Type {
        get;
        set;
    }

    public override int GetHashCode ()
	{
        // override object.GetHashCode
        return ID;
    }

    public override string ToString ()
	{
        return "AchiType : ID = " + ID + ", Type = " + Type;
    }

    public override bool Equals (object InObj)
	{
        if (InObj == null) {
            return false;
        }

		return InObj is AchiType && (InObj as AchiType).ID == ID;
    }
}
