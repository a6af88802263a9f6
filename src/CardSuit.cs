/// <summary>
/// Suit of a card value v, which is (CardSuit)(v / 13); the first two are red.
/// </summary>
public enum CardSuit
{
    Heart,
    Diamond,
    Spade,
    Club,
    Max,
}
