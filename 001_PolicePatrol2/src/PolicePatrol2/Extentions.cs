using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PolicePatrol2
{
    public static class Extentions
    {
        /// <summary>
        /// Makes action the button's only click listener.
        /// </summary>
        public static void SetListener(this Button button, UnityAction action)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(action);
        }

        /// <summary>
        /// Where a world point appears on a canvas, in the canvas's own units measured from its
        /// centre. It is outside the canvas when beyond half the canvas size.
        /// </summary>
        public static Vector2 WorldToCanvasPoint(this Camera camera, Vector3 worldPosition, RectTransform canvas)
        {
            Vector3 viewport = camera.WorldToViewportPoint(worldPosition);
            return new Vector2((viewport.x - 0.5f) * canvas.sizeDelta.x, (viewport.y - 0.5f) * canvas.sizeDelta.y);
        }

        public static T AddOrGetComponent<T>(this Component component) where T : Component
        {
            T found = component.GetComponent<T>();
            return found ? found : component.gameObject.AddComponent<T>();
        }
    }
}
