namespace Framework.SQLite3
{
    /// <summary>
    /// The Player properties that can be watched through Player.Register, one per settable
    /// property, named after it.
    /// </summary>
    public enum PlayerEnum
    {
        Name,
        IconId,
        CardFront,
        CardBack,
        Level,
        Life,
        MaxLifeTime,
        InfiniteTme,
        Gold,
        EmailKey,
        DailyTime,
        DailyId,
        SubscribeTime,
        BorderId,
        GiftDays,
        EverBindFB,
        SaleActiveTime,
        SubscribeCounts,
        SubCltNums,
        SaleTime,
        ShopSaleTime,
        FestivalTime,
        FestivalResetTime,
        AchiList
    }
}
