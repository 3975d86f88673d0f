/*
 * Receives notice when buff effects are cleared, added or removed.
 */
using garderel.cfg;

namespace garderel
{
    public interface IBuffListener
    {
        void OnClear();
        void OnAdd(effect buff);
        void OnRmv(effect buff);
    }
}
