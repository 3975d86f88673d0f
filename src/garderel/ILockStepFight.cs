/*
 * Drives a lock-step fight: it gathers player commands per step and processes each completed
 * LockStep, with stepId as the current step.
 */
using Net;

namespace garderel
{
    public interface ILockStepFight : IContextRunnable
    {
        IHelper helper { get; }
        int stepId { get; }

        void Process(LockStep curStep);
        void CollectStep(long playerId, object proto);
    }
}
