/*
 * Grants rewards to the player. The array methods parse paired id and count strings and pass each
 * pair to ClaimItem, which routes the id to gold, life or the item store and keeps the in-game
 * prop counter in step. ClaimRewards also pops the collection display, while ClaimRewardsOnly only
 * grants. The wheel and mission variants put special cases in front of that path: an already owned
 * wheel prize in a set id range gives half its unlock cost instead, and mission life beyond the
 * maximum goes into a mail.
 */
using System;
using Assets.PeltaLor.utils;
using Assets.Scripts.define;
using Assets.Scripts.UIController;
using Framework.SQLite3;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class ClaimUtil
    {
        public static void ClaimRewards(string[] rewardInfo, string[] rewardNum, string from, Transform target = null,
            Action callback = null)
        {
            ClaimRewardsOnly(rewardInfo, rewardNum, from, target, callback);
            MainFrontController.Instance.PopCollection(rewardInfo, rewardNum, callback);
        }

        public static void ClaimRewardsOnly(string[] rewardInfo, string[] rewardNum, string from, Transform target = null,
            Action callback = null)
        {
            // rewardNum is indexed in step with rewardInfo, so it must be at least as long. A
            // non-numeric entry throws after the earlier pairs have already been granted.
            for (int i = 0; i < rewardInfo.Length; i++)
            {
                int rewardId;
                int rewardCount;
                if (!int.TryParse(rewardInfo[i], out rewardId))
                {
                    throw new FormatException(rewardInfo[i] + " 不能转化为int类型。");
                }

                if (!int.TryParse(rewardNum[i], out rewardCount))
                {
                    throw new FormatException(rewardNum[i] + " 不能转化为int类型。");
                }

                ClaimItem(rewardId, rewardCount, from, target);
            }
        }

        public static void ClaimItem(int itemId, int count, string from, Transform target = null)
        {
            // Every grant is logged before it is applied, with the id and count turned into
            // strings.
            PeltaLorLog.Instance.GpLogBonus(itemId + string.Empty, count + string.Empty, from);
            if (itemId == Constants.ITEM_GOLD)
            {
                Player.Instance.Gold += count;
                if (null != target)
                {
                    MainFrontController.Instance.PlayEffect("Effect", target);
                }
            }
            else if (itemId == 20000010 || itemId == 20000011)
            {
                Player.Instance.Life += count;
            }
            else if (itemId >= 20500001 && itemId <= 20500010)
            {
                if (null != CardHandle.Instance)
                {
                    // The displayed prop count is computed from the stored count before the store
                    // is updated. This range uses 1 in both places, not count.
                    CardHandle.Instance.ChangePropCount(itemId, DynamicData.GetInstance().GetItemData(itemId).Count + 1);
                }

                DynamicData.GetInstance().UpdateItemData(itemId, 1, true);
            }
            else
            {
                if (null != CardHandle.Instance)
                {
                    // Same order as above, but with count, and with UpdateItemCount for the store.
                    CardHandle.Instance.ChangePropCount(itemId,
                        DynamicData.GetInstance().GetItemData(itemId).Count + count);
                }

                DynamicData.GetInstance().UpdateItemCount(itemId, count);
            }
        }

        public static void ClaimItem(Item item, int count, string from, Transform target = null)
        {
            if (item == null)
            {
                return;
            }

            ClaimItem(item.ID, count, from, target);
        }

        /// <summary>
        /// 幸运转盘
        /// </summary>
        /// <param name="item"></param>
        /// <param name="count"></param>
        /// <param name="from"></param>
        /// <param name="target"></param>
        public static void ClaimWheelItem(Item item, int count, string from, Transform target = null,
            Action callback = null)
        {

            if (item == null)
            {
                return;
            }

            // The owned-item swap only applies to ids 20400001 through 20500010 that DynamicData
            // already holds. Any other id is granted through ClaimRewards as a single pair.
            if (DynamicData.GetInstance().ContainsItem(item.ID) && item.ID >= 20400001 && item.ID <= 20500010)
            {
                ItemUnlockInfo unlockInfo = StaticData.GetInstance().GetUnlockInfoById(item.UnlockInfo);
                if (unlockInfo == null)
                {
                    return;
                }

                //已经拥有的话就对半送钥匙
                if (callback != null)
                {
                    callback();
                }
                // This is half of the unlock cost by integer division, so an ActualNeedNum of 15
                // gives 7.
                MainFrontController.Instance.PopWheelReward(unlockInfo.ActualNeedNum / 2);
            }
            else
            {
                // Building one-element arrays from the id and count reuses the parse-and-grant
                // path.
                ClaimRewards((item.ID + string.Empty).Split('|'), ((count + string.Empty).Split('|')), from, target, callback);
            }
        }

        /// <summary>
        /// Silent variant: in the owned-item case the half cost is added straight to Gold, and
        /// other prizes are granted without popping any display.
        /// </summary>
        public static void ClaimWheelItem(Item item, int count, string from)
        {
            if (item == null)
            {
                return;
            }

            if (DynamicData.GetInstance().ContainsItem(item.ID) && item.ID >= 20400001 && item.ID <= 20500010)
            {
                ItemUnlockInfo unlockInfo = StaticData.GetInstance().GetUnlockInfoById(item.UnlockInfo);
                if (unlockInfo == null)
                {
                    return;
                }

                //已经拥有的话就对半送钥匙
                Player.Instance.Gold += unlockInfo.ActualNeedNum / 2;
            }
            else
            {
                ClaimRewardsOnly((item.ID + string.Empty).Split('|'), ((count + string.Empty).Split('|')), from);
            }
        }

        /// <summary>
        /// 任务心和卷边不发邮件
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="count"></param>
        /// <param name="from"></param>
        public static void ClaimMission(int itemId, int count, string from)
        {
            if (itemId == 20000010 || itemId == 20000011)
            {
                // overAdd is how far the grant would pass MaxLife. With Life 4, count 3 and
                // MaxLife 5 it is 2, so the whole count of 3 goes into a mail and Life stays at 4.
                int overAdd = Player.Instance.Life + count - Player.Instance.MaxLife;
                if (overAdd > 0)
                {
                    string time = "test";
                    // Email identity is ID, so the mail takes the next free one.
                    int id = 1;
                    // With no mails the id stays 1; with mails 3 and 7 it becomes 8.
                    foreach (Email mail in DynamicData.GetInstance().GetEmailDatas())
                        id = Mathf.Max(id, mail.ID + 1);
                    var email = new Email(id, time, "Send you Space Battery", 20000011 + string.Empty, count + string.Empty, string.Empty, string.Empty+ TimeUtil.GetTimeStamp(), time);
                    DynamicData.GetInstance().Insert(email);
                    DynamicData.GetInstance().ReloadEmails();
                }
                else
                {
                    Player.Instance.Life += count;
                }
            }
            else
            {
                ClaimItem(itemId, count, from);
            }
        }

    }
}
