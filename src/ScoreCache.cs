/*
 * Holds one pending score, a Level and a long Score, under Sync indices 0 to 2. Nothing in this
 * class assigns ID: its setter is private and no constructor takes it. Equals and the hash use ID
 * only.
 */
using System;

/// <summary>
/// A level score waiting for upload.
/// </summary>
public class ScoreCache : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public int Level { get; set; }

    [Framework.DataStruct.Sync(2)]
    public long Score { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public ScoreCache() : base()
    {

    }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        // Prints all three properties, so log lines tell apart scores that share an ID.
        return "ScoreCache : ID = " + ID
            + ", Level = " + Level
            + ", Score = " + Score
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
            // The is check short-circuits before the cast, so a non-ScoreCache object returns
            // false rather than throwing.
            return (InObj is ScoreCache) && (((ScoreCache)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
