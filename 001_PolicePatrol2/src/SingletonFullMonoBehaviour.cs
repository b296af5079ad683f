using UnityEngine;

/// <summary>
/// A strict singleton: the first one awake holds the Instance slot and any later copy destroys
/// its own object. Overrides of Awake call base.Awake() first.
/// </summary>
public abstract class SingletonFullMonoBehaviour<T> : MonoBehaviourSinglton<T> where T : MonoBehaviour
{
    protected virtual void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this as T;
    }
}
