/*
 * Three time kinds: Time 0 (the default), RealTime 1 and SyncTime 2.
 */
namespace Util
{
    public enum TimeType
    {
        Time = 0,
        RealTime = 1,
        SyncTime = 2,
    }
}
