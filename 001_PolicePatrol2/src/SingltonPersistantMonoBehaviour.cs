using UnityEngine;

/// <summary>
/// A singleton kept across scene loads. It holds the Instance slot while enabled and gives it up
/// when disabled, so the look-up then finds another active one or none.
/// </summary>
public abstract class SingltonPersistantMonoBehaviour<T> : MonoBehaviourSinglton<T> where T : MonoBehaviour
{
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
