/*
 * Runs the planet selection screen: it builds one item per Planet row in a horizontally scrolling
 * panel, keeps one planet centred and enlarged, and hands off to the map canvas when an unlocked
 * planet is entered. Awake caches the scene children, Start builds the list, subscribes the scroll
 * listener and picks the opening state. While dragging, ListenerMethod blends the planets between
 * slot layouts; on release, Update snaps through MovePanel. Clicks pass through the shared
 * plantClick gate and end in MoveToMap, which lowers the planets and raises the map. currentId,
 * preId, isScrollMoving and isEntering are the state these paths share.
 */
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Gamelogic;
using DG.Tweening;
using Framework.SQLite3;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;
using Framework.Tools;

namespace Assets.Scripts.UIController
{
    public class GlobalController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it refers to the most recently awoken controller.
        /// </summary>
        public static GlobalController Instance;
        /// <summary>
        /// Seconds per slot for the panel slide; MovePanel multiplies it by the slot distance, so
        /// MoveSpeed 0.2 from planet 1 to 4 gives 0.6 s.
        /// </summary>
        public float MoveSpeed;

        private ScrollRect scroller;
        private Transform panel;
        private GameObject itemChapter0;
        /// <summary>
        /// Candidate index found by ListenerMethod's window search; it keeps its old value when no
        /// window matches.
        /// </summary>
        private int centredId;
        private int currentId;
        /// <summary>
        /// Index of the planet that last received WxOn; it starts at 0, so the first MovePanel
        /// measures its distance from planet 0.
        /// </summary>
        private int preId;
        private Transform mapCanvas;
        /// <summary>
        /// Click gate shared by OnItemBallClick and MovePanelEnter; WaitClick reopens it after 2 s,
        /// and MovePanel reopens it at once.
        /// </summary>
        public bool plantClick = true;
        private bool isScrollMoving;
        private List<Planet> planetList;
        /// <summary>
        /// Vertical slots: posY1 for far planets, posY2 (0) for neighbours, posY3 for the centred
        /// one, the same values ChangeChapterScale tweens to.
        /// </summary>
        private float posY1 = 150;
        private float posY2;
        private float posY3 = -110;
        private Button buttonAd;
        /// <summary>
        /// Half-width of each planet's window in normalized scroll units; ListenerMethod recomputes
        /// it only when a drag starts.
        /// </summary>
        private float deltaX = 0.1f;
        /// <summary>
        /// True while MovePanelEnter waits for its slide, so Update does not snap the panel during
        /// that time.
        /// </summary>
        private bool isEntering = false;
        void Awake()
        {
            Instance = this;
            mapCanvas = transform.Find("MapCanvas");
            scroller = transform.Find("PlanetScroll").GetComponent<ScrollRect>();
            panel = transform.Find("PlanetScroll").Find("Panel");
            // Template that InitPlanetItem instantiates for every planet.
            itemChapter0 = Resources.Load("Prefab/Item_chapter") as GameObject;
            buttonAd = transform.Find("Button_ad").GetComponent<Button>();
            buttonAd.onClick.AddListener(() =>
            {
                MainFrontController.Instance.PlayAd(false, null);
            });
			isEntering = false;
		}

        // Use this for initialization
        void Start()
        {
            MainFrontController.Instance.InitCamera();
            MainFrontController.Instance.SetCommonfrontActive(true);

            // InitPlanetMapState indexes panel children, so the list has to exist first.
            InitPlanetList();

            scroller.onValueChanged.AddListener(ListenerMethod);

            InitPlanetMapState();
        }

        void InitPlanetMapState()
        {
            bool raisePlanets = true;
            // The flag is consumed here, so this branch runs only once per time it is set.
            if (Constants.enter_new_planet)
            {
                Constants.enter_new_planet = false;
                currentId = LocalDynamicData.GetInstance().GetCurrentPlanetIndex();
                MovePanel(currentId);
                if (Constants.open_new_planet)
                {
                    Constants.open_new_planet = false;
                    // Picks a per-planet sound by casting 50 + currentId, so planet 2 plays the
                    // AudioName whose value is 52.
                    MonoSingleton<AudioManager>.Instance.PlaySound((AudioName)(50 + currentId));
                    panel.GetChild(currentId).GetComponent<ItemPlanet>().OpenPlanet();
                }
                else
                {
                    // Otherwise waits 0.5 s, then enters the map with a 1.5 s map move time.
                    StartCoroutine(OpenNewPlanet());
                }
            }
            else if (MainFrontController.Instance.IsMap)
            {
                raisePlanets = false;
                ShowMap();
                MainFrontController.Instance.IsMap = false;
            }

            if (raisePlanets)
            {
                for (int i = 0; i < panel.childCount; i++)
                {
                    panel.GetChild(i).GetComponent<Animator>().SetBool("AlwaysUp", true);
                }
            }
        }

