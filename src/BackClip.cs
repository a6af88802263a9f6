/// <summary>
/// Clips of the rabbit that keeps the backup card.
/// </summary>
public enum BackClip
{
    RabbitAppear,
    RabbitGet,
    RabbitLose,
}
