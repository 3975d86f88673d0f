/*
 * Sets out a state that is entered, updated each tick in milliseconds and then left.
 */
namespace garderel
{
    public interface IFEState
    {
        void Enter();
        void Leave();
        void Update(int deltaMs);
    }
}
