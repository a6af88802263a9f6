/// <summary>
/// How a count compares with a configured number (less, less or equal, equal, greater, greater or
/// equal). Numbered from 1, as the static data's compare rules are.
/// </summary>
public enum CompareFlag
{
    L = 1,
    LE,
    E,
    G,
    GE,
}
