/*
 * Sets out a movement path that reports its kind and advances by elapsed milliseconds.
 */
namespace garderel
{
    public enum PathType
    {
        Unknown,
        PathDef,
    }

    public interface IMovePath
    {
        PathType type { get; }
        void Update(int deltaMs);
    }
}
