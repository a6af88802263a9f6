using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The debug screens that the Main scene holds beside the cards: each test presses a screen's
    /// OnGUI button with the host's `gui LABEL`.
    /// </summary>
    public class DebugScreenTests : Play
    {
        static T Screen<T>(string lobbyCommand = null) where T : Component
        {
            EnterLobby();
            if (lobbyCommand != null) Do(lobbyCommand);
            Assets.Scripts.UIController.MainFrontController.Instance.EnterGame();
            Wait(5);
            return Object.FindObjectOfType<T>();
        }

        static string[] ErrorsAfter(int line)
        {
            return Debug.Lines.Skip(line).Where(l => l.StartsWith("Error: ")).Select(l => l.Substring(7)).ToArray();
        }

        [Fact]
        public void TheWeightedDrawButtonLogsAHundredDrawsWithTheHeaviestValueMostOften()
        {
            Screen<Framework.Tools.Test>();
            Random.InitState(7);
            int before = Debug.Lines.Count;
            Do("gui RandomWithWeight");

            int[] draws = ErrorsAfter(before).Select(l => int.TryParse(l, out int v) ? v : 0).Where(v => v > 0).ToArray();
            Assert.Equal(100, draws.Length);
            Assert.All(draws, d => Assert.InRange(d, 1, 6));
            Assert.Equal(4, draws.GroupBy(d => d).OrderByDescending(g => g.Count()).First().Key);
        }

        [Fact]
        public void TheAlgorithmButtonRunsTheDrawStressAndLogsTheArray()
        {
            Screen<AlgorithmTest>();
            Random.InitState(7);
            int before = Debug.Lines.Count;
            Do("gui <-->");
            Assert.Single(ErrorsAfter(before), l => l.StartsWith("<Length = "));
        }

        [Fact]
        public void TheCardAnimButtonFliesTheCardAlongItsPathOntoTheTarget()
        {
            CardAnim card = Screen<CardAnim>();
            GameObject.Find("Traget").transform.localPosition = new Vector3(300, 200, 0);
            Do("gui GO");
            // The card snaps to the path's fixed entry point off screen, then flies for 1.5 s.
            Assert.Equal(new Vector3(-1200, 480, 0), card.transform.localPosition);
            Wait(1.6f);
            Assert.True((new Vector3(300, 200, 0) - card.transform.localPosition).magnitude < 0.01f);
        }

        [Fact]
        public void ThePoolButtonsPutAPooledCardUnderTheScreenAndGiveItBack()
        {
            // A press made in the Lobby, where no button of that label is drawn, is gone by Main.
            PoolsITest screen = Screen<PoolsITest>("gui Get");
            Assert.Equal(0, screen.transform.childCount);
            Do("gui Get");
            Assert.Equal(1, screen.transform.childCount);
            GameObject card = screen.transform.GetChild(0).gameObject;
            Assert.True(card.activeSelf);

            Do("gui Get#2");
            Assert.Equal(0, screen.transform.childCount);
            Assert.Equal(GameObjectPools.Instance.transform, card.transform.parent);
        }
    }
}
