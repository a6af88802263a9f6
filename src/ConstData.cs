/*
 * Shared layout constants: deck size, card pixel size, and the positions of the main card, the sub
 * card and their midpoint.
 */
using UnityEngine;

public class ConstData {
    public const int CardCount = 52;
    public const int CardWidth = 132;
    public const int CardHeight = 200;
    public static readonly Vector3 MainCardPos = new Vector3(90, -410, 0);
    public static readonly Vector3 SubCardPos = new Vector3(-90, -410, 0);
    public static readonly Vector3 CenterBewteenMainAndSub = new Vector3(0, -410, 0);
}
