using UnityEngine;

/// <summary>
/// Tag on an object made by GameObjectPools: the type and path it goes back to.
/// </summary>
public class PoolItem : MonoBehaviour
{
    public GameObject GameObj { get; private set; }

    public ObjectType Type { get; private set; }

    public string ResourcesPath { get; private set; }

    public void Init(ObjectType InType, string InResourcesPath)
    {
        GameObj = gameObject;
        Type = InType;
        ResourcesPath = InResourcesPath;
    }
}
