// How a shop card is paid for: with coins, an in-app purchase, or a rewarded video.
public enum GoodsType
{
    /// <summary>
    /// Stored as 0, 1, 2 in this order, so reordering changes serialized values.
    /// </summary>
    DEFAULT,
    INNAP,
    REWARDED_VIDEO
}
