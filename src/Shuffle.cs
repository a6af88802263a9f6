using Framework.Tools;

/// <summary>
/// A shuffled 52-card deck dealt from the top; card values are suit * 13 + rank - 1. An empty deck
/// is shuffled again.
/// </summary>
public class Shuffle
{
    private int[] cards = new int[ConstData.CardCount];
    private int head;

    public Shuffle()
    {
        Reset();
    }

    public void Reset()
    {
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i] = i;
        }
        for (int i = cards.Length - 1; i > 0; i--)
        {
            Utility.SwapNumber(ref cards[i], ref cards[UnityEngine.Random.Range(0, i + 1)]);
        }
        head = 0;
    }

    public int[] GetCards(int InCount)
    {
        int[] result = new int[InCount];
        for (int i = 0; i < InCount; i++)
        {
            if (head == cards.Length)
            {
                Reset();
            }
            result[i] = cards[head++];
        }
        return result;
    }
}
