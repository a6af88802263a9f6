using System;

/// <summary>
/// A running gold total (Count), one row per kind of gain or spending.
/// </summary>
public class FinanceData : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public int Count { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public FinanceData() : base()
    {

    }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "FinanceData : ID = " + ID
            + ", Count = " + Count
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
            return (InObj is FinanceData) && (((FinanceData)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
