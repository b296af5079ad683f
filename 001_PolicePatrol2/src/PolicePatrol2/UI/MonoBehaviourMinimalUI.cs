using UnityEngine;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// A popup-like panel shown by activating its own object and hidden by deactivating it. It
    /// starts hidden.
    /// </summary>
    public abstract class MonoBehaviourMinimalUI : MonoBehaviour
    {
        [HideInInspector]
        public bool show;

        protected virtual void Awake()
        {
            if (!show)
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void Show()
        {
            show = true;
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            show = false;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A panel of type T. Instance is found on first use, hidden panels included, and again once
    /// the panel has been destroyed.
    /// </summary>
    public abstract class MonoBehaviourMinimalUI<T> : MonoBehaviourMinimalUI where T : MonoBehaviourMinimalUI<T>
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>(true);
                }
                return instance;
            }
        }
    }
}
