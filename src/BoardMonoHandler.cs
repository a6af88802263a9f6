/*
 * Plays the Spine "back" animation from the setup pose and hides three images at once, then after
 * half a second deactivates this object and Bg and shows three panels with their arrows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BoardMonoHandler : MonoBehaviour {
    public GameObject panel;
    public GameObject arrow;
    public GameObject panel2;
    public GameObject arrow2;
    public GameObject panel3;
    public GameObject arrow3;
    public Image image1;
    public Image image2;
    public Image image3;
    public GameObject Bg;

    
    public void OnPointerClick() {
        Spine.Unity.SkeletonAnimation skeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();
        if (skeletonAnimation.skeleton != null)
        skeletonAnimation.skeleton.SetToSetupPose();
        skeletonAnimation.state.SetAnimation(0, "back", false);
        image1.enabled = false;
        image2.enabled = false;
        image3.enabled = false;
        // The name string must match HideBoard; Invoke waits 0.5 seconds of scaled time, which
        // gives the animation time to play.
        Invoke("HideBoard", 0.5f);
    }

    private void HideBoard() {
        gameObject.SetActive(false);
        Bg.SetActive(false);
        panel.SetActive(true);
        arrow.SetActive(true);
        panel2.SetActive(true);
        arrow2.SetActive(true);
        panel3.SetActive(true);
        arrow3.SetActive(true);
    }
}
