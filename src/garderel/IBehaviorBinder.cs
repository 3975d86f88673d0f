/*
 * Attaches behavior to an AI-driven actor through a single bind call.
 */
namespace garderel
{
    public interface IBehaviorBinder
    {
        void Bind(FEDriveAIObj actor);
    }
}
