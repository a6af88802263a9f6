/// <summary>
/// Playing card ranks, 1 to 13.
/// </summary>
public static class Poker
{
    public enum Num
    {
        A = 1,
        J = 11,
        Q = 12,
        K = 13,
    }
}
