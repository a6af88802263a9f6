using System;
using Assets.Scripts.Data;
using Assets.Scripts.UIController.ScrollView;
using Assets.Scripts.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The top board of the lobby (CommonFront/ScorllList) and its widgets. The host's scene table
    /// puts the pull tab (DragUpDownMonoHandler3) on Content1/Arrow, the panel that follows it on
    /// Content1/Panel and the board closer on Bg; the other widgets no scene of this game holds, so
    /// those tests attach them as a prefab would.
    /// </summary>
    public class WidgetTests : Play
    {
        /// <summary>A T added to the object and wired as a prefab would hold it.</summary>
        static T Attach<T>(GameObject go, Action<T> wire) where T : Component
        {
            T c = go.AddComponent<T>();
            wire(c);
            return c;
        }

        static GameObject Child(Transform parent, string name, float y = 0)
        {
            Transform t = parent.Find(name);
            t.localPosition = new Vector3(0, y, 0);
            return t.gameObject;
        }

        /// <summary>The scene's pull tab (Content1/Arrow, DOWN at -300) and its panel.</summary>
        static DragUpDownMonoHandler3 PullTab(out OnDragMonoHandler3 panel)
        {
            var tab = At("CommonFront/ScorllList/Content1/Arrow").GetComponent<DragUpDownMonoHandler3>();
            panel = tab.drag;
            return tab;
        }

        [Fact]
        public void PullingTheTopBoardDownShowsItAndAClickOnItsBackdropPutsTheTabBack()
        {
            EnterLobby();
            Transform top = At("CommonFront/ScorllList").transform;
            top.Find("Board").gameObject.SetActive(false);
            top.Find("Bg").gameObject.SetActive(false);
            DragUpDownMonoHandler3 tab = PullTab(out _);
            Wait(0.1f);

            Do("drag CommonFront/ScorllList/Content1/Arrow 0 -500");
            Assert.Equal("shake", top.Find("Board").GetComponent<SkeletonAnimation>().AnimationName);
            Assert.NotNull(At("CommonFront/ScorllList/Board"));
            Assert.NotNull(At("CommonFront/ScorllList/Bg"));
            Assert.Null(At("CommonFront/ScorllList/Content1/Arrow"));
            Assert.Null(At("CommonFront/ScorllList/Content1/Panel"));
            Assert.Equal(0f, tab.transform.localPosition.y);

            Do("click CommonFront/ScorllList/Bg");
            Assert.Equal("back", top.Find("Board").GetComponent<SkeletonAnimation>().AnimationName);
            Wait(0.6f);
            Assert.Null(At("CommonFront/ScorllList/Board"));
            Assert.NotNull(At("CommonFront/ScorllList/Content1/Arrow"));
            Assert.NotNull(At("CommonFront/ScorllList/Content1/Panel"));
        }

        /// <summary>Stores a festival that has ended and is closing soon, as the game keeps its window.</summary>
        static void StoreClosingFestival()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            PlayerPrefs.SetInt("IsPlayedTutorial", 1);
            PlayerPrefsUtility.SetT(new FestivalTime((now - 8 * 86400).ToString(), (now - 3600).ToString(), (now + 86400).ToString()));
        }

        const string HolidayTimer = "CommonFront/ScorllList/Content1/Panel/1/Image/topTime/Text_timer";

        [Fact]
        public void AClosingFestivalTakesTheBarAndItsBoardSlotOpensOnlyTheFestivalWindow()
        {
            EnterLobby(StoreClosingFestival);
            Assert.Equal("close soon", Text(HolidayTimer));
            PopWinManager.Instance.ClearAllWind();

            // The slot held the mail before the festival took the bar.
            Do("drag CommonFront/ScorllList/Content1/Arrow 0 -500");
            Do("click CommonFront/ScorllList/Board/1");
            Wait(0.1f);
            Assert.Equal("HolidayPanel", PopWinManager.Instance.GetCurrentWind());
            Assert.Equal(1, PopWinManager.Instance.WindCount());
        }

        [Fact]
        public void AClosingFestivalTakesTheBarAlsoAfterASlowFirstFrameInTheLobby()
        {
            StoreClosingFestival();
            Wait(7);
            Do("tap");
            for (int i = 0; i < 600 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Lobby"; i++) Wait(1f / 30);
            // The lobby's first frame takes a second, as a load hitch on a phone does.
            Engine.Step(1f);
            Wait(2);
            Assert.NotNull(At(HolidayTimer));
            Assert.Equal("close soon", Text(HolidayTimer));
        }

        [Fact]
        public void AShortDragMovesThePanelByTheRatioAndSpringsBackToUpWithoutTheBoard()
        {
            Wait(1);   // in Init, which stays for seconds: the scene change from Splash is behind
            var root = new GameObject("Top");
            var follower = Attach<OnDragMonoHandler2>(new GameObject("Panel"), p => p.distance = 600);
            follower.transform.SetParent(root.transform, false);
            var tab = Attach<DragUpDownMonoHandler2>(Child(root.transform, "Arrow"), d =>
            {
                d.drag = follower;
                d.UP = Child(root.transform, "UP");
                d.DOWN = Child(root.transform, "DOWN", -300);
            });
            Wait(0.1f);

            // The first drag event only seeds the start point: 450 -> 400 moves the tab 50 down.
            EventSystem.Drag(tab.gameObject, new Vector2(0, 500), new Vector2(0, 400), 2);
            Assert.Equal(-50f, tab.transform.localPosition.y, 3);
            Assert.Equal(-100f, follower.transform.localPosition.y, 3);

            Wait(0.2f);
            Assert.Equal(0f, tab.transform.localPosition.y, 3);
            Assert.Equal(0f, follower.transform.localPosition.y, 3);
            Assert.True(tab.gameObject.activeSelf);

            // A tap on the tab closes it at once, as a pull to DOWN does.
            tab.topScrollController = root.AddComponent<TopScrollController>();
            Do("click Top/Arrow");
            Assert.False(tab.gameObject.activeSelf);
            Assert.False(follower.gameObject.activeSelf);
            Assert.True(root.transform.Find("Board").gameObject.activeSelf);
        }

        [Fact]
        public void AVerticalDragIsRefusedWhileThePanelMovesSidewaysAndOtherwiseStopsIt()
        {
            EnterLobby();
            DragUpDownMonoHandler3 tab = PullTab(out OnDragMonoHandler3 panel);
            Wait(0.1f);
            float restX = panel.transform.localPosition.x;

            ((IDragHandler)panel).OnDrag(new PointerEventData(null) { delta = new Vector2(80, 0) });
            Assert.True(panel.move_x);
            EventSystem.Drag(tab.gameObject, new Vector2(0, 500), new Vector2(0, 300), 4);
            Assert.Equal(0f, tab.transform.localPosition.y);
            Assert.Equal(restX + 80, panel.transform.localPosition.x, 3);

            ((IEndDragHandler)panel).OnEndDrag(new PointerEventData(null));
            Wait(0.2f);
            Assert.Equal(restX, panel.transform.localPosition.x, 3);

            // Sideways again and let go: while it slides back a vertical drag snaps it home and
            // moves the tab.
            ((IDragHandler)panel).OnDrag(new PointerEventData(null) { delta = new Vector2(80, 0) });
            ((IEndDragHandler)panel).OnEndDrag(new PointerEventData(null));
            EventSystem.Drag(tab.gameObject, new Vector2(0, 500), new Vector2(0, 300), 4);
            Assert.Equal(restX, panel.transform.localPosition.x, 3);
            Assert.Equal(-150f, tab.transform.localPosition.y, 3);
            Assert.False(panel.move_y);
        }

        [Fact]
        public void AnchorsSpreadBySizePowerAndTheRunnerIsPlacedFromTheRightWhenBothSidesAreSet()
        {
            Wait(1);
            var go = new GameObject("Anchor");
            var anchor = Attach<AnchorMonoHander3>(go, a =>
            {
                a.size_power = 1.5f;
                a.inversion_left = true;
                a.inversion_right = true;
                a.L = (RectTransform)Child(go.transform, "L").transform;
                a.R = (RectTransform)Child(go.transform, "R").transform;
                a.anchor_run = (RectTransform)Child(go.transform, "Run").transform;
            });
            anchor.L.localPosition = new Vector3(-100, 10, 0);
            anchor.R.localPosition = new Vector3(200, 10, 0);
            Wait(0.1f);

            Assert.Equal(-150f, anchor.L.localPosition.x, 3);
            Assert.Equal(300f, anchor.R.localPosition.x, 3);
            // total_width is 0: the right placement (0 - 300 + 150) overwrites the left (450).
            Assert.Equal(-150f, anchor.anchor_run.localPosition.x, 3);
            Assert.Equal(150f, anchor.distance_left, 3);
            Assert.Equal(300f, anchor.distance_right, 3);
        }

        [Fact]
        public void TheBoardButtonPlaysBackThenHidesTheBoardAndShowsTheThreePanels()
        {
            Wait(1);   // in Init, which stays for seconds: the scene change from Splash is behind
            var root = new GameObject("Top");
            var board = Attach<BoardMonoHandler>(Child(root.transform, "Board"), b =>
            {
                foreach (string name in new[] { "panel", "arrow", "panel2", "arrow2", "panel3", "arrow3", "Bg" })
                {
                    GameObject o = Child(root.transform, name);
                    o.SetActive(name == "Bg");
                    typeof(BoardMonoHandler).GetField(name).SetValue(b, o);
                }
                b.image1 = Child(b.transform, "1").GetComponent<Image>();
                b.image2 = Child(b.transform, "2").GetComponent<Image>();
                b.image3 = Child(b.transform, "3").GetComponent<Image>();
            });
            board.GetComponent<Button>().onClick.AddListener(board.OnPointerClick);

            Do("click Top/Board");
            Assert.Equal("back", board.GetComponent<SkeletonAnimation>().AnimationName);
            Assert.False(board.image1.enabled || board.image2.enabled || board.image3.enabled);
            Assert.NotNull(At("Top/Board"));

            Wait(0.6f);
            Assert.Null(At("Top/Board"));
            Assert.Null(At("Top/Bg"));
            foreach (string name in new[] { "panel", "arrow", "panel2", "arrow2", "panel3", "arrow3" })
                Assert.NotNull(At("Top/" + name));
        }
    }
}
