using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads prefabs from Resources once and hands out the cached asset on later calls.
/// </summary>
public class ResourcesPools : MonoSingleton<ResourcesPools>
{
    private Dictionary<string, Object> objDict = new Dictionary<string, Object>();

    public Object Load(string InPath, UsageCount InUsage)
    {
        Object obj;
        if (!objDict.TryGetValue(InPath, out obj))
        {
            obj = Resources.Load(InPath);
            objDict.Add(InPath, obj);
        }
        return obj;
    }
}
