/*
 * Shows one planet card on the map: a Spine ball animation, title, star count and an ad reward
 * bubble, whose states depend on the player's level and the currently selected planet. SetData
 * must run before InitItem, which reads the stored planet, planet count and star total to choose
 * locked or unlocked visuals and to place and scale the card. WxOn and WxOff toggle the reward
 * bubble with chained animations, and OpenPlanet plays a timed unlock sequence that keeps the
 * card's button disabled until it ends.
 */
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Assets.PeltaLor.Analysis;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.SDKController;
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using Spine.Unity;

namespace Assets.Scripts.Gamelogic
{
    public class ItemPlanet : MonoBehaviour
    {
        private SkeletonAnimation wxAnimation;//wx 动画
        private SkeletonAnimation ballAnimation; // 星球动画
        private Animator titleAnimator;
        private Transform wxObj;//wx对象
        private GameObject wxAni;
        private Planet planetData;
        /// <summary>
        /// InitItem shows currentStars out of this count times 3.
        /// </summary>
        private int count;
        private int currentStars;

        void Awake()
        {
            ballAnimation = transform.Find("root/ball").GetComponent<SkeletonAnimation>();
            titleAnimator = transform.Find("root/Image_title").GetComponent<Animator>();
            wxObj = transform.Find("root/wxObject");
            wxAni = transform.Find("root/wx").gameObject;
            wxAnimation = wxAni.transform.GetComponent<SkeletonAnimation>();
        }

        public void SetData(Planet data, int allCount ,int starCount)
        {
            count = allCount;
            
            currentStars = starCount;
            planetData = data;
        }

        
        public void WxOff()
        {
            wxObj.gameObject.SetActive(false);
            if (titleAnimator.gameObject.activeSelf)
            {
                titleAnimator.SetBool("Is_title", false);
            }
            // The wx object stays active so the off animation remains visible while the bubble
            // content is hidden.
            wxAnimation.state.SetAnimation(0, "wx_off", false);
        }

        public void WxOn()
        {
            // Planets whose ID is at or above the player's level never show the bubble.
            if (planetData.ID >= Player.Instance.Level)
            {
                return;
            }
            wxAni.SetActive(true);
            wxObj.gameObject.SetActive(true);
            if (titleAnimator.gameObject.activeSelf)
            {
                titleAnimator.SetBool("Is_title", true);
            }
            wxAnimation.state.SetAnimation(0, "wx_on", false);
            
            StartCoroutine(WaitWxPlay());
        }

        /// <summary>
        /// Switches to the looping idle after the 0.9 s on animation, unless WxOff hid the bubble
        /// in the meantime.
        /// </summary>
        IEnumerator WaitWxPlay()
        {
            yield return new WaitForSeconds(0.9f);
            if (wxObj.gameObject.activeSelf)
            {
                wxAnimation.state.SetAnimation(0, "wx_idle", true);

            }
        }
        
        /// <summary>
        /// 打开星球
        /// </summary>
        public void OpenPlanet()
        {
            Debug.Log("OpenPlanet");
            // Sequence: dark loop now, the dark-to-light transition after 0.5 s, then after 4.5 s
            // more the normal loop with the button re-enabled, 5 s in total.
            ballAnimation.state.SetAnimation(0, "animation_black", true);
            transform.GetComponent<Button>().enabled = false;
            StartCoroutine(WaitOpen());
        }

        /// <summary>
        /// 等待开启流程
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitOpen()
        {
            yield return new WaitForSeconds(0.5f);
            GlobalController.Instance.PlayBtnClickMusic();
            MainFrontController.Instance.ShowBorderTop(true);
            ballAnimation.state.SetAnimation(0, "animation_black2light" , false);
            transform.GetComponent<Button>().enabled = false;
            StartCoroutine(StayOpen());
        }

        IEnumerator StayOpen()
        {
            yield return new WaitForSeconds(4.5f);
            Debug.Log("StayOpen");
            // Only here is the button re-enabled, ending the lock started in OpenPlanet.
            transform.GetComponent<Button>().enabled = true;
            ballAnimation.state.SetAnimation(0, "animation" , true);
        }

        public void InitItem(int i)
        {
            // Skeleton path is built from resId, e.g. resId 3 loads Spine/Ball_3/SkeletonData; it
            // is initialized before any animation is set on it.
            ballAnimation.skeletonDataAsset = Resources.Load( "Spine/Ball_" + planetData.resId + "/SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
            ballAnimation.Initialize(false);
            // Planets at or above the player's level count as not yet reached: resId 0 keeps its
            // normal loop, others show the dark loop, and title, stars and bubble are hidden.
            if (planetData.ID >= Player.Instance.Level)
            {

                if (planetData.resId == 0)
                {
                    ballAnimation.state.SetAnimation(0, "animation", true);
                }
                else
                {
                    ballAnimation.state.SetAnimation(0, "animation_black", true);
                }
                
                transform.Find("root/Image_title").gameObject.SetActive(false);
                transform.Find("root/Text_star").gameObject.SetActive(false); 
                transform.Find("root/Image_star").gameObject.SetActive(false); 
                wxAni.SetActive(false);
                wxObj.gameObject.SetActive(false);

            }
            else
            {
                ballAnimation.state.SetAnimation(0, "animation", true);
                transform.Find("root/Image_title").gameObject.SetActive(true);
                transform.Find("root/Text_star").gameObject.SetActive(true);
                transform.Find("root/Image_star").gameObject.SetActive(true);

                Sprite sp = Resources.Load(StaticData.GetInstance().GetPlanetImage(planetData.ID) + "_title" , typeof(Sprite)) as Sprite;
                if (null != sp)
                {
                    transform.Find("root/Image_title").GetComponent<Image>().sprite = sp;
                    // Sizes the title to the sprite's own rect; if the sprite fails to load the
                    // existing one is kept.
                    transform.Find("root/Image_title").GetComponent<RectTransform>().sizeDelta = sp.rect.size;

                }
                // E.g. 17 stars over 10 planets reads 17/30.
                transform.Find("root/Text_star").GetComponent<Text>().text = currentStars + "/"+ (count * 3);
            }


            wxObj.Find("Text_gold").GetComponent<Text>().text = StringUtil.ProcessNumOver3(Constants.AD_REWARD_GOLD);
            
            ChangeAdCount();
            // Cards are spaced 600 apart from x = 900: index 0 sits at 900, index 2 at 2100.
            transform.localPosition = new Vector3(900 + i * 600, 0, 0);
            // The selected planet is scaled to 0.9, lowered to y = -110 and shows the bubble, even
            // if the branch above hid it; every other card shrinks to 0.6 with no bubble.
            if (LocalDynamicData.GetInstance().GetCurrentPlanet() == planetData.ID)
            {
                transform.Find("root").localScale = Vector3.one * 0.9f;
                transform.localPosition = new Vector3(transform.localPosition.x, -110f, transform.localPosition.z);
                wxObj.gameObject.SetActive(true);
                wxAni.SetActive(true);
            }
            else
            {
                transform.Find("root").localScale = Vector3.one * 0.6f;
                wxObj.gameObject.SetActive(false);
                wxAni.SetActive(false);
            }
        }

        public void ChangeAdCount()
        {
            // Shows the count stored in AD_PLAY_COUNT out of a fixed 5, e.g. 3/5.
            int adCount = PlayerPrefs.GetInt("AD_PLAY_COUNT", 0);

            wxObj.Find("Text_count").GetComponent<Text>().text =adCount + "/5";
        }
    }
}
