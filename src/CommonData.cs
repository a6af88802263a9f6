/// <summary>
/// Global game settings. Constants cover the heart cap and cooldown, the ad gold reward, key names
/// and camera map bounds. Static fields for planet index, delta time and level-result flags can be
/// changed by any code, and delta_time starts at -1.
/// </summary>
public class CommonData
{
    public const string POWER = "Heart";
    public const int HEART_MAX = 5;
    public const int HEART_COOLING_TIME = 10;
    public const int AD_REWARD_GOLD = 15;
    public const string AIM_TIME = "AimTime";

    public static int planet_index;
    public static float delta_time = -1f;

    public static bool open_new_planet = false;

    public static bool is_success_level = false;

    public static bool is_success_continue = false;

    public const float CAMERA_MAP_BEGIN = -58f;
    public const float CAMERA_MAP_END = 6268f;

    public const float CAMERA_MID_MAP_BEGIN = 823f;
    public const float CAMERA_MID_MAP_END = 4582f;

    public const float CAMERA_MAP_ADJUST = 160f;

}
