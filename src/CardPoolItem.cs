/*
 * Wraps one pooled card object: Awake caches its transforms and image, ChangeBackground swaps the
 * sprite, and ChangeFrontground keeps a single front child borrowed from GameObjectPools,
 * replacing it only when the requested ObjectType differs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CardPoolItem : MonoBehaviour {
    public Transform Trans {
        get; private set;
    }

    public RectTransform RectTrans {
        get; private set;
    }

    public GameObject GameObj {
        get; private set;
    }

    public GameObject ChildGameObj {
        get; private set;
    }

    public CardNode Node;
    public CardNodeTutorial TutorialNode;
    public CardType Type;
    private Image img;

    void Awake() {
        Trans = transform;
        GameObj = gameObject;
        RectTrans = GameObj.GetComponent<RectTransform>();
        img = GetComponent<Image>();
    }

    public void ChangeBackground(Sprite InSprite) {
        // Skips the assignment when the sprite is already the one shown.
        if (InSprite != img.sprite) {
            img.sprite = InSprite;
        }
    }

    public void ChangeFrontground(ObjectType InType) {
        string str = InType.ToString();
        if (null != ChildGameObj) {
            // The child is renamed to the type's string below, so a repeat call with the same type
            // returns here without touching the pool.
            if (ChildGameObj.name == str)
                return;

            // The old front goes back to the shared pool before a new one is fetched, so a card
            // never holds two fronts.
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(ChildGameObj);
        }

        ChildGameObj = MonoSingleton<GameObjectPools>.Instance.GetGameObject(InType, "Prefab/Card/" + str).AddChild(Trans);
        ChildGameObj.name = str;
    }

    public void ChangeType(CardType InType = CardType.Normal) {
        Type = InType;
    }
}
