using System.Collections.Generic;
using UnityEngine;

namespace PolicePatrol2.Core.Managers
{
    /// <summary>
    /// One part of the scene (the garage, the city, the objects of one game mode), found by its type.
    /// Its root holds the part's objects; its options (its sun, and whatever else goes with being the
    /// scene's current state) are on only while this part is the current state. The manager itself
    /// stays on an active object, so it can be found while its root is off.
    /// </summary>
    public class SceneRootManager : MonoBehaviour
    {
        public enum SceneRootEnum
        {
            Garage,
            InGame,
            Mission,
            FreeRide,
            TimeTrial
        }

        [SerializeField]
        private SceneRootEnum type;

        [SerializeField]
        private GameObject root;

        [SerializeField]
        private Light sceneLight;

        [Tooltip("On only while this part is the scene's current state")]
        [SerializeField]
        private GameObject[] options;

        private static readonly Dictionary<SceneRootEnum, SceneRootManager> instances = new Dictionary<SceneRootEnum, SceneRootManager>();
        private static SceneRootManager current;

        /// <summary>
        /// The part of that type; a destroyed one is looked up again.
        /// </summary>
        public static SceneRootManager GetInstance(SceneRootEnum type)
        {
            SceneRootManager found;
            if (!instances.TryGetValue(type, out found) || found == null)
            {
                foreach (SceneRootManager item in FindObjectsOfType<SceneRootManager>())
                {
                    instances[item.type] = item;
                }
                instances.TryGetValue(type, out found);
            }
            return found;
        }

        /// <summary>
        /// The part's sun, which the weather sets.
        /// </summary>
        public Light GetLight
        {
            get { return sceneLight; }
        }

        private void Awake()
        {
            instances[type] = this;
        }

        /// <summary>
        /// Shows or hides the part and makes it the current state, or gives the state back to the
        /// garage when the current part is hidden.
        /// </summary>
        public void SetActive(bool value)
        {
            root.SetActive(value);
            if (value)
            {
                SwtichToMyState();
            }
            else
            {
                SetOptions(false);
                if (current == this)
                {
                    current = null;
                    SceneRootManager garage = GetInstance(SceneRootEnum.Garage);
                    if (garage && garage != this)
                    {
                        garage.SwtichToMyState();
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the part's objects only; the current state stays as it is.
        /// </summary>
        public void SetActiveWithoutOption(bool value)
        {
            root.SetActive(value);
        }

        /// <summary>
        /// Makes this part the current state: the options of the part that had it go off, its own
        /// come on.
        /// </summary>
        public void SwtichToMyState()
        {
            if (current && current != this)
            {
                current.SetOptions(false);
            }
            current = this;
            SetOptions(true);
        }

        private void SetOptions(bool value)
        {
            if (sceneLight)
            {
                sceneLight.gameObject.SetActive(value);
            }
            for (int i = 0; i < options.Length; i++)
            {
                options[i].SetActive(value);
            }
        }
    }
}
