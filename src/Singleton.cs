using System;

/// <summary>
/// One plain (non-engine) object per type, made on the first read of Instance and kept for the
/// whole run. The base constructor publishes the object before the derived constructor's body
/// runs, so code reached from that body gets the same, still initialising object instead of
/// building a second one (GameState's constructor reaches Singleton&lt;GameState&gt;.Instance again
/// through GameDatas).
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                try
                {
                    T created = new T();
                    if (instance == null)
                    {
                        instance = created;
                    }
                }
                catch
                {
                    // A constructor that throws leaves no half-built object behind; the next read
                    // tries again.
                    instance = null;
                    throw;
                }
            }
            return instance;
        }
    }

    protected Singleton()
    {
        if (instance == null)
        {
            instance = this as T;
        }
    }
}
