/*
 * Holds a leaderboard row that carries only its ID, so ToString prints just that ID, and two rows
 * are equal exactly when their IDs match.
 */
using System;

/// <summary>
/// A leaderboard entry. The rows are only listed and cleared.
/// </summary>
public class LeaderBoard : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    #endregion
    /****************************************************************/
    #region Method

    public LeaderBoard() : base()
    {

    }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "LeaderBoard : ID = " + ID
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
            // Because ID is the only field, two rows that are equal by ID cannot be told apart as
            // data.
            return (InObj is LeaderBoard) && (((LeaderBoard)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
