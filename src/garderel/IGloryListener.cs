/*
 * Receives notice when glory buffs are cleared, added or removed.
 */
using garderel.cfg;

namespace garderel
{
    public interface IGloryListener
    {
        void OnClear();
        void OnAdd(glory buff);
        void OnRmv(glory buff);
    }
}
