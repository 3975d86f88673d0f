/*
 * Forwards Done to the sweeper given at construction by calling its SweepDone.
 */
using Util;

namespace garderel
{
    public class ModeSwitcher
    {
        IAfterSweep sweeper;
        public ModeSwitcher(IAfterSweep sweeper)
        {
            this.sweeper = sweeper;
        }
        public void Done()
        {
            sweeper.SweepDone();
        }

    }
}
