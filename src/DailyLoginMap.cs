/*
 * Serializable daily login reward entry: an id, plus the item's ID, count and name.
 */
using System;

[Serializable]
public class DailyLoginMap
{
    public int id;
    public int ItemID;
    public int ItemNum;
    public string ItemName;

}
