/*
 * When the parent CanvasScaler uses MatchWidthOrHeight with a match of exactly 0 or 1, Start sets
 * this transform's scale from Utility.GetScreenFitFactor, passing true for 0 and false for 1. Any
 * other match value or mode leaves the scale unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.Tools;
using Assets.Scripts.define;

public class Adapter : MonoBehaviour 
{
    void Start()
    {
        CanvasScaler InScaler = GetComponentInParent<CanvasScaler>();
        if (InScaler.screenMatchMode == CanvasScaler.ScreenMatchMode.MatchWidthOrHeight)
        {
            if (InScaler.matchWidthOrHeight == 0)
            {
                transform.localScale = Utility.GetScreenFitFactor(Constants.BASE_WIDTH, Constants.BASE_HEIGHT, true);
            }
            else if (InScaler.matchWidthOrHeight == 1)
            {
                transform.localScale = Utility.GetScreenFitFactor(Constants.BASE_WIDTH, Constants.BASE_HEIGHT, false);
            }
        }
    }
}
