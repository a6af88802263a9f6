/*
 * Keeps a top-bar strip of item slots, each identified by an int code and mirrored in a
 * collapsible board that has one slot per child. ShowItems, ChangeItem and AddEmptyItem edit the
 * ordered code list and then call ChangeContent. ChangeContent picks the ContentN layout for the
 * count, fills each slot's sprite, badge and click handler, and adds or removes the holiday timer
 * through InitNodeTransform. SetIconActive stores per-code badge flags, which ChangeContent,
 * OnRabbitClick and the rabbit icon's counter read. ShowBoard and OnPointerClick open and close
 * the board with Spine and Animator states, and Player festival-time updates refresh the timer
 * texts or drop the holiday item when the time becomes empty.
 */
using Assets.Scripts.define;
using DG.Tweening;
using Framework.SQLite3;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.ScrollView
{
    /// <summary>
    /// Scroll top controller.
    /// </summary>
    public class TopScrollController : MonoBehaviour
    {
        /// <summary>
        /// Board whose children are named 1, 2, 3 and so on; child i + 1 mirrors slot i of the code
        /// list.
        /// </summary>
        private Transform board;
        private GameObject bgGameObject;
        private GameObject boardIcon;
        /// <summary>
        /// Layout ContentN for N codes, reassigned on each content change; Find returns null when
        /// no child has that name, such as Content0.
        /// </summary>
        private Transform currentContent;
        /// <summary>
        /// One Animator per board child in name order, toggled through the Is_map bool.
        /// </summary>
        private List<Animator> boardAnis;

        //text
        private Text textTimer;
        /// <summary>
        /// Timer Text under the holiday slot of the layout, with textTimer as the one under its
        /// board slot; both are set by InitNodeTransform and written by UpdateFestivalTime.
        /// </summary>
        private Text currentPanelText;
        /// <summary>
        /// Prefab loaded in Awake and cloned under holiday slots as a child named topTime.
        /// </summary>
        private GameObject topTime;

        /// <summary>
        /// Effect tweened to a newly added slot in AddEmptyItem, after which fxBoom is shown at the
        /// same point.
        /// </summary>
        private GameObject fxMove;
        private GameObject fxBoom;
        /// <summary>
        /// Item codes in display order; index i fills slot i + 1 in both the layout and the board.
        /// </summary>
        private List<int> itemCode;
        /// <summary>
        /// Badge flag per code. ChangeItem only adds entries, so a code removed from itemCode keeps
        /// its flag and still counts toward the rabbit icon.
        /// </summary>
        private Dictionary<int, bool> iconState;

        private void Awake()
        {
            Debug.Log("TopScrollController Awake");

            this.board = this.transform.Find("Board");
            this.bgGameObject = this.transform.Find("Bg").gameObject;

            this.boardIcon = this.transform.Find("BoardIcon").gameObject;

            this.fxMove = this.transform.Find("fx_move").gameObject;

            this.fxBoom = this.transform.Find("fx_boom").gameObject;

            // Children are looked up by the names "1" up to childCount, so list order follows
            // those names and not sibling order.
            this.boardAnis = new List<Animator>(board.childCount);
            for (int i = 0; i < this.board.childCount; i++)
            {
                this.boardAnis.Add(this.board.Find($"{i + 1}").GetComponent<Animator>());
            }

            this.boardIcon.GetComponent<Button>().onClick.AddListener(this.OnRabbitClick);

            currentContent = transform.Find("Content1");
            // A capacity of 3 matches the three layouts Content1 to Content3.
            this.iconState = new Dictionary<int, bool>(3);
            this.itemCode = new List<int>(3);

            topTime = Resources.Load(@"prefab/topTime") as GameObject;

            //init
            this.fxMove.SetActive(false);
            // Both effects start hidden, and AddEmptyItem shows them in turn.
            this.fxBoom.SetActive(false);
        }

        /// <summary>
        /// show items
        /// </summary>
        /// <param name="args">Arguments.</param>
        public void ShowItems(params int[] args)
        {
            Debug.Log("ShowItems");
            // Replaces the whole list; a code not seen before gets an unlit badge flag, as when
            // it is added, so ChangeContent can read it.
            itemCode = args.ToList();
            foreach (int code in itemCode)
            {
                if (!iconState.ContainsKey(code))
                {
                    iconState.Add(code, false);
                }
            }

            this.ChangeContent();
        }

        /// <summary>
        /// add items
        /// </summary>
        /// <param name="code">Code.</param>
        public void ChangeItem(int code, bool isAdd)
        {
            // Adds only when the code is absent and removes only when it is present, so duplicates
            // and unknown codes cause no redraw. Removing leaves the code's badge flag in
            // iconState.
            if (isAdd)
            {
                if (!itemCode.Contains(code))
                {
                    itemCode.Add(code);

                    if (!iconState.ContainsKey(code))
                    {
                        iconState.Add(code, false);
                    }

                    this.ChangeContent();
                }
            }
            else
            {
                if (itemCode.Contains(code))
                {
                    this.itemCode.Remove(code);
                    this.ChangeContent();
                }
            }
        }

        /// <summary>
        /// add empty byItem
        /// </summary>
        /// <param name="code">Code.</param>
        public void AddEmptyItem(int code)
        {
            // Adds the code as the new last slot and plays a fly-in effect before revealing it.
            // For example, with one code listed the new code becomes slot 2 of Content2:
            // ChangeContent(code) hides that panel, fxMove tweens there in 0.5 s, and on
            // completion InitNodeTransform shows it again.
            if (!itemCode.Contains(code))
            {
                itemCode.Add(code);

                if (!iconState.ContainsKey(code))
                {
                    iconState.Add(code, false);
                }

                this.ChangeContent(code);

                currentContent = transform.Find("Content" + this.itemCode.Count);

                // These are captured before the tween, so the completion callback works on this
                // slot even if currentContent changes in the meantime.
                Transform nodeTransform = this.currentContent.Find($"Panel/{this.itemCode.Count}/Image");
                Transform boardTransform = this.board.Find($"{this.itemCode.Count}");

                this.fxMove.SetActive(true);

                // Sum of the layout's and the slot's local positions. The same point is used for
                // the boom and as the tween end, so the boom appears where the move stops.
                Vector3 endPos = this.currentContent.localPosition + this.currentContent.Find($"Panel/{this.itemCode.Count}").localPosition;

                this.fxBoom.transform.localPosition = endPos;
                this.fxMove.transform.DOLocalMove(endPos, 0.5f).OnComplete(() =>
                {
                    this.fxMove.SetActive(false);
                    this.fxBoom.SetActive(true);

                    this.InitNodeTransform(code, nodeTransform, boardTransform);
                });

                // Unity will not start a coroutine on an inactive object, so the one-second boom
                // timer is started only while this object is active.
                if (this.gameObject.activeInHierarchy)
                {
                    StartCoroutine(WaitHideFx());
                }
            }
        }

        private IEnumerator WaitHideFx()
        {
            yield return new WaitForSeconds(1);

            this.fxBoom.SetActive(false);
        }

        /// <summary>
        /// Slot i (zero-based) uses panel "i + 1" in the layout named after the item count, e.g.
        /// two codes use Content2 panels 1 and 2; with more than three codes no such layout is
        /// found. With no codes every layout stays hidden.
        /// </summary>
        private void ChangeContent(int emptyCode = -1)
        {
            currentContent = transform.Find($"Content{this.itemCode.Count}");

            for (int i = 0; i < this.itemCode.Count; i++)
            {
                int code = this.itemCode[i];
                Sprite sprite = Resources.Load(@"Texture/topScroll/" + code, typeof(Sprite)) as Sprite;

                Transform contentPanel = this.currentContent.Find($"Panel/{i + 1}/Image");
                contentPanel.GetComponent<Image>().sprite = sprite;
                contentPanel.Find("redIcon").gameObject.SetActive(iconState[code]);

                // Layout panel buttons are rewired only when there are one or two codes; with
                // three, the layout's buttons keep whatever listeners they had, while the board
                // slots below are always rewired.
                if (this.itemCode.Count <= 2)
                {
                    // Listeners are cleared first so repeated redraws do not stack handlers.
                    // Because code is a per-iteration local, each lambda keeps its own slot's
                    // code.
                    contentPanel.GetComponent<Button>().onClick.RemoveAllListeners();
                    contentPanel.GetComponent<Button>().onClick.AddListener(() => OnBoardItemClick(code));
                }

                Transform boradPanel = this.board.Find($"{i + 1}");
                boradPanel.GetComponent<Image>().sprite = sprite;
                boradPanel.Find("redIcon").gameObject.SetActive(iconState[code]);
                boradPanel.GetComponent<Button>().onClick.RemoveAllListeners();
                boradPanel.GetComponent<Button>().onClick.AddListener(() => OnBoardItemClick(code));

                // The slot added by AddEmptyItem stays hidden until its fly-in finishes; every
                // other slot is shown and has its holiday timer handled.
                if (code == emptyCode)
                {
                    //隐藏多余panel
                    contentPanel.gameObject.SetActive(false);
                }
                else
                {
                    this.InitNodeTransform(code, contentPanel, boradPanel);
                }
            }

            // All three layouts are hidden after filling and only the chosen one is shown again,
            // so a count change swaps which layout is visible.
            for (int i = 0; i < 3; i++)
            {
                this.transform.Find($"Content{i + 1}").gameObject.SetActive(false);
            }

            if (this.currentContent != null)
            {
                this.currentContent.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the slot and keeps the holiday timer in step with its code. The holiday code gets
        /// one topTime clone under the layout slot and one under the board slot, each created only
        /// if missing, and the current festival time is pushed into both texts. Any other code has
        /// such clones removed, since a slot can hold a different code after the order changes.
        /// </summary>
        private void InitNodeTransform(int code, Transform nodeTransform, Transform boardTransform)
        {
            nodeTransform.gameObject.SetActive(true);

            if (code.Equals((int)Constants.TopItem.Holiday))
            {
                if (nodeTransform.Find("topTime") == null)
                {
                    GameObject go = GameObject.Instantiate(this.topTime);
                    go.name = "topTime";
                    go.transform.SetParent(nodeTransform, false);
                }

                this.currentPanelText = nodeTransform.Find("topTime/Text_timer").GetComponent<Text>();

                if (boardTransform.Find("topTime") == null)
                {
                    GameObject go = GameObject.Instantiate(topTime);
                    go.name = "topTime";
                    go.transform.SetParent(boardTransform, false);
                }

                this.textTimer = boardTransform.Find("topTime/Text_timer").GetComponent<Text>();

                this.UpdateFestivalTime(Player.Instance.FestivalTime, Player.Instance.FestivalTime);
            }
            else
            {
                if (nodeTransform.Find("topTime") != null)
                {
                    // DestroyImmediate removes the clone at once, so a Find in the same frame no
                    // longer returns it.
                    DestroyImmediate(nodeTransform.Find("topTime").gameObject);
                }

                if (boardTransform.Find("topTime") != null)
                {
                    DestroyImmediate(boardTransform.Find("topTime").gameObject);
                }
            }
        }

        /// <summary>
        /// Sets the play state on each slot whose badge flag is set; WaitCloseAni then clears it on
        /// every slot after 0.667 s.
        /// </summary>
        private void OnRabbitClick()
        {
            if (this.currentContent == null)
            {
                this.currentContent = transform.Find("Content" + this.itemCode.Count);
            }

            for (int i = 0; i < this.itemCode.Count; i++)
            {
                if (this.iconState[this.itemCode[i]])
                {
                    currentContent.Find($"Panel/{i + 1}/Image").GetComponent<Animator>().SetBool("play", true);
                }
            }

            StartCoroutine(this.WaitCloseAni());
        }

        private IEnumerator WaitCloseAni()
        {
            yield return new WaitForSeconds(0.667f);
            for (int i = 0; i < this.itemCode.Count; i++)
            {
                currentContent.Find($"Panel/{i + 1}/Image").GetComponent<Animator>().SetBool("play", false);
            }
        }

        /// <summary>
        /// Festival-time updates arrive only while this component is enabled; OnDisable removes the
        /// same handler.
        /// </summary>
        private void OnEnable()
        {
            Player.Instance.Register(PlayerEnum.FestivalTime, this.UpdateFestivalTime);
        }

        private void OnDisable()
        {
            Player.Instance.UnRegister(PlayerEnum.FestivalTime, this.UpdateFestivalTime);
        }

        /// <summary>
        /// show board
        /// </summary>
        public void ShowBoard()
        {
            this.board.gameObject.SetActive(true);
            this.bgGameObject.SetActive(true);
            this.boardIcon.SetActive(false);

            // Resetting to the setup pose first makes shake start from rest, even if another
            // animation was partway through.
            var skeletonAnimation = this.board.GetComponent<Spine.Unity.SkeletonAnimation>();
            if (skeletonAnimation.skeleton != null)
            {
                skeletonAnimation.skeleton.SetToSetupPose();
            }

            skeletonAnimation.state.SetAnimation(0, "shake", false);

            StartCoroutine(this.ShowBoardItems());
        }

        /// <summary>
        /// After 0.2 s, sets Is_map on the first itemCode.Count board animators and clears it on
        /// the rest. For example, two codes with three children give true, true, false.
        /// </summary>
        public IEnumerator ShowBoardItems()
        {
            yield return new WaitForSeconds(0.2f);

            for (int i = 0; i < this.boardAnis.Count; i++)
            {
                this.boardAnis[i].SetBool("Is_map", i < this.itemCode.Count);
            }
        }

        /// <summary>
        /// Closes the board: plays back, clears every Is_map, and runs HideBoard after 0.5 s.
        /// Invoke finds HideBoard by name, so renaming that method breaks this call.
        /// </summary>
        public void OnPointerClick()
        {
            var skeletonAnimation = this.board.GetComponent<Spine.Unity.SkeletonAnimation>();

            if (skeletonAnimation.skeleton != null)
            {
                skeletonAnimation.skeleton.SetToSetupPose();
            }

            skeletonAnimation.state.SetAnimation(0, "back", false);

            for (int i = 0; i < this.boardAnis.Count; i++)
            {
                this.boardAnis[i].SetBool("Is_map", false);
            }

            this.Invoke("HideBoard", 0.5f);
        }

        private void HideBoard()
        {
            this.board.gameObject.SetActive(false);
            this.bgGameObject.SetActive(false);

            // Brings the rabbit icon back, which ShowBoard hid, but only when some badge flag is
            // set.
            this.ChangeRabbitIcon();

            if (this.currentContent == null)
            {
                this.currentContent = transform.Find("Content" + this.itemCode.Count);
            }

            this.currentContent.Find($"Panel").gameObject.SetActive(true);
            this.currentContent.Find($"Arrow").gameObject.SetActive(true);
        }

        /// <summary>
        /// An empty new value drops the holiday item; otherwise each cached timer text that has
        /// been set shows the new value.
        /// </summary>
        public void UpdateFestivalTime(object oldStr, object newStr)
        {
            if (string.Empty.Equals(newStr.ToString()))
            {
                this.ChangeItem((int)Constants.TopItem.Holiday, false);
            }
            else
            {
                if (this.currentPanelText != null)
                {
                    this.currentPanelText.text = newStr.ToString();
                }

                if (this.textTimer != null)
                {
                    this.textTimer.text = newStr.ToString();
                }
            }
        }

        /// <summary>
        /// set image active
        /// </summary>
        /// <returns>The icon active.</returns>
        /// <param name="code">Code.</param>
        /// <param name="isActive">If set to <c>true</c> is active.</param>
        public IEnumerator SetIconActive(int code, bool isActive)
        {
            // Waits one frame before touching the hierarchy.
            yield return null;

            Debug.Log("itemCode" + this.itemCode);

            if (this.itemCode == null)
            {
                this.itemCode = new List<int>(3);
            }

            if (this.iconState == null)
            {
                this.iconState = new Dictionary<int, bool>(3);
            }
            
            // Only the first slot holding the code is changed, in both the current layout and the
            // board; for a code not in the list, only its flag is stored.
            if (itemCode.Contains(code))
            {
                for (int i = 0; i < itemCode.Count; i++)
                {
                    if (itemCode[i] == code)
                    {
                        this.currentContent.Find($"Panel/{i + 1}/Image/redIcon").gameObject.SetActive(isActive);
                        this.board.Find($"{i + 1}/redIcon").gameObject.SetActive(isActive);

                        // Switching the subscription badge off also shows its cover overlay, where
                        // one exists.
                        if (!isActive && code == (int)Constants.TopItem.Subscription)
                        {
                            if (this.currentContent.Find($"Panel/{i + 1}/Image/cover") != null)
                            {
                                this.currentContent.Find($"Panel/{i + 1}/Image/cover").gameObject.SetActive(true);
                            }

                            if (this.board.Find($"{i + 1}/cover") != null)
                            {
                                this.board.Find($"{i + 1}/cover").gameObject.SetActive(true);;
                            }
                        }

                        break;
                    }
                }
            }

            // The flag is stored even for unlisted codes, so a later ShowItems or ChangeItem draws
            // the badge from it.
            if (this.iconState.ContainsKey(code))
            {
                this.iconState[code] = isActive;
            }
            else
            {
                this.iconState.Add(code, isActive);
            }

            this.ChangeRabbitIcon();
        }

        private void ChangeRabbitIcon()
        {
            // Counts lit flags across all stored codes. For example, flags true, false, true give
            // 2, so the icon shows with text 2; a count of 0 hides it.
            int redCount = this.iconState.Count(state => state.Value);

            this.boardIcon.SetActive(0 < redCount);
            this.boardIcon.transform.Find("Text").GetComponent<Text>().text = redCount + string.Empty;
        }

        private void OnBoardItemClick(int code)
        {
            // An open board is closed before the item action runs.
            if (this.board.gameObject.activeSelf)
            {
                this.OnPointerClick();
            }

            switch (code)
            {
                case (int)Constants.TopItem.Mail:
                    MainFrontController.Instance.OnEmailClick(null);
                    break;

                case (int)Constants.TopItem.Holiday:
                    MainFrontController.Instance.OnHolidayClick(null);
                    break;

                case (int)Constants.TopItem.Subscription:
                    // Subscription acts only while its badge is lit. It reads the first
                    // Subscription row, walks the '|'-separated reward IDs and counts in parallel,
                    // and skips entries that do not parse. It pops the reward for the first entry
                    // whose ID equals 20000001 and then stops.
                    if (this.iconState.ContainsKey(code) && this.iconState[code])
                    {
                        Subscription subData = Framework.SQLite3.StaticData.Handle.SelectTByIndex<Subscription>(0);
                        if (subData != null)
                        {
                            string[] items = subData.UnlockRewardID.Split('|');
                            string[] counts = subData.UnlockRewardNum.Split('|');
                            int itemID;
                            int count;
                            for (int j = 0; j < items.Length; j++)
                            {
                                if (!int.TryParse(items[j], out itemID))
                                {
                                    continue;
                                }

                                if (!int.TryParse(counts[j], out count))
                                {
                                    continue;
                                }

                                if (itemID == 20000001)
                                {
                                    MainFrontController.Instance.PopSubReward(count);
                                    break;
                                }
                            }
                        }
                    }
                    break;
            }
        }
    }
}
