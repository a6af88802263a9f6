/*
 * Finds the DynamicCardCell for a level ID. The first call builds a dictionary from
 * DynamicCardArray keyed by LevelID, and later calls reuse it; an unknown ID returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicCardConfig : ScriptableObject
{
    public DynamicCardCell[] DynamicCardArray;

    private Dictionary<int, DynamicCardCell> dynamicCardDict;

    public DynamicCardCell GetCardCellByID(int InLevelID)
    {
        if (dynamicCardDict == null)
        {
            dynamicCardDict = new Dictionary<int, DynamicCardCell>();
            for (int i = 0, max = DynamicCardArray.Length; i < max; i++)
            {
                // Add throws on a repeated LevelID, so each cell in the array needs a distinct
                // level.
                dynamicCardDict.Add(DynamicCardArray[i].LevelID, DynamicCardArray[i]);
            }
        }
        DynamicCardCell ret;
        return dynamicCardDict.TryGetValue(InLevelID, out ret) ? ret : null;
    }
}
