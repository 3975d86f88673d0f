/*
 * Sets out the start, stop and lock-step tick calls that drive an AI loop.
 */
namespace garderel
{
    public interface IAIInterface
    {
        void Start();
        void Stop();
        void OnLockStepUpdate(int deltaMs);
    }
}
