/*
 * Exercises the game's utility helpers through their calls with fixed inputs. Items are sorted by
 * unlock rank from StaticData items and saved owned counts. Emoji codes are expanded, and time,
 * countdown and date text is checked. Double-tap timing, number shortening reached by reflection
 * and the sprite cache follow. JSON wrapping of lists and dictionaries and the dictionary form of
 * save beans finish the checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.PeltaLor.utils;
using Assets.Scripts.Data.BeanMap;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The utility helpers (sorting, emoji, time and number text, double clicks, caches, JSON, beans), through their public calls.</summary>
    public class HelperTests : Play
    {
        static List<int> Sorted(int stars, params int[] ids)
        {
            // Maps each ID to its Item through StaticData, sorts at the given star count and
            // returns the IDs in their new order, so the expected lists read as plain IDs.
            return SortUtil.SortItems(ids.Select(id => StaticData.GetInstance().GetItemById(id)).ToList(), stars).Select(i => i.ID).ToList();
        }

        [Fact]
        public void ItemsSortByUnlockPossibilityKeepingTheInputOrderOnTies()
        {
            // 20500008: star unlock at 30 (rank 2 when reached, else 4); 20300001/2: Type 1 (rank 3);
            // 20000010: no unlock info (rank 1).
            Assert.Equal(new List<int> { 20000010, 20300002, 20300001, 20500008 }, Sorted(10, 20500008, 20300002, 20000010, 20300001));
            // At 30 stars the star unlock of 20500008 is reached, lifting it from rank 4 to rank
            // 2. The two rank-3 items stay in their input order, 20300002 then 20300001.
            Assert.Equal(new List<int> { 20000010, 20500008, 20300002, 20300001 }, Sorted(30, 20500008, 20300002, 20000010, 20300001));

            // An owned item ranks first with the items that have no unlock info.
            DynamicData.GetInstance().UpdateItemData(20300001, 1, false);
            // Saving one of 20300001 lifts it to rank 1. It follows 20000010 because 20000010 came
            // first in the input.
            Assert.Equal(new List<int> { 20000010, 20300001, 20300002, 20500008 }, Sorted(10, 20500008, 20300002, 20000010, 20300001));
        }

        [Fact]
        public void EmojiCodesOfFourOrFiveHexDigitsBecomeUtf16()
        {
            // Four- and five-digit codes are both replaced in place and the surrounding text is
            // kept. The expected text ends with a space after the last emoji.
            Assert.Equal("\U0001F600 hi \u263A \U0001F680 ", EmojiUtils.Convert2Utf16("U+1F600 hi U+263A U+1F680"));
        }

        [Fact]
        public void TimeStringsSplitDaysHoursMinutesAndSeconds()
        {
            // 90061 s is 1 day, 1 hour, 1 minute and 1 second (86400 + 3600 + 60 + 1). From a day
            // up GetCoolTimeStr drops the seconds; under an hour it shows MM:SS; in between the
            // hour is unpadded.
            Assert.Equal("1D:01H:01M", TimeUtil.GetCoolTimeStr(90061));
            Assert.Equal("1:02:05", TimeUtil.GetCoolTimeStr(3725));
            Assert.Equal("01:05", TimeUtil.GetCoolTimeStr(65));
            // GetCoolTimeStr2 folds days into hours, so 90061 reads 25 hours. ShowTimeMinute
            // likewise folds 3725 s into 62 minutes.
            Assert.Equal("25H:01M:01S", TimeUtil.GetCoolTimeStr2(90061));
            Assert.Equal("01M:05S", TimeUtil.GetCoolTimeStr2(65));
            Assert.Equal("25 : 01 : 01", UIUtil.ShowTimeHour(90061));
            Assert.Equal("62 : 05", UIUtil.ShowTimeMinute(3725));
        }

        [Fact]
        public void SameDayHoldsForNowAndLaterAndNotForYesterdayOrUnreadableText()
        {
            long now = TimeUtil.GetTimeStamp();
            // A later timestamp counts as the same day, even three days ahead. Text that is not a
            // number gives false rather than throwing.
            Assert.True(TimeUtil.IsSameDay(now.ToString()));
            Assert.True(TimeUtil.IsSameDay((now + 3 * 86400).ToString()));
            Assert.False(TimeUtil.IsSameDay((now - 86400).ToString()));
            Assert.False(TimeUtil.IsSameDay("soon"));
            // Converting a timestamp to a DateTime and back returns the same count of seconds.
            Assert.Equal(now, TimeUtil.GetTimeStampByDate(TimeUtil.ConvertLongToDateTime(now)));
        }

        [Fact]
        public void DateDiffCountsSecondsToTheDateAndSaysDoneOnceItPassed()
        {
            // Text that is not a date comes back unchanged; "Done" is also what a past date gives.
            Assert.Equal("Done", UIUtil.GetDateDiff("Done"));
            Assert.Equal("Done", UIUtil.GetDateDiff(DateTime.Now.AddMinutes(-1).ToString()));
            // An hour ahead is 3600 s. The range allows for the fraction of a second dropped by
            // the date text and for the time spent in the call.
            Assert.InRange(long.Parse(UIUtil.GetDateDiff(DateTime.Now.AddHours(1).ToString())), 3598, 3600);
        }

        [Fact]
        public void ASecondTapInsideTheLimitIsADoubleClickAndTheWindowStaysOnTheFirstTap()
        {
            // The call with 0 is false. The next two calls are both true, so the second true tap
            // does not restart the window, and a later call with 0 is false again.
            Assert.False(ClickUtils.IsDoubleClick(0));
            Assert.True(ClickUtils.IsDoubleClick());
            Assert.True(ClickUtils.IsDoubleClick());
            Assert.False(ClickUtils.IsDoubleClick(0));
        }

        /// <summary>StringUtil is internal to the game: its two calls through reflection.</summary>
        static string Shorten(object num)
        {
            // GetMethod picks the ProcessNumOver3 overload that matches the argument's runtime
            // type, so ints and strings reach their own overloads. The null target fits a static
            // method.
            return (string)typeof(SortUtil).Assembly.GetType("Assets.Scripts.Utils.StringUtil").GetMethod("ProcessNumOver3", new[] { num.GetType() }).Invoke(null, new[] { num });
        }

        [Fact]
        public void NumbersFromAThousandOnAreShortenedWithK()
        {
            Assert.Equal("999", Shorten(999));
            // The expected text is built from a float the same way, so both sides use the current
            // culture's decimal separator. Text that is not a number is returned as given.
            Assert.Equal(1.5f + "k", Shorten("1500"));
            Assert.Equal(1.234f + "k", Shorten(1234));
            Assert.Equal("lots", Shorten("lots"));
        }

        [Fact]
        public void TheSpriteCacheAnswersTheLoadedSpriteForAPath()
        {
            Sprite sprite = SpriteCache.Instance().GetSprite("Texture/UI/btn_level_y");
            Assert.NotNull(sprite);
            Assert.Same(Resources.Load<Sprite>("Texture/UI/btn_level_y"), sprite);
            // The second request returns the same object, which is also the one Resources.Load
            // gives.
            Assert.Same(sprite, SpriteCache.Instance().GetSprite("Texture/UI/btn_level_y"));
        }

        [Fact]
        public void ADictionaryGoesThroughJsonAsTwoListsAndComesBack()
        {
            var map = new Dictionary<string, string> { { "a", "1" }, { "b", "2" } };
            // The dictionary must compare equal after the round trip. Serialization<int> does the
            // same for a plain list and keeps the order 3, 4.
            string json = JsonUtility.ToJson(new Serialization<string, string>(map));
            Assert.Equal(map, JsonUtility.FromJson<Serialization<string, string>>(json).ToDictionary());
            Assert.Equal(new List<int> { 3, 4 }, JsonUtility.FromJson<Serialization<int>>(JsonUtility.ToJson(new Serialization<int>(new List<int> { 3, 4 }))).ToList());
        }

        [Fact]
        public void BeansGiveTheirFieldsAsADictionaryLeavingSomeOut()
        {
            var mail = new Assets.Scripts.Bean.EmailMap { Name = "n", Start = "s", End = "e", Platform = "p" };
            // The keys are sorted ordinally. Start, End and Platform, though set above, are not
            // among them.
            Assert.Equal(new[] { "Description", "ItemID", "ItemNum", "Name", "ReceiveTime", "SendTime", "Type", "Uid" }, mail.ToDictionary().Keys.OrderBy(k => k, StringComparer.Ordinal));
            var score = new Assets.Scripts.Bean.UserScore { Uid = "u1", Level = 3, Score = 9 };
            Assert.False(score.ToDictionary().ContainsKey("LevelUid"));
            // LevelUid joins Uid, Level and "scr" with underscores and is kept out of the
            // dictionary.
            Assert.Equal("u1_3_scr", score.LevelUid);
        }
    }
}
