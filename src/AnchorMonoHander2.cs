/*
 * Once at startup, multiplies the local x position of the L and R rect transforms by size_power,
 * skipping whichever is unassigned and keeping y and z.
 */
using UnityEngine;

public class AnchorMonoHander2 : MonoBehaviour {
    public float speed;
    public RectTransform L;
    public RectTransform R;
    public float size_power;
    public float height;
    // Use this for initialization
    void Start() {
        if(L != null) {
            L.localPosition = new Vector3(L.localPosition.x * size_power, L.localPosition.y, L.localPosition.z);
        }
        if(R != null) {
            R.localPosition = new Vector3(R.localPosition.x * size_power, R.localPosition.y, R.localPosition.z);
        }
    }
}
