#pragma warning disable 0219

/// <summary>
/// Allows one live instance per T. A second construction throws until Destroy clears Instance. The
/// check and the assignment are not synchronized.
/// </summary>
public abstract class CSingleton<T> where T:CSingleton<T>
{
    public CSingleton()
    {
        if (Instance == null)
        {
            Instance = (T)this;
        }
        else
        {
            throw new System.Exception("Can't be create twice!");
        }
    }
    public void Destroy()
    {
        Instance = default(T);
    }
	public static T Instance{get;private set;}
    public static T Inst()
    {
        return Instance;
    }
}
