/*
 * One row of the Highscore table, whose Sync properties become its columns in order: ID, stage_id,
 * highscore, time_cost. Two objects are equal when their IDs match, and the hash is the ID, so
 * instances can key dictionaries and sets.
 */
using System;

/// <summary>
/// Best result of one level: stage_id is the level id, highscore the best score and time_cost
/// the play time in seconds.
/// </summary>
public class Highscore : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    /// <summary>
    /// HighscoreEnum.stage_id has the value 1, matching this Sync index.
    /// </summary>
    [Framework.DataStruct.Sync(1)]
    public int stage_id { get; set; }

    [Framework.DataStruct.Sync(2)]
    public int highscore { get; set; }

    /// <summary>
    /// A float, so CreateTable gives this column the REAL type.
    /// </summary>
    [Framework.DataStruct.Sync(3)]
    public float time_cost { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public Highscore() : base()
    {

    }

    public Highscore(int InID
        , int Instage_id
        , int Inhighscore
        , float Intime_cost
    ) : base()
    {
        // ID's setter is private, so outside the class only this constructor or reflection, as in
        // SQLite3Handle's reads, can set it.
        ID = InID;
        stage_id = Instage_id;
        highscore = Inhighscore;
        time_cost = Intime_cost;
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
        return "Highscore : ID = " + ID
            + ", stage_id = " + stage_id
            + ", highscore = " + highscore
            + ", time_cost = " + time_cost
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
            // The is check also accepts a subclass instance with the same ID as equal.
            return (InObj is Highscore) && (((Highscore)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
