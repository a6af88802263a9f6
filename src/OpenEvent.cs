/// <summary>
/// Condition on a level's win or loss count that lets the dynamic deal run on that level.
/// </summary>
public enum OpenEvent
{
    None,
    Always,
    Success,
    Fail,
}
