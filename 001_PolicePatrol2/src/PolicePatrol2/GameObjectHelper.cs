using UnityEngine;

namespace PolicePatrol2
{
    public static class GameObjectHelper
    {
        /// <summary>
        /// A copy of prefab under parent, placed at the parent's origin with no rotation.
        /// </summary>
        public static GameObject InstantiateLocal(GameObject prefab, Transform parent)
        {
            return InstantiateLocal(prefab, parent, Vector3.zero, Quaternion.identity);
        }

        public static GameObject InstantiateLocal(GameObject prefab, Transform parent, Vector3 localPosition, Vector3 localEulerAngles)
        {
            return InstantiateLocal(prefab, parent, localPosition, Quaternion.Euler(localEulerAngles));
        }

        /// <summary>
        /// A copy of prefab under parent, at the given local position and rotation. Its local
        /// scale is the prefab's.
        /// </summary>
        public static GameObject InstantiateLocal(GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation)
        {
            GameObject instance = Object.Instantiate(prefab, parent, false);
            instance.transform.localPosition = localPosition;
            instance.transform.localRotation = localRotation;
            return instance;
        }
    }
}
