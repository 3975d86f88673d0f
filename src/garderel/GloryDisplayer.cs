using garderel.cfg;

namespace garderel
{
    /// <summary>
    /// Shows a unit's auras: each aura with an effect gets that effect on its socket of the unit's
    /// model while the aura lasts.
    /// </summary>
    public class GloryDisplayer : SocketEffects<glory>, IGloryListener
    {
        public void OnAdd(glory aura)
        {
            Add(aura, aura.fx, aura.socket);
        }
    }
}
