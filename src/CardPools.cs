/*
 * Keeps one queue of reusable cards per CardType under a single pool root, and creates new
 * instances from a prefab table indexed by the CardType value when a queue is empty. Awake builds
 * that table, reads the player's current card front and back, and then registers for changes, so
 * Type and the back sprite follow later settings. GetPoolItem and BackGameObject form the
 * borrow-return cycle, and DressUp reapplies the back sprite on each borrow.
 */
using Framework.SQLite3;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardPools : MonoSingleton<CardPools> {
    public ObjectType Type {
        get; private set;
    }

    private Transform trans;
    private Dictionary<CardType, Queue<CardPoolItem>> pools;
    private UnityEngine.Object[] cardObjects;
    private Sprite backSprite;

    protected override void Awake() {
        base.Awake();
        trans = transform;
        trans.localPosition = Vector3.one * 500;
        pools = new Dictionary<CardType, Queue<CardPoolItem>>(100);

        UnityEngine.Object cardFrontObj = Resources.Load("Prefab/Card/CardFront");
        // The index into this array is the CardType value cast to int, as NewGameObject uses it;
        // the first twelve entries share the CardFront prefab, and a CardType whose int value is
        // 20 or more falls outside the array.
        cardObjects = new UnityEngine.Object[] {
            cardFrontObj,
            cardFrontObj,
            cardFrontObj,
            cardFrontObj,
            cardFrontObj,
            cardFrontObj,
            cardFrontObj,
            cardFrontObj,
            cardFrontObj,
            cardFrontObj,
            cardFrontObj,
            cardFrontObj,
            Resources.Load("Prefab/Card/CardBack"),
            Resources.Load("Prefab/Card/TooltipHighLight"),
            Resources.Load("FX/Streak"),
            Resources.Load("FX/CardScore"),
            Resources.Load("Fx/Coin"),
            Resources.Load("Fx/Coin_get"),
            Resources.Load("Prefab/Card/AlmightyRewardCard"),
            Resources.Load("Prefab/Card/BackRewardCard"),
        };

        // The handlers run once with the current values before registering, so Type and backSprite
        // are set even if no change event ever arrives.
        OnCardFrontChanged(null, Player.Instance.CardFront);
        OnCardBackChanged(null, Player.Instance.CardBack);

        Player.Instance.Register(PlayerEnum.CardFront, OnCardFrontChanged);
        Player.Instance.Register(PlayerEnum.CardBack, OnCardBackChanged);
    }

    void OnCardFrontChanged(object InOld, object InNew) {
        Type = CardUtility.ConvertIdToObjectType(InNew.ToString());
    }

    void OnCardBackChanged(object InOld, object InNew) {
        // Looks up the item row by the new back id and loads its icon from Texture/Card; cards
        // already borrowed keep their old sprite until DressUp runs on their next borrow.
        backSprite = Resources.Load<Sprite>("Texture/Card/" + StaticData.GetInstance().GetItemById(Convert.ToInt32(InNew)).Icon);        
    }

    public CardPoolItem GetPoolItem(CardType InType) {
        CardPoolItem item = null;

        // A missing queue and an empty queue both leave item null, which falls through to creating
        // a new instance.
        if (pools.TryGetValue(InType, out Queue<CardPoolItem> queue)) {
            item = queue.Count > 0 ? queue.Dequeue() : null;
        }

        // The gameObject check catches queued items whose object was destroyed while pooled.
        if (null == item || null == item.gameObject) {
            item = NewGameObject(InType);
        } else {
            // A reused card may still carry a child named ToolTip; it is returned to the pool
            // before the card is handed out.
            Transform tooltip = item.Trans.Find("ToolTip");
            if (null != tooltip)
                BackGameObject(tooltip.GetComponent<CardPoolItem>(), null);
        }

        DressUp(item);

        if (!item.GameObj.activeSelf) {
            item.GameObj.SetActive(true);
        }

        return item;
    }

    /// <summary>
    /// InReleaseAction runs before queuing. The item is filed under its current Type, so a
    /// ChangeType call before the return moves it to another queue. Pivot, position, scale and
    /// rotation are reset so the next borrower starts from a known layout.
    /// </summary>
    public void BackGameObject(CardPoolItem InItem, Action<CardPoolItem> InReleaseAction = null) {
        if (null != InItem) {
            InReleaseAction?.Invoke(InItem);

            if (!pools.ContainsKey(InItem.Type)) {
                pools.Add(InItem.Type, new Queue<CardPoolItem>());
            }

            pools[InItem.Type].Enqueue(InItem);

            InItem.Trans.SetParent(trans);
            InItem.RectTrans.pivot = Vector2.one * 0.5f;
            InItem.Trans.localPosition = Vector3.zero;
            InItem.Trans.localScale = Vector3.one;
            InItem.Trans.localRotation = Quaternion.identity;
        }
    }

    public CardPoolItem NewGameObject(CardType InType) {
        // The new item is not queued here; it enters a queue only when returned through
        // BackGameObject.
        CardPoolItem result = cardObjects[(int)InType].AddChild(trans).AddComponent<CardPoolItem>();
        result.Type = InType;
        return result;
    }

    public void DressUp(CardPoolItem InItem) {
        // Only the two back-facing types take the player's back sprite; other types keep their
        // prefab image.
        if(InItem.Type == CardType.BackCard || InItem.Type == CardType.BackRewardCard) {
            InItem.ChangeBackground(backSprite);
        }
    }
}
