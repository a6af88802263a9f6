using UnityEngine;

/// <summary>
/// Place of one level marker or milestone on a planet map.
/// </summary>
[System.Serializable]
public struct MapInfo
{
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 Scale;
    public int SiblingIndex;
}
