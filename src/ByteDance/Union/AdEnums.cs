/*
 * Ad orientation and slot kinds with explicit numbers; AdSlotType runs from 0 to 7 in declared
 * order.
 */
namespace ByteDance.Union
{
    public enum AdOrientation
    {
        Vertical = 0,
        Horizontal = 1,
    }

    public enum AdSlotType
    {
        Banner = 0,
        InteractionAd = 1,
        Splash = 2,
        CachedSplash = 3,
        Feed = 4,
        RewardVideo = 5,
        FullScreenVideo = 6,
        DrawFeed = 7,
    }
}
