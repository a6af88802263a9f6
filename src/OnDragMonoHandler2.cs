using DG.Tweening;
using UnityEngine;

/// <summary>
/// Follower of a DragUpDownMonoHandler2 panel: it moves down with the panel by the drag ratio
/// (distance at ratio 1), springs back with it, and returns to rest at once when the panel closes.
/// </summary>
public class OnDragMonoHandler2 : MonoBehaviour
{
    public float distance;

    protected Vector3 origin;

    protected virtual void Awake()
    {
        origin = transform.localPosition;
    }

    public void OnItenUpDown(float radio)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, origin.y - distance * radio, origin.z);
    }

    public void ResetY()
    {
        transform.DOLocalMoveY(origin.y, Constant.RESET_TIME);
    }

    public void ResetAtOnce()
    {
        transform.localPosition = origin;
    }
}
