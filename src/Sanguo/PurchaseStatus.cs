/*
 * Progress of a purchase and of its verification; both start at Doing 0, and only a purchase can
 * be Cancelled.
 */
namespace Sanguo
{
    public enum PurchaseStatus
    {
        Doing = 0,
        Succeed = 1,
        Failed = 2,
        Cancelled = 3,
    }

    public enum VerifyStatus
    {
        Doing = 0,
        Succeed = 1,
        Failed = 2,
    }
}
