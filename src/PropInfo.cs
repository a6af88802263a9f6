/*
 * Holds a booster's selection state under Sync indices 0 and 1. Within this class only the
 * two-argument constructor assigns ID, because its setter is private. Equality, like the hash,
 * looks at ID only, so changing State never affects a lookup.
 */
using System;

/// <summary>
/// A booster's choice for the next level: State 1 is selected, 0 is not.
/// </summary>
public class PropInfo : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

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

    /// <summary>
    /// The only constructor here that sets ID; the parameterless one leaves ID at its default of 0.
    /// </summary>
    public PropInfo(int InID
        , int InState
    ) : base()
    {
        ID = InID;
        State = InState;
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
            // The is test runs first and short-circuits, so an object of another type gives false
            // instead of throwing on the cast.
            return (InObj is PropInfo) && (((PropInfo)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
