/*
 * Serializable layout record for one card: whether its face is shown, its type, level, local
 * transform, sibling order, and index lists linking it to the cards above and below. Every
 * constructor leaves both link lists null, and Clone is the only copy that keeps Level and the
 * links.
 */
using Framework.Tools;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CardInfo
{
    public bool IsShow;
    public CardType Type;
    /// <summary>
    /// No constructor sets Level, so it stays 0 unless it is assigned directly or carried over by
    /// Clone.
    /// </summary>
    public int Level;
    public Vector3 LocalPosition;
    public Quaternion LocalRotation;
    public Vector3 LocalScale;
    public int SiblingIndex;
    /// <summary>
    /// CardNode treats a null UpperNodes the same as an empty one, meaning nothing covers the card,
    /// so it can be clicked and eliminated.
    /// </summary>
    public List<int> UpperNodes;
    public List<int> SubNodes;

    public CardInfo(bool InIsShow, CardType InType, Vector3 InLocalPos, Quaternion InLocalRotation, Vector3 InLocalScale, int InSiblingIndex)
    {
        IsShow = InIsShow;
        Type = InType;
        LocalPosition = InLocalPos;
        LocalRotation = InLocalRotation;
        LocalScale = InLocalScale;
        SiblingIndex = InSiblingIndex;
        UpperNodes = null;
        SubNodes = null;
    }

    /// <summary>
    /// Copies the visibility, type, transform and sibling order only; Level stays 0 and both link
    /// lists are left null.
    /// </summary>
    public CardInfo(CardInfo InInfo)
    {
        IsShow = InInfo.IsShow;
        Type = InInfo.Type;
        LocalPosition = InInfo.LocalPosition;
        LocalRotation = InInfo.LocalRotation;
        LocalScale = InInfo.LocalScale;
        SiblingIndex = InInfo.SiblingIndex;
        UpperNodes = null;
        SubNodes = null;
    }

    /// <summary>
    /// Visibility and type come from the arguments, and only the transform and sibling order are
    /// taken from InInfo.
    /// </summary>
    public CardInfo(bool InIsShow, CardType InType, CardInfo InInfo)
    {
        IsShow = InIsShow;
        Type = InType;
        LocalPosition = InInfo.LocalPosition;
        LocalRotation = InInfo.LocalRotation;
        LocalScale = InInfo.LocalScale;
        SiblingIndex = InInfo.SiblingIndex;
        UpperNodes = null;
        SubNodes = null;
    }

    /// <summary>
    /// Deep-copies both node lists so that editing the clone's links leaves this info's lists
    /// unchanged.
    /// </summary>
    public CardInfo Clone()
    {
        CardInfo newInfo = new CardInfo(IsShow, Type, LocalPosition, LocalRotation, LocalScale, SiblingIndex);
        newInfo.Level = Level;
        newInfo.UpperNodes = Utility.CloneListSerializable(UpperNodes);
        newInfo.SubNodes = Utility.CloneListSerializable(SubNodes);
        return newInfo;
    }

    public override string ToString()
    {
        // A null link list is printed as a count of 0.
        return "Info : " + Type + ", " + LocalPosition + ", " + LocalRotation + ", " + LocalScale 
            + ", " + IsShow + ", " + SiblingIndex + ", " + Level + "->" + (null != UpperNodes ? UpperNodes.Count : 0) + "->" + (null != SubNodes ? SubNodes.Count : 0);
    }
}
