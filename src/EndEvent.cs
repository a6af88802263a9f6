/// <summary>
/// Count of the running level that switches the dynamic deal off again.
/// </summary>
public enum EndEvent
{
    ContinueTime,
    UpperCardCount,
    SubCardCount,
}
