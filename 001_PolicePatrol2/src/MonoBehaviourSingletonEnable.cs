using UnityEngine;

/// <summary>
/// A scene singleton that takes the Instance slot whenever it is enabled.
/// </summary>
public abstract class MonoBehaviourSingletonEnable<T> : MonoBehaviourSinglton<T> where T : MonoBehaviour
{
    protected virtual void OnEnable()
    {
        instance = this as T;
    }
}
