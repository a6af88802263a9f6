using UnityEngine;

/// <summary>
/// Asset holding a planet map's level markers and milestones (Resources "MapData/Map_" + resId).
/// Clone gives a runtime copy, so the asset can be unloaded.
/// </summary>
public class MapInfoCollection : ScriptableObject
{
    public MapInfo[] mapInfos;
    public MapInfo[] mileStones;

    public MapInfoCollection Clone()
    {
        MapInfoCollection newCollection = CreateInstance<MapInfoCollection>();
        // MapInfo is a struct, so copying the arrays copies the entries.
        newCollection.mapInfos = (MapInfo[])mapInfos.Clone();
        // A map without milestones has none.
        if (mileStones != null)
        {
            newCollection.mileStones = (MapInfo[])mileStones.Clone();
        }
        return newCollection;
    }
}
