using System;

/// <summary>
/// A booster's choice for the next level: State 1 is selected, 0 is not.
/// </summary>
public class PropInfo : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    private readonly int hashCode;

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public int State { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public PropInfo() : base()
    {

    }

    public PropInfo(int InID
        , int InState
    ) : base()
    {
        hashCode = InID;
        ID = InID;
        State = InState;
    }

    /// <summary>
    /// Fixed at construction: the ID given to the field-by-field constructor, otherwise zero.
    /// </summary>
    public override int GetHashCode()
    {
        return hashCode;
    }

    public override string ToString()
    {
        return "PropInfo : ID = " + ID
            + ", State = " + State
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
            return (InObj is PropInfo) && (((PropInfo)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
