/*
 * Orders items by an unlock score from 1 to 4, built from StaticData unlock info, DynamicData and
 * the given star count. The scores and each item's original position are sorted together, and the
 * result list is rebuilt in that order.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// InsertSort sorts a ascending in place and makes the same moves in indexList, so indexList[k]
    /// keeps the original position of a[k]. Because the comparison is strict, equal values keep
    /// their input order. indexList must be at least as long as a. E.g. a=[3,1,2] with [0,1,2]
    /// becomes [1,2,3] with [1,2,0].
    /// </summary>
    public class SortUtil
    {
        /// <summary>
        /// 直接插入法排序
        /// </summary>
        /// <param name="a">被排序数组</param>
        public static void InsertSort(List<int> a, List<int> indexList)
        {
            int length = a.Count;
            for (int i = 1; i < length; i++)
            {
                if (a[i] < a[i - 1])//判断a[i]是否比前一个数小
                {
                    int j = i - 1;
                    int temp = a[i];//保存要被插入的数的值
                    int index = indexList[i];

                    a[i] = a[i - 1];//将a[i-1]的值复制给a[i]，将a[i]空出来
                    indexList[i] = indexList[i - 1];
                    while (j>=0 && temp < a[j])//循环判断要插入值要插入的位置
                    {
                        a[j + 1] = a[j];//将大的值向后移动：将a[j-1] = a[j]
                        indexList[j + 1] = indexList[j];
                        j--;
                    }
                    a[j + 1] = temp;//已经找到要插入的位置了，将值插入
                    indexList[j + 1] = index;
                }
            }
        }

        // 取得排序后的item
        public static List<Item> SortItems(List<Item> InItems, int starCount) 
        {
            // 取得item不在的可能性
            List<Item> result = new List<Item>(InItems.Count);
            List<int> possibleList = new List<int>(InItems.Count);
            List<int> possibleIndexList = new List<int>(InItems.Count);
            for (var i = 0; i < InItems.Count; i++)
            {
                // The score is 1 with no unlock info or when DynamicData holds the ID, 2 when
                // UnlockType is 2 and starCount reaches ActualNeedNum, 3 when Type is 1, and 4
                // otherwise.
                var unlockInfo = Framework.SQLite3.StaticData.GetInstance().GetUnlockInfoById(InItems[i].UnlockInfo);
                var possibility = 4;
                //未解锁信息
                if (unlockInfo == null || 
                    Framework.SQLite3.DynamicData.GetInstance().ContainsItemTmp(InItems[i].ID))
                {
                    possibility = 1;
                } else if (unlockInfo.UnlockType == 2 && starCount >= unlockInfo.ActualNeedNum) {
                    possibility = 2;
                }
                else if (unlockInfo.Type == 1)
                {
                    possibility = 3;
                }
                possibleList.Add(possibility);
                possibleIndexList.Add(i);
            }

            // Lower scores come first, and items with equal scores keep their input order.
            InsertSort(possibleList, possibleIndexList);
            //按可能性进行排序
            for (var i = 0; i < InItems.Count; i++)
            {
                result.Add(InItems[possibleIndexList[i]]);
            }
            return result;
        }
    }
}
