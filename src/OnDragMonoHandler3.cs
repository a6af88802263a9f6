using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Version-3 follower: besides the vertical follow it can be dragged sideways (move_x) and then
/// slides back to rest by itself (auto move); a vertical drag (move_y) stops both.
/// </summary>
public class OnDragMonoHandler3 : OnDragMonoHandler2, IDragHandler, IEndDragHandler
{
    public bool move_x;
    public bool move_y;

    private bool autoMove = true;

    public void OnDrag(PointerEventData eventData)
    {
        if (move_y)
            return;
        move_x = true;
        transform.localPosition += new Vector3(eventData.delta.x, 0, 0);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        move_x = false;
        if (autoMove)
            AutoMove();
    }

    public void ClearAutoMoveStatus()
    {
        autoMove = false;
    }

    public void ResetAutoMoveStatus()
    {
        autoMove = true;
        AutoMove();
    }

    public void EndMoveXAtOnce()
    {
        move_x = false;
        transform.localPosition = new Vector3(origin.x, transform.localPosition.y, transform.localPosition.z);
    }

    private void AutoMove()
    {
        transform.DOLocalMoveX(origin.x, Constant.RESET_TIME);
    }
}
