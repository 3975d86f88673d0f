/*
 * Runs a deferred action for the attacker that owns it.
 */
namespace garderel
{
    public interface IDelayCall
    {
        void Call(IAttacker owner);
    }
}
