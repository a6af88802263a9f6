/*
 * Drives one level button on the map. Awake caches its child objects and the scene's MapController
 * by fixed paths, so InitData must run after Awake. InitData sets the level number, the lock
 * state, the stars and an optional animated gift. ShowStars also picks the background sprites and
 * the outline colour. Clicks pass the level's ID to the MapController only while the level is
 * unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.SQLite3;
using Assets.Scripts;
using Assets.Scripts.UIController;
using Spine.Unity;
using DG.Tweening;

namespace Assets.Scripts.Gamelogic
{
    public class GameLevel : MonoBehaviour
    {
        private int id;
        private bool isLock;
        private MapController mapController;
        private Text textLv;
        private GameObject goUnlock;
        private GameObject goLock;
        private Level level;

        private SkeletonAnimation anim;

        private Image btn_1;
        private Image btn_2;
        
        private GameObject[] stars;
        void Awake()
        {
            goUnlock = transform.Find("Unlock").gameObject;
            goLock = transform.Find("Lock").gameObject;

            mapController = GameObject.Find("MapCanvas").GetComponent<MapController>();
            textLv = goUnlock.transform.Find("Text_Lv").GetComponent<Text>();

            // The gift animation exists on every button; InitData hides it unless the level is an
            // event level.
            anim = transform.Find("gift").GetComponent<SkeletonAnimation>();

            stars = new GameObject[3] {goUnlock.transform.Find("star1").gameObject, 
                                        goUnlock.transform.Find("star2").gameObject,
                                        goUnlock.transform.Find("star3").gameObject};

            btn_1 = goUnlock.transform.Find("bg/Zuo1").GetComponent<Image>();
            btn_2 = goUnlock.transform.Find("bg/Zuo2").GetComponent<Image>();
        }

        public void InitData(int index, Level leveinfo, bool isEventLevel, string evetIcon)
        {
            id = index + 1;
            level = leveinfo;
            textLv.text = id.ToString();
            // A level is locked when its ID is above the player's level, but the first slot (index
            // 0) always stays open; e.g. at player level 3, IDs 4 and up are locked.
            this.isLock = leveinfo.ID > Player.Instance.Level && id != 1;
            goUnlock.SetActive(!isLock);
            goLock.SetActive(isLock);

            ShowStars(StaticData.GetInstance().GetLevelStarBylevel(leveinfo));
            // Each InitData call adds one more OnClick listener to the button.
            GetComponent<Button>().onClick.AddListener(OnClick);
            
            anim.gameObject.SetActive(isEventLevel);

            if (isEventLevel)
            {
                // evetIcon is the Spine animation name, played looping on track 0.
                anim.state.SetAnimation(0, evetIcon, true);
            }
        }

        public void ShowStars(int starcount)
        {
            for (int i = 0; i < 3; i++)
            {
                // Stars with an index below starcount are shown; e.g. 2 shows star1 and star2.
                stars[i].SetActive(i < starcount);
            }

            // Only exactly three stars use the "y" sprites and an orange outline. Every other
            // count, including values above three, uses the "b" sprites and a blue outline.
            if (starcount == 3)
            {
                btn_1.sprite = Resources.Load("Texture/UI/btn_level_y", typeof(Sprite)) as Sprite;
                btn_2.sprite = Resources.Load("Texture/UI/btn_level_y2", typeof(Sprite)) as Sprite;
                textLv.transform.GetComponent<Outline>().effectColor = new Color(248f / 255f, 135f / 255f, 60f / 255f);
            }
            else
            {
                btn_1.sprite = Resources.Load("Texture/UI/btn_level_b", typeof(Sprite)) as Sprite;
                btn_2.sprite = Resources.Load("Texture/UI/btn_level_b2", typeof(Sprite)) as Sprite;
                textLv.transform.GetComponent<Outline>().effectColor = new Color(8f / 255f, 162f / 255f, 206f / 255f);
            }        
        }

        public void OnClick()
        {
            // Clicks on a locked level do nothing.
            if (!isLock)
            {
                mapController.OnLevelClick(level.ID);
            }
        }
    }
}
