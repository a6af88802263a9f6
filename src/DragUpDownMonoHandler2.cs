/*
 * Lets the user drag this RectTransform vertically between the y positions of the UP and DOWN
 * objects. During the drag it reports a 0-to-1 ratio to drag. On release, the rect closes if it
 * was dropped at DOWN; otherwise Update slides it back to UP over Constant.RESET_TIME. A click
 * closes it at once. start_y is shared state between drag events and is cleared at drag end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Assets.Scripts.UIController.ScrollView;

public class DragUpDownMonoHandler2 : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerClickHandler
{

    public OnDragMonoHandler2 drag;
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
    void Start () {
        rect = this.transform as RectTransform;
	}

    public void OnDrag(PointerEventData eventData)
    {
        // A start_y of zero marks the first event of a drag. That event only records the pointer
        // position and moves nothing.
        if (start_y == 0)
        {
            start_y = eventData.position.y;
            y = 0;
        }
        else
        {
            // y is the pointer movement since the last event, positive when moving down. For
            // example, going from 500 to 480 gives y = 20, and the rect drops 20 units.
            y = start_y - eventData.position.y;
            start_y = eventData.position.y;
        }

        if (y == 0)
            return;
        
        float _y = rect.localPosition.y;
        _y -= y;
       
        // Clamps the rect between DOWN and UP, which assumes UP lies above DOWN.
        if (_y > UP.transform.localPosition.y)
            _y = UP.transform.localPosition.y;
        else if (_y < DOWN.transform.localPosition.y)
            _y = DOWN.transform.localPosition.y;
        
        rect.localPosition = new Vector3(rect.localPosition.x, _y, rect.localPosition.z);

        GetYRadio();
    }

    #region IEndDragHandler implementation
    public void OnEndDrag (PointerEventData eventData)
    {
        // Because of the clamp, this is true only when the rect was released exactly at DOWN.
        if (rect.localPosition.y <= DOWN.transform.localPosition.y)
        {
            ResetAtOnce();
        }
        else
        {
            Reset();
        }

        // Clearing start_y makes the next drag start with a fresh baseline.
        start_y = 0;
        y = 0;
    }
    #endregion

    #region IPointerClickHandler implementation
    public void OnPointerClick (PointerEventData eventData)
    {
        ResetAtOnce();
    }
    #endregion

    // Update is called once per frame
    void Update () {
        if(reset)
        {
            timer += Time.deltaTime;
            
            float _y;
            // Moves the rect at a constant speed of reset_height units per second.
            _y = rect.localPosition.y + reset_height * Time.deltaTime;

            if(timer >= Constant.RESET_TIME)
            {
                reset = false;
                reset_height = 0;
                timer = 0;
                // Snaps exactly to UP so that per-frame drift does not leave it short. x is also
                // forced to 0.
                rect.localPosition = new Vector3(0, UP.transform.localPosition.y, rect.localPosition.z);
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
        // Speed is chosen so the rect reaches UP in RESET_TIME. For example, UP = 0, y = -300 and
        // RESET_TIME 0.5 give 600 units per second.
        reset_height = (UP.transform.localPosition.y - rect.localPosition.y) / Constant.RESET_TIME;
        drag.ResetY();
    }

    private void GetYRadio()
    {
        // The ratio is 0 at UP and 1 at DOWN. For example, UP 0, DOWN -400 and y -100 give 0.25.
        radio = (rect.localPosition.y - UP.transform.localPosition.y) / (DOWN.transform.localPosition.y - UP.transform.localPosition.y);
        drag.OnItenUpDown(radio);
    }

    private void ResetAtOnce()
    {
        Debug.Log("At Once");
        drag.ResetAtOnce();
        // The position is restored before the object is deactivated, so it reopens at UP.
        rect.localPosition = new Vector3(0, UP.transform.localPosition.y, rect.localPosition.z);
        // Deactivating this object also stops Update and further pointer events on it.
        this.gameObject.SetActive(false);
        drag.gameObject.SetActive(false);
        topScrollController.ShowBoard();
    }

}
