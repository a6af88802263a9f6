/*
 * Holds one streak reward row of thirteen properties under Sync indices 0 to 12. The weight fields
 * are floats; the streak, stage and reward fields are ints. Only ID, whose setter is private,
 * decides equality and the hash, so rows are distinct by ID alone whatever their other values.
 */
using Framework.DataStruct;

/// <summary>
/// A streak reward: its draw weight and how it shrinks, the streak it needs, and what it gives.
/// </summary>
public class StreakBonus : Base
{
    [Sync(0)]
    public int ID { get; private set; }

    [Sync(1)]
    public float Weight { get; set; }

    [Sync(2)]
    public int WeightTrigger { get; set; }

    [Sync(3)]
    public float WeightCorrection { get; set; }

    [Sync(4)]
    public float WeightMin { get; set; }

    [Sync(5)]
    public int Streak { get; set; }

    [Sync(6)]
    public int Correction { get; set; }

    [Sync(7)]
    public int StreakLimited { get; set; }

    [Sync(8)]
    public int StageTrigger { get; set; }

    [Sync(9)]
    public int RewardType { get; set; }

    [Sync(10)]
    public int RewardNum { get; set; }

    [Sync(11)]
    public int RewardCorrection { get; set; }

    [Sync(12)]
    public int RewardMin { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        // Prints every property in Sync order, so a new property shows in logs only if it is added
        // here too.
        return "StreakBonus : ID = " + ID + ", Weight = " + Weight
            + ", WeightTrigger = " + WeightTrigger + ", WeightCorrection = " + WeightCorrection
            + ", WeightMin = " + WeightMin + ", Streak = " + Streak + ", Correction = " + Correction
            + ", StreakLimited = " + StreakLimited + ", StageTrigger = " + StageTrigger
            + ", RewardType = " + RewardType + ", RewardNum = " + RewardNum
            + ", RewardCorrection = " + RewardCorrection + ", RewardMin = " + RewardMin;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        // The is test also accepts subclasses, so a derived row with the same ID equals this one.
        return InObj is StreakBonus && (InObj as StreakBonus).ID == ID;
    }
}
