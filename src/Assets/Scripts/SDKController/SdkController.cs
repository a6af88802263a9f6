/*
 * Gives one shared instance, created on first use, whose report methods each format a record into
 * a short line. Each passes that line, with a category name, to Report, which writes it to the
 * Unity log. Nothing is sent or stored, so callers get no result or failure back.
 */
using UnityEngine;

namespace Assets.Scripts.SDKController
{
    /// <summary>
    /// Reports the player's records (scores, achievements, items, mails, festival and milestone
    /// progress) to the game's server. There is no server here, so each report goes to the log.
    /// </summary>
    public class SdkController
    {
        private static SdkController instance;

        public static SdkController Instance
        {
            get
            {
                // Created on first access and reused by every later call.
                if (instance == null)
                {
                    instance = new SdkController();
                }
                return instance;
            }
        }

        public void ReportScore(int stageId, int score)
        {
            Report("Score", stageId + ": " + score);
        }

        public void ReportAchieve(AchievementData achievementData)
        {
            // An achievement with ID 5, count 3 and level 2 logs as "SdkController Achieve 5:
            // count 3 level 2".
            Report("Achieve", achievementData.ID + ": count " + achievementData.Count + " level " + achievementData.Level);
        }

        public void ReportItemData(ItemData itemData)
        {
            Report("ItemData", itemData.itemID + ": " + itemData.Count);
        }

        public void ReportEmail(Email email)
        {
            Report("Email", email.ID + ": " + email.ItemID + " x" + email.ItemNum + " received " + email.ReceiveTime);
        }

        public void ReportFestival(Festival festival)
        {
            Report("Festival", festival.ID + ": " + festival.State + " finished " + festival.IsFinish);
        }

        public void DeleteAllFestival()
        {
            // Carries no data, so the logged line ends with the category name and a trailing
            // space.
            Report("DeleteAllFestival", string.Empty);
        }

        public void MileStoneData(MileStoneData mileStoneData)
        {
            Report("MileStoneData", mileStoneData.UnlockLevel + ": " + mileStoneData.LotteryTime);
        }

        /// <summary>
        /// Every public report goes through here, so changing where reports go means changing only
        /// this method.
        /// </summary>
        private static void Report(string name, string data)
        {
            Debug.Log("SdkController " + name + " " + data);
        }
    }
}
