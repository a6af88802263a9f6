/*
 * Holds one achievement record with ID, achiId, Count and Level, built from a UserAchievement plus
 * a key or from raw values, and compared by ID alone. SetId changes ID and then refreshes achiId
 * from the static achievement table, so callers that change the ID should go through it to keep
 * both values matched.
 */
using System;
using Assets.Scripts.Bean;

public class AchievementData : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    [Framework.DataStruct.Sync(1)]
    public int achiId { get; set; }

    [Framework.DataStruct.Sync(2)]
    public int Count { get; set; }

    [Framework.DataStruct.Sync(3)]
    public int Level { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public AchievementData() : base()
    {

    }

    public AchievementData(UserAchievement userAchievement , string key) : base()
    {
        // Splits the key on underscores and uses the second segment as ID, so "a_7" and "a_7_b"
        // both give 7, while a key with no underscore falls back to userAchievement.id; int.Parse
        // throws on a non-numeric segment.
        string[] keyArray = key.Split(new char[] { '_' });
        if (keyArray.Length > 1)
            ID = int.Parse(keyArray[1]);
        else
            ID = userAchievement.id;

        Level = userAchievement.Level;
        Count = userAchievement.Count;
        achiId = userAchievement.achiId;
    }

    public AchievementData(int InID
        , int InachiId
        , int InCount
        , int InLevel
    ) : base()
    {
        ID = InID;
        achiId = InachiId;
        Count = InCount;
        Level = InLevel;
    }

    public void SetId(int id)
    {
        ID = id;
        // The lookup index is ID minus one, so ID 1 reads index 0; when nothing is found, achiId
        // keeps its old value.
        Achievement achievement = Framework.SQLite3.StaticData.GetInstance().GetAchievementByIndex(ID - 1);
        achiId = achievement != null ? achievement.ID : achiId;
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
        return "AchievementData : ID = " + ID
            + ", achiId = " + achiId
            + ", Count = " + Count
            + ", Level = " + Level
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
            return (InObj is AchievementData) && (((AchievementData)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
