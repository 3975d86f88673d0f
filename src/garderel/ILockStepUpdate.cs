/*
 * Sets out the lock-step tick and an extended form that also receives per-frame updates.
 */
namespace garderel
{
    public interface ILockStepUpdate
    {
        void OnLockStepUpdate(int deltaMs);
    }

    public interface IFrameUpdate : ILockStepUpdate
    {
        void FrameUpdate(int deltaMs);
    }
}
