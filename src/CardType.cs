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
    GetCard_06,
    GetCard_15,

    // Other names the card handle uses for the values above.
    Normal_Normal = Normal,
    ElementCard = Normal,
    FrontBack = BackCard,
    AlmightyCard_Skip = BackRewardCard,
}
