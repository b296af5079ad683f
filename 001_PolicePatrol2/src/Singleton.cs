using UnityEngine;

/// <summary>
/// A scene singleton found on first use, the same as MonoBehaviourSinglton.
/// </summary>
public abstract class Singleton<T> : MonoBehaviourSinglton<T> where T : MonoBehaviour
{
}
