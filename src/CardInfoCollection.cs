/*
 * ScriptableObject bundling a level's card layouts, the dealt card numbers and three index or
 * count values. Clone makes an in-memory copy whose layouts and deal array can be edited without
 * touching the original asset.
 */
using UnityEngine;

public class CardInfoCollection : ScriptableObject
{
    public CardInfo[] CardInfos;
    public int[] DealCards;
    public int FrontCardCount;
    public int SubHeadIndex;
    public int MainCardInfoIndex;

    public CardInfoCollection Clone()
    {
        CardInfoCollection newCollection = CreateInstance<CardInfoCollection>();
        newCollection.SubHeadIndex = SubHeadIndex;
        newCollection.MainCardInfoIndex = MainCardInfoIndex;
        newCollection.FrontCardCount = FrontCardCount;

        // Both arrays and every CardInfos entry must be non-null, or Clone throws.
        int Count = CardInfos.Length;
        newCollection.CardInfos = new CardInfo[Count];
        for (int i = 0; i < Count; ++i)
        {
            newCollection.CardInfos[i] = CardInfos[i].Clone();
        }

        Count = DealCards.Length;
        newCollection.DealCards = new int[Count];
        System.Array.Copy(DealCards, newCollection.DealCards, Count);
        return newCollection;
    }
}
