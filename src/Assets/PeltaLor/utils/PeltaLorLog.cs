using UnityEngine;

namespace Assets.PeltaLor.utils
{
    /// <summary>
    /// Play log for the game's server: loading and game times, gold spent, bonuses, purchases and
    /// tutorial results. There is no server here, so each entry goes to the log.
    /// </summary>
    public class PeltaLorLog
    {
        private static PeltaLorLog instance;
        // Gold spent in the level being played, see spendGoldInGame.
        private int goldSpent;

        public static PeltaLorLog Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PeltaLorLog();
                }
                return instance;
            }
        }

        public void GpLogLoading(string seconds)
        {
            Log("Loading", seconds);
        }

        public void GpLogGameTime(string seconds, int levelId, int win, int leftCards, int leftUpperCards, int score, int star)
        {
            Log("GameTime", seconds + " level " + levelId + " win " + win + " cards " + leftCards + "/" + leftUpperCards + " score " + score + " star " + star);
        }

        /// <summary>
        /// Gold spent outside a level (hearts) passes inGame false and is not counted for the level.
        /// </summary>
        public void GpLogGoldSpend(int gold, string reason, bool inGame = true)
        {
            if (inGame)
            {
                goldSpent += gold;
            }
            Log("GoldSpend", gold + " " + reason);
        }

        /// <summary>
        /// Gold spent in levels since the last call; the count starts again from 0.
        /// </summary>
        public int spendGoldInGame()
        {
            int gold = goldSpent;
            goldSpent = 0;
            return gold;
        }

        public void GpLogBonus(string itemId, string count, string from)
        {
            Log("Bonus", itemId + " x" + count + " from " + from);
        }

        public void GpLogGuide(string finishType, string leftCards, string leftUpperCards)
        {
            Log("Guide", finishType + " cards " + leftCards + "/" + leftUpperCards);
        }

        public void GpLogPurchase()
        {
            Log("Purchase", string.Empty);
        }

        public void GpLogPurchaseFail()
        {
            Log("PurchaseFail", string.Empty);
        }

        public void GpUploadError()
        {
            Log("UploadError", "no server, the error report stays on the device");
        }

        /// <summary>
        /// The server would answer with the player's ad user type; without it the locally kept
        /// IsPayUser and UserRegistDays stay as they are.
        /// </summary>
        public void RequestUserType()
        {
            Log("RequestUserType", "no server");
        }

        private static void Log(string name, string data)
        {
            Debug.Log("PeltaLorLog " + name + ": " + data);
        }
    }
}
