/// <summary>
/// Board area a card belongs to: the layout above, the stock (Sub) or the main pile.
/// </summary>
public enum CardPlace
{
    Upper,
    Sub,
    Main,
    Return,
}
