/*
 * Declares a single yes-or-no check for callers to test before they act.
 */
namespace BehaviorTree
{
    public interface ICondition
    {
        bool Check();
    }
}
