/*
 * Forwards pointer clicks on this object to the assigned top scroll controller's click handler.
 */
using Assets.Scripts.UIController.ScrollView;
using UnityEngine;
using UnityEngine.EventSystems;

public class BoardClickMonoHandler : MonoBehaviour, IPointerClickHandler {

    public TopScrollController topScrollController;
    public void OnPointerClick(PointerEventData eventData) {
        topScrollController.OnPointerClick();
    }
}
