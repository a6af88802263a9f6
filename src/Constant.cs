/// <summary>
/// Holds a fixed reset interval and a shared, mutable total width.
/// </summary>
public class Constant {
    public const float RESET_TIME = 0.1f;
    public static float total_width;
}
