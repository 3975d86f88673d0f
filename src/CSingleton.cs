#pragma warning disable 0219

/// <summary>
/// Allows one live instance per T. A second construction throws until Destroy clears Instance. The
/// check and the assignment are not synchronized. The instance is Singleton&lt;T&gt;'s, so both names
/// reach the same one.
/// </summary>
public abstract class CSingleton<T> : Singleton<T> where T:CSingleton<T>
{
}
