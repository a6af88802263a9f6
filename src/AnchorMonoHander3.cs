/*
 * Scales the L and R markers horizontally once at startup by size_power, then can place anchor_run
 * from their scaled positions and Constant.total_width, and stores how far each marker lies from
 * the local origin.
 */
using UnityEngine;

public class AnchorMonoHander3 : MonoBehaviour {

    public AnchorMonoHander3 anchor_L;
    public AnchorMonoHander3 anchor_R;

    public RectTransform L;
    public RectTransform R;
    public RectTransform anchor_run;

    public float speed;

    public float size_power;

    public float distance_left;
    public float distance_right;

    public float height;

    public bool inversion;
    public bool inversion_left;
    public bool inversion_right;
    // Use this for initialization
    void Start () {

        // Only x is scaled. For example, L.x = -100 and R.x = 100 with size_power 2 become -200
        // and 200.
        L.localPosition = new Vector3(L.localPosition.x * size_power, L.localPosition.y, L.localPosition.z);
        R.localPosition = new Vector3(R.localPosition.x * size_power, R.localPosition.y, R.localPosition.z);

        if (inversion_left)
        {
            anchor_run.localPosition = new Vector3(R.localPosition.x - L.localPosition.x - Constant.total_width, anchor_run.localPosition.y, anchor_run.localPosition.z);
        }
        // If both inversion flags are set, this assignment overwrites the one made for
        // inversion_left.
        if(inversion_right)
        {
            anchor_run.localPosition = new Vector3(Constant.total_width - R.localPosition.x - L.localPosition.x, anchor_run.localPosition.y, anchor_run.localPosition.z);
        }

        // These are read after scaling, so the earlier example yields 200 for both distances.
        // distance_left is positive when L is left of the origin.
        distance_left = -L.localPosition.x;
        distance_right = R.localPosition.x;
    }
}
