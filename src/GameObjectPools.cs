/*
 * Pools generic objects in a two-level map, keyed first by ObjectType and then by the Resources
 * path they were loaded from, and caches loaded prefabs by path. GetGameObject reuses a queued
 * instance or creates a new one tagged with a PoolItem. BackGameObject puts the object under the
 * pool root and queues it under that recorded type and path. ClearOtherType destroys every queued
 * object whose type differs from the one it is given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPools : MonoSingleton<GameObjectPools> {
    private Dictionary<ObjectType, Dictionary<string, Queue<PoolItem>>> poolDict;
    private Dictionary<string, UnityEngine.Object> ObjDict;

    private Transform trans;

    protected override void Awake() {
        base.Awake();
        trans = transform;
        trans.localPosition = Vector3.one * 300;
        // The initial capacity is the hash code of ObjectType.max, which for an int-backed enum
        // equals its integer value.
        poolDict = new Dictionary<ObjectType, Dictionary<string, Queue<PoolItem>>>(ObjectType.max.GetHashCode());
        ObjDict = new Dictionary<string, UnityEngine.Object>();
    }

    public GameObject GetGameObject(ObjectType InType, string InResourcesPath, Action<GameObject> InInitAction = null) {
        GameObject obj = null;

        if (poolDict.TryGetValue(InType, out Dictionary<string, Queue<PoolItem>> nameToQueue)) {
            if (nameToQueue.TryGetValue(InResourcesPath, out Queue<PoolItem> queue) && queue.Count > 0) {
                obj = queue.Dequeue().GameObj;
                if (obj != null) {
                    // A reused object may carry a child named TimeCard; it is destroyed
                    // immediately, before the caller receives the object.
                    Transform tf = obj.transform.Find("TimeCard");
                    if (null != tf) {
                        DestroyImmediate(tf.gameObject);
                    }
                } else {
                    // A queued entry whose object was destroyed is logged, and obj stays null, so
                    // a new instance is created below.
                    Debug.LogError("NULL : " + InType + "<>" + InResourcesPath);
                }
            }
        }

        if (null == obj) {
            // Each path is loaded from Resources at most once; a failed load is cached as null as
            // well.
            if (!ObjDict.ContainsKey(InResourcesPath)) {
                ObjDict.Add(InResourcesPath, Resources.Load(InResourcesPath));
            }

            obj = ObjDict[InResourcesPath].AddChild(trans);

            if (null == obj) {
                Debug.LogError(InResourcesPath);
            }

            // The recorded type and path let a later BackGameObject call find the matching queue.
            obj.AddComponent<PoolItem>().Init(InType, InResourcesPath);
        }

        // The init action runs on reused and new objects alike.
        InInitAction?.Invoke(obj);
        return obj;
    }

    public void BackGameObject(GameObject InGameObject, Action<PoolItem> InBackActon = null) {
        if (null != InGameObject) {
            PoolItem item = InGameObject.GetComponent<PoolItem>();
            // An object without a PoolItem did not come from this pool and is destroyed instead of
            // queued.
            if (null == item) {
                Destroy(InGameObject);
            } else {
                BackGameObject(item, InBackActon);
            }
        }
    }

    public void BackGameObject(PoolItem InItem, Action<PoolItem> InBackActon = null) {
        if (null != InItem) {
            if (null != InItem.GameObj) {
                InBackActon?.Invoke(InItem);

                if (!poolDict.ContainsKey(InItem.Type)) {
                    poolDict.Add(InItem.Type, new Dictionary<string, Queue<PoolItem>>(156));
                }

                if (!poolDict[InItem.Type].ContainsKey(InItem.ResourcesPath)) {
                    poolDict[InItem.Type].Add(InItem.ResourcesPath, new Queue<PoolItem>(52));
                }

                InItem.GameObj.AddChild(trans);
                poolDict[InItem.Type][InItem.ResourcesPath].Enqueue(InItem);
            }
            else {
                // With the GameObject already gone, only the PoolItem component itself is
                // destroyed.
                Destroy(InItem);
            }
        }
    }

    public void ClearOtherType(ObjectType InType) {
        // Keys are collected and removed after the loop because a Dictionary cannot be changed
        // while it is being enumerated.
        List<ObjectType> removes = new List<ObjectType>(poolDict.Count);
        foreach (KeyValuePair<ObjectType, Dictionary<string, Queue<PoolItem>>> item in poolDict) {
            if (item.Key != InType) {
                foreach (KeyValuePair<string, Queue<PoolItem>> pathQueue in item.Value) {
                    while (pathQueue.Value.Count > 0) {
                        Destroy(pathQueue.Value.Dequeue().GameObj);
                    }
                }

                removes.Add(item.Key);
            }
        }

        for (int i = 0; i < removes.Count; i++) {
            poolDict.Remove(removes[i]);
        }
    }
}
