using UnityEngine;

/// <summary>
/// A strict singleton (see SingletonFullMonoBehaviour) that is also kept across scene loads.
/// </summary>
public abstract class MonoBehaviourSingltonPersistantFull<T> : SingletonFullMonoBehaviour<T> where T : MonoBehaviour
{
    protected override void Awake()
    {
        base.Awake();
        if (instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
