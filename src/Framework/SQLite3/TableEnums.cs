namespace Framework.SQLite3
{
    // Column keys for SQLite3Handle's key selects. A member's name is the column name and its
    // value the column's Sync index. Only the columns that are looked up are listed.

    public enum HighscoreEnum { stage_id = 1 }

    public enum ItemDataEnum { itemID = 1 }

    public enum FriendDataEnum { fb_id = 1, gs_id = 2 }

    public enum FriendAllEnum { fb_id = 1 }

    public enum FestivalEnum { ID = 0, IsFinish = 3 }

    public enum MileStoneDataEnum { UnlockLevel = 1 }

    public enum PlayerInfoEnum { Gold = 10 }

    public enum ItemEnum { ID = 0 }

    public enum AchievementEnum { Type = 1 }

    public enum LevelEnum { ID = 0 }

    public enum ChristmasEventEnum { Planet = 1, ToolID = 2, RewardType = 7 }

    public enum AdvertisingRuleEnum { ID = 0 }

    public enum MileStoneEnum { UnlockLevel = 1 }
}
