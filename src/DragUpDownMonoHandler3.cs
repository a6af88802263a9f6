/*
 * Works like the vertical drag handler above, but coordinates with OnDragMonoHandler3 so that
 * vertical and horizontal movement exclude each other. The drag's move_x blocks vertical dragging.
 * Starting a vertical drag ends any horizontal move and sets move_y. Auto-move status is cleared
 * when dragging begins. It is restored only after the animated return to UP finishes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Assets.Scripts.UIController.ScrollView;

public class DragUpDownMonoHandler3 : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public OnDragMonoHandler3 drag;
    public TopScrollController topScrollController;

    public GameObject UP;
    public GameObject DOWN;
    public GameObject Board;

    public GameObject Bg;

    private float start_y;
    private float y;
    private RectTransform rect;

    private bool reset;
    private float reset_height;

    private float timer;

    private float radio;

    // Use this for initialization
    void Start()
    {
        rect = this.transform as RectTransform;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // While a horizontal move is active, vertical drag events are ignored entirely, including
        // the start_y bookkeeping.
        if (drag.move_x)
            return;

        // Runs on every accepted drag event, not only the first. The horizontal move is ended and
        // the vertical flag claimed repeatedly.
        drag.ClearAutoMoveStatus();
        drag.EndMoveXAtOnce();
        drag.move_y = true;
        if (start_y == 0)
        {
            start_y = eventData.position.y;
            y = 0;
        }
        else
        {
            // Per-event delta, positive when the pointer moves down. Subtracting it below makes
            // the rect follow the pointer.
            y = start_y - eventData.position.y;
            start_y = eventData.position.y;
        }

        if (y == 0)
            return;
       
        float _y = rect.localPosition.y;
        _y -= y;
        
        // Keeps y within the UP–DOWN range.
        if (_y > UP.transform.localPosition.y)
            _y = UP.transform.localPosition.y;
        else if (_y < DOWN.transform.localPosition.y)
            _y = DOWN.transform.localPosition.y;

        rect.localPosition = new Vector3(rect.localPosition.x, _y, rect.localPosition.z);

        GetYRadio();
    }

    #region IEndDragHandler implementation
    public void OnEndDrag(PointerEventData eventData)
    {
        // move_y is released before deciding how to finish, so horizontal moves become possible
        // again immediately.
        drag.move_y = false;
        if (rect.localPosition.y <= DOWN.transform.localPosition.y)
        {
            // A release at DOWN closes everything through drag.ResetAtOnce.
            ResetAtOnce();
        }
        else
        {
            Reset();
        }

        start_y = 0;
        y = 0;
    }
    #endregion

    #region IPointerClickHandler implementation
    public void OnPointerClick(PointerEventData eventData)
    {
        ResetAtOnce();
    }
    #endregion

    // Update is called once per frame
    void Update()
    {
        if (reset)
        {
            timer += Time.deltaTime;

            float _y;
            _y = rect.localPosition.y + reset_height * Time.deltaTime;

            if (timer >= Constant.RESET_TIME)
            {
                reset = false;
                reset_height = 0;
                timer = 0;
                // Final snap to UP, after which the suspended auto movement is handed back to
                // drag.
                rect.localPosition = new Vector3(0, UP.transform.localPosition.y, rect.localPosition.z);
                drag.ResetAutoMoveStatus();
            }
            else
            {
                rect.localPosition = new Vector3(0, _y, rect.localPosition.z);
            }
        }
    }

    private void Reset()
    {
        reset = true;
        timer = 0;
        // Speed that covers the remaining distance to UP in exactly RESET_TIME.
        reset_height = (UP.transform.localPosition.y - rect.localPosition.y) / Constant.RESET_TIME;
        drag.ResetY();
    }

    private void GetYRadio()
    {
        // 0 at UP and 1 at DOWN, passed to drag on every move.
        radio = (rect.localPosition.y - UP.transform.localPosition.y) / (DOWN.transform.localPosition.y - UP.transform.localPosition.y);
        drag.OnItenUpDown(radio);
    }

    private void ResetAtOnce()
    {
        Debug.Log("At Once");
        drag.ResetAtOnce();
        rect.localPosition = new Vector3(0, UP.transform.localPosition.y, rect.localPosition.z);
        // This object and the drag object are hidden before the board is shown again.
        this.gameObject.SetActive(false);
        drag.gameObject.SetActive(false);
        topScrollController.ShowBoard();
    }
}
