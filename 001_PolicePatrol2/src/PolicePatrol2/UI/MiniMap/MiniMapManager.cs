using UnityEngine;

namespace PolicePatrol2.UI.MiniMap
{
    /// <summary>
    /// The HUD's map: a camera looking down on the player from HeightSettings.valueNow, drawn into
    /// the map panel, which ChangeMapSize switches between the corner and the full screen. The
    /// corner map turns with the car; with GPSstate (the full map) it stays north-up.
    /// </summary>
    public class MiniMapManager : MonoBehaviourSinglton<MiniMapManager>
    {
        /// <summary>
        /// The camera height (the zoom), kept between min and max.
        /// </summary>
        [System.Serializable]
        public class HeightSettingsClass
        {
            public float min = 100;
            public float max = 1000;
            public float defaultValue = 300;
            /// <summary>
            /// Height change of one zoom button press.
            /// </summary>
            public float step = 100;
            [HideInInspector]
            public float valueNow = 300;

            public void SetDefault()
            {
                valueNow = defaultValue;
            }

            public void SetMax()
            {
                valueNow = max;
            }

            public void SetZoom(int value)
            {
                valueNow = Mathf.Clamp(value, min, max);
            }
        }

        public HeightSettingsClass HeightSettings;

        [HideInInspector]
        public bool GPSstate;

        [SerializeField]
        private Camera mapCamera;

        /// <summary>
        /// The panel that shows the map camera.
        /// </summary>
        [SerializeField]
        private RectTransform mapRect;

        [SerializeField]
        private Vector2 miniSize = new Vector2(300, 300);

        [SerializeField]
        private Vector2 fullSize = new Vector2(1920, 1080);

        private void Awake()
        {
            HeightSettings.SetDefault();
        }

        /// <summary>
        /// True raises the camera one step (zoom out), false lowers it (zoom in).
        /// </summary>
        public void ChangeHeight(bool up)
        {
            HeightSettings.valueNow = Mathf.Clamp(HeightSettings.valueNow + (up ? HeightSettings.step : -HeightSettings.step), HeightSettings.min, HeightSettings.max);
        }

        /// <summary>
        /// Shows or hides the map.
        /// </summary>
        public void ChangeState(bool value)
        {
            mapRect.gameObject.SetActive(value);
            mapCamera.enabled = value;
        }

        /// <summary>
        /// True fills the screen with the map, false puts it back in the corner.
        /// </summary>
        public void ChangeMapSize(bool fullScreen)
        {
            mapRect.sizeDelta = fullScreen ? fullSize : miniSize;
        }

        private void LateUpdate()
        {
            if (!VehicleCarPlayerManager.Instance)
            {
                return;
            }
            Transform player = VehicleCarPlayerManager.Instance.transform;
            mapCamera.transform.position = player.position + Vector3.up * HeightSettings.valueNow;
            mapCamera.transform.rotation = Quaternion.Euler(90, GPSstate ? 0 : player.eulerAngles.y, 0);
        }
    }
}
