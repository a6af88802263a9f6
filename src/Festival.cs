/*
 * Holds one festival state record made of ID, Levels, State and IsFinish, copied field for field
 * from a UserFestival or set from explicit values. Equals and GetHashCode rely on ID alone.
 */
using System;
using Assets.Scripts.Bean;

public class Festival : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public string Levels { get; set; }

    [Framework.DataStruct.Sync(2)]
    public string State { get; set; }

    /// <summary>
    /// IsFinish is kept as an int rather than a bool, and both constructors copy it through
    /// unchanged, so it holds whatever value the source supplies.
    /// </summary>
    [Framework.DataStruct.Sync(3)]
    public int IsFinish { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public Festival() : base()
    {

    }

    public Festival(UserFestival festival) : base()
    {
        ID = festival.ID;
        Levels = festival.Levels;
        State = festival.State;
        IsFinish = festival.IsFinish;
    }

    public Festival(int InID
        , string InLevels
        , string InState
        , int InIsFinish
    ) : base()
    {
        ID = InID;
        Levels = InLevels;
        State = InState;
        IsFinish = InIsFinish;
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
        return "Festival : ID = " + ID
            + ", Levels = " + Levels
            + ", State = " + State
            + ", IsFinish = " + IsFinish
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
            // Returns false for any object that is not a Festival; otherwise equal IDs alone
            // decide, so records with different Levels or State strings still compare equal.
            return (InObj is Festival) && (((Festival)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
