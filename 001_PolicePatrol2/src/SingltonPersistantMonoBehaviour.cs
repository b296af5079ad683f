using UnityEngine;

/// <summary>
/// A singleton kept across scene loads. It holds the Instance slot while enabled and gives it up
/// when disabled.
/// </summary>
public abstract class SingltonPersistantMonoBehaviour<T> : MonoBehaviourSinglton<T> where T : MonoBehaviour
{
    /// <summary>
    /// Only the enabled one that took the slot; no look-up, so a subclass can hold it back until it is ready.
    /// </summary>
    public static new T Instance
    {
        get { return instance; }
    }

    protected virtual void OnEnable()
    {
        instance = this as T;
        DontDestroyOnLoad(gameObject);
    }

    protected virtual void OnDisable()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
