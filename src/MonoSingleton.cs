using UnityEngine;

/// <summary>
/// 单例组件基类: Instance is the scene's object of that type, even an inactive one, else a new
/// GameObject with it. Init runs once before first use, UnInit when the object is destroyed.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance;
    private bool isInit;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>(true);
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            instance.InitOnce();
            return instance;
        }
    }

    private void InitOnce()
    {
        if (!isInit)
        {
            isInit = true;
            Init();
        }
    }

    private void Awake()
    {
        InitOnce();
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
        UnInit();
    }

    protected abstract void Init();

    protected abstract void UnInit();
}
