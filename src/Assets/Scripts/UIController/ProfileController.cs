/*
 * Shows the player's name, avatar and border in a profile window and forwards its buttons to the
 * main menu controller. While the window is enabled, UpdateProfile is subscribed to changes of the
 * name, avatar id and border id. Edits made in the rename or avatar windows therefore show up at
 * once, and the subscriptions are dropped on disable. Init draws the current state and turns on
 * the achievement marker when any achievement entry is above zero.
 */
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    /// <summary>
    /// Player profile: name, avatar, border and the achievement marker, with the buttons that lead
    /// to the achievement, avatar, rename and Facebook windows.
    /// </summary>
    public class ProfileController : MonoBehaviour
    {
        private Transform root;

        void Awake()
        {
            root = transform.Find("animator/root");
            // These listeners bind to MainFrontController.Instance as it is during Awake, so that
            // instance must already exist when this window is first created.
            root.Find("Button_achieve").GetComponent<Button>().onClick.AddListener(MainFrontController.Instance.OnAchievementClick);
            root.Find("Button_photo").GetComponent<Button>().onClick.AddListener(MainFrontController.Instance.OnPhotoClick);
            root.Find("Button_edit").GetComponent<Button>().onClick.AddListener(MainFrontController.Instance.OnEditNameClick);
            root.Find("Button_facebook").GetComponent<Button>().onClick.AddListener(MainFrontController.Instance.OnFacebookLogin);
            root.Find("Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
        }

        void OnEnable()
        {
            // Registering here and removing in OnDisable keeps a hidden window from being redrawn,
            // and from being registered twice when it is shown again.
            Player.Instance.Register(PlayerEnum.Name, UpdateProfile);
            Player.Instance.Register(PlayerEnum.IconId, UpdateProfile);
            Player.Instance.Register(PlayerEnum.BorderId, UpdateProfile);
        }

        void OnDisable()
        {
            Player.Instance.UnRegister(PlayerEnum.Name, UpdateProfile);
            Player.Instance.UnRegister(PlayerEnum.IconId, UpdateProfile);
            Player.Instance.UnRegister(PlayerEnum.BorderId, UpdateProfile);
        }

        public void Init()
        {
            // UpdateProfile ignores both arguments, so null is enough for the first draw.
            UpdateProfile(null, null);
            // Example: an achievement list of 0, 0, 2 turns the marker on; an empty list or one of
            // all zeros leaves it off.
            root.Find("Button_achieve/redIcon").gameObject.SetActive(Player.Instance.AchiList.Exists(n => n > 0));
        }

        private void UpdateProfile(object oldValue, object newValue)
        {
            root.Find("Text_name").GetComponent<Text>().text = Player.Instance.Name;
            // IconId 0 is the Facebook photo, which MainFrontController loads into the menu face.
            Item face = StaticData.GetInstance().GetItemById(Player.Instance.IconId);
            // An id with no matching item leaves the previous sprite in place rather than clearing
            // it.
            if (face != null)
            {
                root.Find("Image_Face").GetComponent<Image>().sprite = Resources.Load("Texture/figure/" + face.Icon, typeof(Sprite)) as Sprite;
            }
            Item border = StaticData.GetInstance().GetItemById(Player.Instance.BorderId);
            if (border != null)
            {
                root.Find("border").GetComponent<Image>().sprite = Resources.Load("Texture/figure/" + border.Icon, typeof(Sprite)) as Sprite;
            }
        }

        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
        }
    }
}
