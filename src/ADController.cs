/*
 * Popup panel with a no-button that hides it through PopWinManager. It shows one of two messages:
 * Text_noad by default after Awake, or Text_overcount once Init is told an ad exists.
 */
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ADController : MonoBehaviour
{
    private GameObject textNo;
    private GameObject textCount;

    private void Awake()
    {
        this.transform.Find("animator/root/Button_no").GetComponent<Button>().onClick.AddListener(this.OnQuitNoClick);

        this.textNo = this.transform.Find("animator/root/Text_noad").gameObject;
        this.textCount = this.transform.Find("animator/root/Text_overcount").gameObject;

        this.textCount.SetActive(false);
        this.textNo.SetActive(true);
    }

    /// <summary>
    /// Exactly one of the two texts ends up active.
    /// </summary>
    public void Init(bool hasAd)
    {
        this.textCount.SetActive(hasAd);
        this.textNo.SetActive(!hasAd);
    }

    public void OnQuitNoClick()
    {
        PopWinManager.Instance.HideWind(this.gameObject, false);
    }
}
