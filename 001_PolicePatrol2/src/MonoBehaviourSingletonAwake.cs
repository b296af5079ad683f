using UnityEngine;

/// <summary>
/// A scene singleton that takes the Instance slot in Awake. Overrides call base.Awake().
/// </summary>
public abstract class MonoBehaviourSingletonAwake<T> : MonoBehaviourSinglton<T> where T : MonoBehaviour
{
    /// <summary>
    /// The one that has woken; no look-up before that.
    /// </summary>
    public static new T Instance
    {
        get { return instance; }
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }
}