        public void BackToPlanet()
        {
			// Raises every planet and shows the ad button again before closing the map.
			PlanetsAllUp();
			HideMap();
		}

        public void ShowMap()
        {
            buttonAd.gameObject.SetActive(false);
            mapCanvas.GetComponent<MapController>().StartMap(0f);
            mapCanvas.GetComponent<Animator>().SetBool("IsState", true);
        }
        public void HideMap()
		{
			// Both bools are cleared so the map leaves the open and the lowered states alike.
			mapCanvas.GetComponent<Animator>().SetBool("IsState", false);
			mapCanvas.GetComponent<Animator>().SetBool("IsDown", false);
			mapCanvas.GetComponent<MapController>().ClearMap();
        }

        public void RefreshMapProps()
        {
            mapCanvas.GetComponent<MapController>().LoadMap();
        }

        public void RefreshMailStone()
        {
            mapCanvas.GetComponent<MapController>().RefreshMailStone();
        }

        public void PlayBtnClickMusic()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
        }

        IEnumerator OpenNewPlanet()
        {
            yield return new WaitForSeconds(0.5f);
            MoveToMap(1.5f);
        }

        void Update()
        {
            // A drag set isScrollMoving; on pointer release, inertia stops and the panel slides to
            // whichever planet is current.
            if (isScrollMoving && !isEntering && Input.GetMouseButtonUp(0))
            {
                isScrollMoving = false;
                scroller.StopMovement();
                MovePanel(currentId);
            }
        }

        public void ListenerMethod(Vector2 value)
        {
            // Needs at least two planets because count is a divisor below.
            if (panel == null || panel.childCount <= 1)
            {
                return;
            }
            // count is the number of gaps, so planet i sits at normalized x = i / count.
            int count = panel.childCount - 1;
            if (isScrollMoving == false)
            {
                // With 5 planets, count 4 gives deltaX 0.125, so the windows i/4 ± 0.125 tile from
                // -0.125 to 1.125 with no gaps.
                deltaX = 0.5f / count;
            }
            isScrollMoving = true;
            for (int i = 0; i < panel.childCount; i++)
            {
                // The first planet whose window contains value.x becomes the candidate. If none
                // matches, centredId keeps its previous value.
                if (value.x >= (1f / count) * i - deltaX && value.x < (1f / count) * i + deltaX)
                {
                    centredId = i;
                    break;
                }
            }
            // When the candidate changes, only currentId switches this frame and no interpolation
            // is done.
            if (centredId != currentId)
            {
                currentId = centredId;
                return;
            }
            // Offset from the current slot in half-slot units. With 5 planets (count 4, deltaX
            // 0.125) and value.x 0.3, offset = (0.3 - 0.25) / 0.125 / 2 = 0.2, so progress = 0.2, and the
            // transition is 20% of the way to the next layout.
            float offset = (value.x - (1f / count) * currentId) / deltaX / 2;
            // Inside a window |offset| stays below 0.5; the % 1f only matters when value.x
            // overshoots every window and currentId stays stale.
            float progress = Math.Abs(offset) % 1f;
            for (int i = 0; i < panel.childCount; i++)
            {
                Transform child = panel.GetChild(i);
                Vector3 v = child.transform.localPosition;
                if (currentId == i)
                {
                    // The centred planet moves from the low, large slot (posY3, scale 0.9) toward
                    // the neighbour slot (posY2, scale 0.6) as progress grows. These values match what
                    // ChangeChapterScale tweens to.
                    child.transform.localPosition = Vector3.Lerp(new Vector3(v.x, posY3, v.z), new Vector3(v.x, posY2, v.z), progress);
                    child.transform.Find("root").localScale = Vector3.Lerp(0.9f * Vector3.one, 0.6f * Vector3.one, progress);
                    continue;
                }

                // A negative product means the neighbour lies opposite the drag direction: with
                // offset > 0, planet currentId - 1 rises toward the far slot and currentId + 1
                // drops toward the centred slot.
                if (Math.Abs(i - currentId) == 1)
                {
                    if ((i - currentId) * offset < 0)
                    {
                        child.transform.localPosition = Vector3.Lerp(new Vector3(v.x, posY2, v.z), new Vector3(v.x, posY1, v.z), progress);
                        child.transform.Find("root").localScale = Vector3.Lerp(0.6f * Vector3.one, 0.4f * Vector3.one, progress);
                    }
                    else
                    {
                        child.transform.localPosition = Vector3.Lerp(new Vector3(v.x, posY2, v.z), new Vector3(v.x, posY3, v.z), progress);
                        child.transform.Find("root").localScale = Vector3.Lerp(0.6f * Vector3.one, 0.9f * Vector3.one, progress);
                    }
                    continue;
                }

                // Every planet further along the drag direction rises toward the neighbour layout;
                // those behind are pinned to the far layout.
                if ((i - currentId) * offset < 0)
                {
                    child.transform.localPosition = new Vector3(child.transform.localPosition.x, posY1, child.transform.localPosition.z);
                    child.transform.Find("root").localScale = 0.4f * Vector3.one;
                }
                else
                {
                    child.transform.localPosition = Vector3.Lerp(new Vector3(v.x, posY1, v.z), new Vector3(v.x, posY2, v.z), progress);
                    child.transform.Find("root").localScale = Vector3.Lerp(0.4f * Vector3.one, 0.6f * Vector3.one, progress);
                }
            }
        }

        /// <summary>
        /// Tweens every planet to its resting layout over 0.3 s, relative to currentId.
        /// </summary>
        public void ChangeChapterScale()
        {
            for (int i = 0; i < panel.childCount; i++)
            {
                Transform child = panel.GetChild(i);
                if (currentId == i)
                {
                    child.transform.Find("root").DOScale(0.9f, 0.3f);
                    child.transform.DOLocalMoveY(-110, 0.3f);
                }
                else if (Math.Abs(currentId - i) == 1)
                {
                    child.transform.DOLocalMoveY(0, 0.3f);
                    child.transform.Find("root").DOScale(0.6f, 0.3f);
                }
                else
                {
                    child.transform.DOLocalMoveY(150, 0.3f);
                    child.transform.Find("root").DOScale(0.4f, 0.3f);
                }
            }
        }

        private void InitPlanetList()
        {
            Utility.clearPanel(panel);
            // Reads all Planet rows with an empty filter string.
            planetList = StaticData.Handle.SelectListT<Planet>(string.Empty);
            List<Level> levels;
            for (int i = 0; i < planetList.Count; i++)
            {
                // The last planet is created with no levels and no stars; every other planet sums
                // the stars of its levels.
                if (i == planetList.Count - 1)
                {
					InitPlanetItem(i, 0, 0);
				}
				else
                {
					int stars = 0;
					levels = StaticData.GetInstance().GetLevelsByPlanetIndex(i);
					for (int j = 0; j < levels.Count; j++)
					{
						stars += StaticData.GetInstance().GetLevelStarBylevel(levels[j]);
					}
					InitPlanetItem(i, levels.Count, stars);
				}
			}

            Vector2 v = panel.GetComponent<RectTransform>().sizeDelta;
            // One 600-unit slot per planet plus two spare slots, so 5 planets give a width of
            // 4200.
            v.x = (panel.childCount + 2) * 600;
            panel.GetComponent<RectTransform>().sizeDelta = v;
            MovePanel(LocalDynamicData.GetInstance().GetCurrentPlanetIndex());
        }

        private void InitPlanetItem(int planetIndex, int count, int currentStars)
        {
            GameObject item = Instantiate(itemChapter0);
            item.transform.SetParent(panel, false);
            ItemPlanet itemPlanet = item.GetComponent<ItemPlanet>();
            itemPlanet.SetData(planetList[planetIndex], count, currentStars);
            itemPlanet.InitItem(planetIndex);
            // planetIndex is a parameter, so each item's handler keeps its own index.
            item.transform.GetComponent<Button>().onClick.AddListener(() =>
            {
                LogUtils.LogFirstEvent("FirstOpenPlanet");
                Utils.LogUtils.FopAfterExite();
				OnItemBallClick(planetIndex);
            });
        }

        private IEnumerator WaitClick()
        {
            yield return new WaitForSeconds(2f);
            plantClick = true;
        }

        /// <summary>
        /// Sets Player.Instance.Level to Constants.LEVEL_1 when it is 0, so this check has a side
        /// effect.
        /// </summary>
        public bool IsUnlockPlanet()
        {
            if (Player.Instance.Level == 0)
                Player.Instance.Level = Constants.LEVEL_1;
            // Level holds the planet in multiples of 10000: Level 20005 gives levelInPlanet 5 and
            // planetLevel 20000, so planets with ID ≤ 20000 count as unlocked.
            int levelInPlanet = Player.Instance.Level % 10000;
            int planetLevel = Player.Instance.Level - levelInPlanet;
            return planetList[currentId].ID <= planetLevel;
        }

        private void OnItemBallClick(int index)
        {
            // While the gate is closed, a tap only starts another 2 s timer; several timers can
            // run at once.
            if (!plantClick)
            {
                StartCoroutine(WaitClick());
                return;
            }
            plantClick = false;
            StartCoroutine(WaitClick());
            isScrollMoving = false;
            // Tapping the centred planet enters it; tapping any other planet slides it to the
            // centre.
            if (currentId == index)
            {
                if (IsUnlockPlanet())
                {
                    // Entering a planet other than the saved one moves CurrentLevel to that
                    // planet's last level.
                    if (currentId != LocalDynamicData.GetInstance().GetCurrentPlanetIndex())
                    {
                        LocalDynamicData.GetInstance().CurrentLevel = StaticData.GetInstance().GetLastLevelByPlanetId(planetList[currentId].ID);
                    }
                    MoveToMap();
                }
                else
                {
                    Debug.Log("lock");
                }
            }
            else
            {
                MovePanel(index);
            }
        }

        public void MoveToMap(float moveTime=0f)
        {
            // Locked planets are ignored here, so OpenNewPlanet's call does nothing for them.
            if (IsUnlockPlanet())
            {
                PlanetsAllDown();
                StartCoroutine(MapMoveUp(moveTime));
            }
        }

        void PlanetsAllDown()
        {
            buttonAd.gameObject.SetActive(false);
            // Records the entered planet in Constants.planet_index before the planets drop.
            Constants.planet_index = currentId;
            for (int i=0;i<panel.childCount;i++)
            {
                if (i == currentId)
                {
                    var animator = panel.GetChild(i).GetComponent<Animator>();
                    animator.SetBool("IsUp", false);
                    animator.SetBool("AlwaysUp", false);
                } else
                    StartCoroutine(OnePlanetDown(panel.GetChild(i)));
            }
        }

        IEnumerator OnePlanetDown(Transform plantTransform)
        {
            yield return new WaitForSeconds(0f);
            var animator = plantTransform.GetComponent<Animator>();
            animator.SetBool("IsUp", false);
            animator.SetBool("AlwaysUp", false);
        }

        void PlanetsAllUp()
        {
            buttonAd.gameObject.SetActive(true);
            for (int i = 0; i < panel.childCount; i++)
            {
                panel.GetChild(i).GetComponent<Animator>().SetBool("IsUp", true);
            }
        }

        IEnumerator MapMoveUp(float moveTime)
        {
            // The map starts first, and IsDown is set 0.3 s later.
            mapCanvas.GetComponent<MapController>().StartMap(moveTime);
            yield return new WaitForSeconds(0.3f);
            var animator = mapCanvas.GetComponent<Animator>();
            animator.SetBool("IsDown", true);

        }

        float MovePanel(int index)
        {
            // Duration scales with distance and is at least one slot, so a slide to the same index
            // still takes MoveSpeed.
            int slots = Math.Abs(index - preId);
            if (slots == 0)
                slots = 1;
            currentId = index;
            if (preId != index)
            {
                panel.GetChild(preId).GetComponent<ItemPlanet>().WxOff();
                preId = index;
                panel.GetChild(preId).GetComponent<ItemPlanet>().WxOn();
            }
            plantClick = true;
            // The target x for index 0 is -900 and for index 3 is -2700; SetUpdate(true) makes the
            // tween ignore Time.timeScale.
            panel.DOLocalMoveX(-900 - currentId * 600, MoveSpeed * slots)
                .SetEase(Ease.Linear)
                .SetAutoKill(true)
                .SetUpdate(true);
            // Callers that must wait for the slide use the returned duration.
            return MoveSpeed * slots;
        }
        public void MovePanelEnter(int index)
        {
            if (!plantClick)
            {
                StartCoroutine(WaitClick());
                return;
            }
            plantClick = false;
            StartCoroutine(WaitClick());
            float time = MovePanel(index);
            // Same unlock test as IsUnlockPlanet, but without its Level 0 default.
            int levelInPlanet = Player.Instance.Level % 10000;
            int planetLevel = Player.Instance.Level - levelInPlanet;
            if (planetList[currentId].ID <= planetLevel)
            {
                isEntering = true;
                StartCoroutine(WaitPanelEnter(time));
            }
		}

        IEnumerator WaitPanelEnter(float time)
        {
            // Realtime wait, matching the panel tween that ignores timeScale.
            yield return new WaitForSecondsRealtime(time);
            isEntering = false;
            MoveToMap();
        }

        public void ChangeAdCount()
        {
            if (panel == null || panel.childCount == 0)
            {
                return;
            }

            for (int i = 0; i < panel.childCount; i++)
            {
                // Children without an ItemPlanet are skipped instead of failing.
                if (panel.GetChild(i) == null || panel.GetChild(i).GetComponent<ItemPlanet>() == null)
                {
                    continue;
                }
                panel.GetChild(i).GetComponent<ItemPlanet>().ChangeAdCount();
            }
        }
    }
}
