/*
 * Sets out a projectile that moves by a fixed-point distance and tests for a hit on an AI object.
 */
namespace garderel
{
    public interface IBOW
    {
        void Fly(FEFixed d);
        bool Hit(FEDriveAIObj obj);
    }
}
