using UnityEngine;

/// <summary>
/// A scene singleton that takes the Instance slot in Awake. Overrides call base.Awake().
/// </summary>
public abstract class MonoBehaviourSingletonAwake<T> : MonoBehaviourSinglton<T> where T : MonoBehaviour
{
    protected virtual void Awake()
    {
        instance = this as T;
    }
}
