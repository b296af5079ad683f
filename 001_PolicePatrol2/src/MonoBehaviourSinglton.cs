using UnityEngine;

/// <summary>
/// Base of the scene's single managers: Instance is the active object of type T, looked up the first
/// time it is read and again once that object has been destroyed. X.Instance and
/// MonoBehaviourSinglton&lt;X&gt;.Instance are the same value, and so are those of the bases below.
/// </summary>
public abstract class MonoBehaviourSinglton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            // A destroyed object compares equal to null, so it is replaced by a fresh look-up.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
