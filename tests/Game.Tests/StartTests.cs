/*
 * Checks that start-up reaches Init within a second and that Init then fills its logo bar and
 * shows the touch icon.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests : Play
    {
        [Fact]
        public void SplashLeadsToInitWhichFillsItsBarAndShowsTheTouchIcon()
        {
            Wait(1);
            Assert.Equal("Init", SceneManager.GetActiveScene().name);
            // Polls in 1/30 s steps, at most 30 * 20 = 600 of them, so the icon gets twenty
            // simulated seconds to appear.
            for (int i = 0; i < 30 * 20 && !At("Init/touchIcon"); i++) Wait(1f / 30);
            Assert.True(At("Init/touchIcon").activeSelf);
            Assert.Equal(1f, At("Init/logo").GetComponent<Image>().fillAmount);
        }
    }
}
