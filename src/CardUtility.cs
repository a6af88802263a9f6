/*
 * Static helpers for a card game: they turn card values and config ids into text, object types and
 * prefab paths, test whether two cards or two card types pair up, and build cubic Bézier point
 * lists for moving cards and rewards. Every path builder samples CalculateThirdOrderBezierPoint
 * and then appends the last control point. CalculateThirdOrderBezierPathCardNew gets its control
 * points from CalcutePos; the other path builders take them from the caller. The class holds no
 * state.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public static class CardUtility
{
    public static string ConvertCardNum(int InCard)
    {
        // A, J, Q and K become letters; any other value is printed as its plain decimal number.
        switch (InCard)
        {
            case (int)Poker.Num.A:
                return "A";
            case (int)Poker.Num.J:
                return "J";
            case (int)Poker.Num.Q:
                return "Q";
            case (int)Poker.Num.K:
                return "K";
            default:
                return InCard.ToString();
        }
    }

    public static bool IsMatch(int InCard1, int InCard2)
    {
        int abs = Mathf.Abs(InCard1 - InCard2);
        // Values match when they differ by exactly 1, or by 12 so the two ends of a 13-value run
        // also pair, e.g. 1 and 13.
        if (abs == 1 || abs == 12)
        {
            return true;
        }
        return false;
    }

    public static bool IsMatch(CardType InType1, CardType InType2)
    {
        // Each check accepts its pair in either order, so the result does not depend on argument
        // order.
        if ((InType1 == CardType.AlmightyCard && InType2 == CardType.FrontMatch)
            || (InType1 == CardType.FrontMatch && InType2 == CardType.AlmightyCard))
        {
            //万能牌和前本体匹配
            return true;
        }
        if ((InType1 == CardType.MatchFrontElimination && InType2 == CardType.MatchBackElimination)
            || (InType1 == CardType.MatchBackElimination && InType2 == CardType.MatchFrontElimination))
        {
            //前点后拉类型的牌匹配
            return true;
        }
        if ((InType1 == CardType.SecondMatchFrontElimination && InType2 == CardType.SecondMatchBackElimination)
            || (InType1 == CardType.SecondMatchBackElimination && InType2 == CardType.SecondMatchFrontElimination))
        {
            //二次前点后拉类型的牌匹配
            return true;
        }
        return false;
    }

    public static ObjectType ConvertIdToObjectType(string InId)
    {
        switch (InId)
        {
            //1 点数A
            case "20500001":
                return ObjectType.Card_Front_1;
            //2 点数2
            case "20500002":
                return ObjectType.Card_Front_2;
            //3 点数3
            case "20500003":
                return ObjectType.Card_Front_3;
            //4 点数4
            case "20500004":
                return ObjectType.Card_Front_4;
            //7 点数7
            case "20510005":
                return ObjectType.Card_Front_7;
            //8 点数8
            case "20510006":
                return ObjectType.Card_Front_8;
        }
        // An id not listed above falls back to Card_Front_1 rather than failing.
        return ObjectType.Card_Front_1;
    }

    public static string GetFrontCardPath(ObjectType InType)
    {
        // The enum's name forms the last path segment, e.g. Card_Front_7 gives
        // "Prefab/Card/Card_Front_7".
        return "Prefab/Card/" + InType;
    }

    private static Vector3[] CalcutePos(Vector3 InEndPos)
    {
        var result = new Vector3[4];

        //处理startPos 根据目标Pos算出来
        var startPos = InEndPos;
        //方式2 计算坐标
        startPos.y += (InEndPos.y > 0) ? (2 * (540f - InEndPos.y))
            : (1080f - 2 * InEndPos.y);
        startPos.x = -1100f;

        //处理中间点
        var point0 = new Vector3(-1100f, 540f, 0);

        //中间点1 目标点转为在外面的
        var point1 = InEndPos;
        // The start point and this point share x = -1100 with the fixed point (-1100, 540), so the
        // curve begins at that x.
        point1.x = -1100f;

        result[0] = startPos;
        result[1] = point0;
        result[2] = point1;
        result[3] = InEndPos;
        return result;
    }

    /// <summary>
    /// 计算贝塞尔曲线版本
    /// </summary>
    /// <param name="InPos"></param>
    /// <param name="InPartCount"></param>
    /// <returns></returns>
    public static Vector3[] CalculateThirdOrderBezierPathCardNew(Vector3 InPos, int InPartCount = 20)
    {
        List<Vector3> path = new List<Vector3>(InPartCount);
        Vector3[] target = CalcutePos(InPos);
        // This fixed point is placed ahead of the sampled curve, and only samples right of x =
        // -1100 and below y = 480 are kept after it.
        path.Add(new Vector3(-1200f, 480f, 0));
        for (int i = 0; i < InPartCount; i++)
        {
            // t runs from 0 up to (InPartCount-1)/InPartCount and never reaches 1, which is why
            // the end point is appended after the loop.
            var point = CalculateThirdOrderBezierPoint(i / (InPartCount * 1.0f), target[0], target[1], target[2], target[3]);
            if (point.x > -1100f && point.y < 480f)
            {
                path.Add(point);
            }
        }
        path.Add(target[3]);
        return path.ToArray();
    }

    /// <summary>
    /// 移动牌的时候
    /// </summary>
    /// <param name="InPartCount"></param>
    /// <param name="InPos"></param>
    /// <returns></returns>
    public static Vector3[] CalculateThirdOrderBezierPathCard(int InPartCount = 20, params Vector3[] InPos)
    {
        List<Vector3> path = new List<Vector3>(InPartCount);
        path.Add(new Vector3(-1200f, 480f, 0));
        for (int i = 0; i < InPartCount; i++)
        {

            // InPos must hold at least four points; only the first four are read.
            var point = CalculateThirdOrderBezierPoint(i / (InPartCount * 1.0f), InPos[0], InPos[1], InPos[2], InPos[3]);
            if (point.x > -1100f && point.y < 480f)
            {
                path.Add(point);
            }
        }
        path.Add(InPos[3]);
        return path.ToArray();
    }

    /// <summary>
    /// 计算贝塞尔曲线
    /// </summary>
    /// <param name="InPartCount"></param>
    /// <param name="InPos"></param>
    /// <returns></returns>
    public static Vector3[] CalculateThirdOrderBezierPath(int InPartCount = 20, params Vector3[] InPos)
    {
        List<Vector3> path = new List<Vector3>(InPartCount);
        for (int i = 0; i < InPartCount; i++)
        {
            var point = CalculateThirdOrderBezierPoint(i / (InPartCount * 1.0f), InPos[0], InPos[1], InPos[2], InPos[3]);
            // Only samples above y = 300 are kept, so the returned array may hold just the end
            // point.
            if (point.y > 300)
            {
                path.Add(point);
            }
        }
        path.Add(InPos[3]);
        return path.ToArray();
    }
    /// <summary>
    /// 计算贝塞尔曲线
    /// </summary>
    /// <param name="InPartCount"></param>
    /// <param name="InPos"></param>
    /// <returns></returns>
    public static Vector3[] CalculateThirdOrderBezierRewardPath(int InPartCount = 20, params Vector3[] InPos)
    {
        List<Vector3> path = new List<Vector3>(InPartCount);
        // The start point is added here, and the t = 0 sample gives the same point again.
        path.Add(InPos[0]);
        for (int i = 0; i < InPartCount; i++)
        {
            var point = CalculateThirdOrderBezierPoint(i / (InPartCount * 1.0f), InPos[0], InPos[1], InPos[2], InPos[3]);

            path.Add(point);
        }
        path.Add(InPos[3]);
        return path.ToArray();
    }

    public static Vector3 CalculateThirdOrderBezierPoint(float InT, Vector3 InPos1, Vector3 InPos2, Vector3 InPos3, Vector3 InPos4)
    {
        float t2 = InT * InT;
        float t3 = InT * t2;
        float mt = 1 - InT;
        float mt2 = mt * mt;
        float mt3 = mt * mt2;
        // This is the cubic Bernstein form; at t = 0.5 the weights are 0.125, 0.375, 0.375 and
        // 0.125.
        return InPos1 * mt3 + 3 * InT * mt2 * InPos2 + 3 * t2 * mt * InPos3 + t3 * InPos4;
    }
    #region Tween
    /// <summary>
    /// 旋转
    /// </summary>
    /// <param name="target"></param>
    /// <param name="InEndValue"></param>
    /// <param name="duration"></param>
    /// <returns></returns>
    public static Tweener DORotateY(this Transform target, float InEndValue, float duration)
    {
        // The angles are read once, so x and z stay fixed at their start values for the whole
        // tween. The getter returns this copy, not the live rotation.
        Vector3 tmpAngle = target.localEulerAngles;
        return DOTween.To(() =>
        {
            return tmpAngle.y;
        }, y =>
        {
            tmpAngle.y = y;
            // Each step rebuilds localRotation from all three stored angles and does not add to
            // the current rotation.
            target.localRotation = Quaternion.Euler(tmpAngle);
        }, InEndValue, duration);
    }

    #endregion

    public static string GetCardStr(int InCard)
    {
        StringBuilder str = new StringBuilder();
        str.Append("<");
        str.Append(InCard);
        str.Append("><");
        // The suit comes from InCard / 13 and the rank from InCard % 13 + 1, so 27 gives suit
        // value 2 and rank 2.
        str.Append((CardSuit)(InCard / 13));
        str.Append(", ");
        str.Append((InCard % 13) + 1);
        str.Append(">");
        return str.ToString();
    }
}
