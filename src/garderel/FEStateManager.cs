/*
 * Defers state switches. ChangeState only records the new state, and the next Update ticks the
 * current state (only for a positive delta), leaves it, enters the pending one and fires onChange.
 * If ChangeState is called twice before Update, only the second state is kept, and the first is
 * never entered.
 */
using Util;

namespace garderel
{
    public class FEStateManager    {
        private IFEState curState;
        private IFEState newState;

        public ParamActions onChange = new ParamActions();

        public T ChangeState<T>() where T: IFEState, new()
        {
            return (T)(newState = new T());
        }
        public void Update(int deltaMs)
        {
            if (curState != null) {
                if (deltaMs > 0) curState.Update(deltaMs);
            }

            if (newState != null) {
                if (curState !=null) {
                    curState.Leave();
                }
                curState = newState;
                newState = null;
                if(curState != null) {
                    curState.Enter();
                }
                onChange.Fire();
            }
        }

        public IFEState GetState()
        {
            return curState;
        }
    }
}
