/// <summary>
/// How often a resource is asked for; ResourcesPools keeps what is asked for repeatedly.
/// </summary>
public enum UsageCount
{
    repeatedly,
}
