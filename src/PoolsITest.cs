/*
 * On-screen debug controls: the first button borrows a Card_Front_1 object and attaches it here,
 * and the second returns this object's first child to the pool.
 */
using UnityEngine;

public class PoolsITest : MonoBehaviour {
    private void OnGUI() {

        if (GUILayout.Button("Get")) {
            MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Front_1, "ImagePrefab/Card_Front_1/Black_Big (1)").AddChild(transform);
        }

        if (GUILayout.Button("Get")) {
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(transform.GetChild(0).gameObject);
        }
    }

    private void Update() {
    }
}
