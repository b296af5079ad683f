using UnityEngine;

namespace PolicePatrol2.UI.MiniMap
{
    /// <summary>
    /// Puts an object on the map: its icon (a marker the map camera sees) is shown while this
    /// component is enabled and follows the object's position and heading.
    /// </summary>
    public class MiniMapItemController : MonoBehaviour
    {
        [SerializeField]
        private Transform icon;

        /// <summary>
        /// How far above the object the icon floats.
        /// </summary>
        [SerializeField]
        private float height = 20;

        private void OnEnable()
        {
            if (icon)
            {
                icon.gameObject.SetActive(true);
            }
        }

        private void OnDisable()
        {
            if (icon)
            {
                icon.gameObject.SetActive(false);
            }
        }

        private void LateUpdate()
        {
            if (icon)
            {
                icon.SetPositionAndRotation(transform.position + Vector3.up * height, Quaternion.Euler(90, transform.eulerAngles.y, 0));
            }
        }
    }
}
