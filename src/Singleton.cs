/*
 * Base class whose first built instance is stored in the static Instance for its T. Building a
 * second one throws, and Destroy clears the slot so a new one can be built.
 */
using System;

// 单例基类
public abstract class Singleton<T> where T : Singleton<T>
{
    public Singleton()
    {
        if (Instance == null)
        {
            Instance = (T)this;
        }
        else
        {
            throw new Exception("Can't be create twice!");
        }
    }

    public static T Instance { get; private set; }

    public static T Inst()
    {
        return Instance;
    }

    public void Destroy()
    {
        Instance = default(T);
    }
}
