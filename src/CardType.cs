/// <summary>
/// Kind of a card, and of a pooled card visual. CardPools indexes its prefab table with the first
/// twenty values, so their order is fixed.
/// </summary>
public enum CardType
{
    Normal,
    SecondElimination,
    MatchFrontElimination,
    MatchBackElimination,
    SecondMatchFrontElimination,
    SecondMatchBackElimination,
    GetCard,
    LaserGun,
    AlmightyCard,
    TimeCard,
    AddNumCard,
    SubNumCard,
    BackCard,
    Tooltip,
    ContinueEffect,
    SubCardDisappearAnim,
    // 16 is the "Fx/Coin" prefab, which no code asks for by type.
    CardGetCoin = 17,
    AlmightyCard_Shuffle,
    BackRewardCard,

    FrontMatch,
    OpenBackAlmighty,

    // Other names the card handle uses for the values above (the envelope cards in the stock are
    // get-card cards).
    GetCard_06 = GetCard,
    GetCard_15 = GetCard,
    Normal_Normal = Normal,
    ElementCard = Normal,
    FrontBack = BackCard,
    AlmightyCard_Skip = BackRewardCard,
}
