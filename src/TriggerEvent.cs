/// <summary>
/// Count of the running level that switches the dynamic deal on.
/// </summary>
public enum TriggerEvent
{
    None,
    Fail,
    UpperCardCount,
    SubCardCount,
    ContinueFlopTime,
    LeftTime,
    GoldCoastCount,
}
