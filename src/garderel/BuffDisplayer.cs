using garderel.cfg;

namespace garderel
{
    /// <summary>
    /// Shows a unit's buffs: each displayed buff with an effect gets that effect on its socket of
    /// the unit's model while the buff lasts.
    /// </summary>
    public class BuffDisplayer : SocketEffects<effect>, IBuffListener
    {
        /// <summary>
        /// A buff marked not to display shows nothing.
        /// </summary>
        public void OnAdd(effect buff)
        {
            if (buff.display) Add(buff, buff.fx, buff.socket);
        }
    }
}
