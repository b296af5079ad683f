/*
 * Drives scene weather, the sky and graphics quality through one scene-wide instance. A weather
 * value is looked up in DatabaseManager. Its ambient and fog colours, fog range, directional
 * light, sky tint and post-process settings are then either set at once (SetWeather, ResetWeather)
 * or tweened over a duration (SetWeatherLerp), which then reapplies the weather in full. When
 * dynamic weather is on, Update steps through weathersSenario each time the current state's
 * duration has passed. Each applied weather may roll a chance of rain or snow particles and
 * texture changes, and sets the player vehicle's lights and isNight by weather type.
 * QualitySetting applies clip distance, sky scale, post-processing and per-object LOD from the
 * saved profile.
 */
using PolicePatrol2.Core.Managers.SpecialWeather;
using PolicePatrol2.UI;
using SleekRender;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PolicePatrol2.Core.Managers
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Awake sets this to the first instance. The static QualitySetting dereferences it, so it
        /// must not run before any Awake has assigned it.
        /// </summary>
        public static GameManager Instance { get; private set; }
        #region Variables

        /// <summary>
        /// Passed to TimeManager.SetSlowMotionValue in Start.
        /// </summary>
        [SerializeField] private float slowMotionValue = 0.02f;

        /// <summary>
        /// Static flag written by SetVehicleLight. It is true for the night, dusk, cold and foggy
        /// cases and false in the default case. ColdSnowy leaves it as it was.
        /// </summary>
        public static bool isNight;
        /// <summary>
        /// Set to Snow or Rain when CheckSpecialWeather's roll succeeds and starts that root, and
        /// to Normal when the roll fails. It stays unchanged when the roll succeeds but the chosen
        /// root is still active.
        /// </summary>
        public static WeatherEnum specialweatherType;

        [Separator("Special Weather")]
        public SpecialWeatherManager rainPrefab;
        /// <summary>
        /// Scene copy of rainPrefab, made in Start under this object and kept inactive until
        /// CheckSpecialWeather turns it on.
        /// </summary>
        private SpecialWeatherManager rainRoot;

        public SpecialWeatherManager snowPrefab;
        private SpecialWeatherManager snowRoot;
        /// <summary>
        /// Seconds the snow blend takes to fade out when SetVehicleLight reaches its default case.
        /// </summary>
        private int fadeOutSnowTime = 40;
        /// <summary>
        /// Position in weathersSenario of the current dynamic weather. NextWeather advances it and
        /// SetDynamicWeather re-syncs it.
        /// </summary>
        private int weatherIndex = 0;

        #region QUALITY SETTING
        [Space(5)]
        [SerializeField] private NightMaterial[] nightMaterials;
        [Space(5)]
        [SerializeField] private SpecialWeatherMaterial[] rainMaterials;
        [SerializeField] private SpecialWeatherMaterial[] snowMaterials;

        /// <summary>
        /// QualityController objects that ObjectListSetQuality and TurnOnLight iterate, skipping
        /// null or destroyed entries. This class only reads the list.
        /// </summary>
        [HideInInspector] public List<QualityController> ObjectsList = new List<QualityController>();
        #endregion

        [Separator("Weather Variable")]
        public DatabaseManager.WeatherEnum[] weathersSenario;
        /// <summary>
        /// Seconds each dynamic weather state lasts before the next change, unless a special
        /// weather sets its own positive newWeatherStateDuration.
        /// </summary>
        public int weatherStateDuration = 90;
        /// <summary>
        /// Seconds each tween in SetWeatherLerp takes, and the delay before its closing SetWeather
        /// call.
        /// </summary>
        public int weatherChangingDuration = 30;
        /// <summary>
        /// The wait Update actually uses. It starts as weatherStateDuration and changes only when a
        /// special weather roll succeeds. For example, an override of 120 makes the next change
        /// wait 120 seconds, while 0 falls back to weatherStateDuration. A failed roll keeps the
        /// last value.
        /// </summary>
        private int newWeatherStateDuration;

        // Dynamic weather
        [HideInInspector] public bool dynamicWeather;
        /// <summary>
        /// Last weather applied or chosen. NextWeather sets it before the tween starts, and
        /// SetWeatherLerp's end action reapplies it through SetWeather.
        /// </summary>
        private DatabaseManager.WeatherEnum currentWeather;

        /// <summary>
        /// SleekRenderSettings object created in Start. Under dynamic weather the camera points at
        /// it and tweens write into it, with each weather's own PostProcessSetting used only as the
        /// source or target values.
        /// </summary>
        private SleekRenderSettings sleekTemp;

        /// <summary>
        /// Directional light of the chosen SceneRootManager instance. SetWeather and ResetWeather
        /// refresh it, and SetWeatherLerp tweens whatever it last held.
        /// </summary>
        private Light sceneLight;
        private float weatherTimer;
        /// <summary>
        /// Front real light intensity read from the player vehicle; -1 means it has not been
        /// captured yet, and SetWeather retries while it is negative. Night cases scale it: a
        /// captured 3 becomes 1.5 for Dusk and 0.75 for FoggyDust.
        /// </summary>
        private float initCarLightIntensity = -1;

        #region Sky & Camera
        [Separator(" Sky & Camera")]
        public Transform skyboxRootPrefab;
        /// <summary>
        /// Instantiated sky root. Update keeps it under the player on x and z at height 0, and
        /// SetSkyScale sizes it.
        /// </summary>
        private Transform skyRoot;

        public Material skyMaterial;
        /// <summary>
        /// Far clip distances per quality level. SetSkyScale uses 0.9 times the same value, so 450
        /// gives a sky scale of 405.
        /// </summary>
        public static int cameraFarcclipLow = 300;
        public static int cameraFarcclipNormal = 450;
        public static int cameraFarcclipHigh = 700;

        /// <summary>
        /// Cached player vehicle transform, looked up lazily in Update because Start does not wait
        /// for the vehicle to exist.
        /// </summary>
        private Transform playerTransform;
        #endregion

        #endregion

        #region Unity Method

        /// <summary>
        /// Keeps the first GameManager and destroys the GameObject of any later one before it can
        /// overwrite Instance.
        /// </summary>
        private void Awake() {
            if (Instance) {
                Destroy(gameObject);
                return;
            }

            Instance = this;
        }

        /// <summary>
        /// Builds the sky, rain and snow roots as children before QualitySetting runs, because
        /// QualitySetting may call SetSkyScale on skyRoot and the weather methods expect both
        /// particle roots.
        /// </summary>
        private void Start() {
            skyRoot = Instantiate(skyboxRootPrefab, Vector3.zero, Quaternion.identity, this.transform);
            // Scale used until quality is applied: 1000 gives 900 on each axis.
            SetSkyScale(1000);

            rainRoot = Instantiate(rainPrefab, Vector3.zero, Quaternion.identity, this.transform);
            rainRoot.gameObject.SetActive(false);

            snowRoot = Instantiate(snowPrefab, Vector3.zero, Quaternion.identity, this.transform);
            snowRoot.gameObject.SetActive(false);

            // Built in code rather than loaded; SetSleekTemp copies values into it.
            sleekTemp = new SleekRenderSettings { name = "SleeK Temp" };

            TimeManager.SetSlowMotionValue(slowMotionValue);
            newWeatherStateDuration = weatherStateDuration;

            QualitySetting();
            // Captures the vehicle's front light intensity if the vehicle already exists.
            // Otherwise SetWeather tries again later.
            SetInitVehicleLightIntensity();

            // Starts the first snow material with no snow blend.
            snowMaterials[0].material.SetFloat("_Blend", 0);
        }


        private void Update() {
            // Both the saved option and the dynamicWeather flag must be on. With weatherTimer at
            // 10 and a wait of 90, the change fires on the first frame after Time.time passes 100.
            if (DatabaseManager.Instance.CurrencyData.GetDynamicWeather) {
                if (dynamicWeather && weatherTimer + newWeatherStateDuration < Time.time) {
                    SetWeatherLerp(NextWeather(), weatherChangingDuration);
                    // Reset when the tween starts, so the next wait counts from the start of the
                    // transition and includes its weatherChangingDuration seconds.
                    weatherTimer = Time.time;
                }
            }

            // The frame that first finds the player returns early, so the sky follows it from the
            // next frame.
            if (!playerTransform)
                if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance) {
                    playerTransform = SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.transform;
                    return;
                }

            if (skyRoot && playerTransform) {
                // Only x and z follow the player, so the sky stays at ground level.
                skyRoot.position = new Vector3(playerTransform.position.x, 0, playerTransform.position.z);
            }
        }
        #endregion

        #region Utility Methods

        /// <summary>
        /// True only when a BaseController exists and its menu root is inactive.
        /// </summary>
        public static bool inGame {
            get {
                return MonoBehaviourSingletonEnable<BaseController>.Instance && !MonoBehaviourSingletonEnable<BaseController>.Instance.MenuRoot.activeSelf;
            }
        }

        // Update the Weather with Dynamic option
        public void SetDynamicWeather(DatabaseManager.WeatherEnum weather, SceneRootManager.SceneRootEnum sceneRootState = SceneRootManager.SceneRootEnum.InGame, Camera cam = null, bool Dynamic = false) {
            // Set before SetWeather because SetWeather reads dynamicWeather to choose between the
            // weather's own post-process asset and sleekTemp.
            dynamicWeather = Dynamic;
            SetWeather(weather, sceneRootState, cam);
            // Restarts the dynamic clock from now.
            weatherTimer = Time.time;

            // Finds the weather's position so NextWeather continues from it. If the weather
            // appears more than once the last match wins; if it is absent, weatherIndex keeps its
            // old value.
            if (Dynamic)
                for (int i = 0; i < weathersSenario.Length; i++)
                    if (weather == weathersSenario[i])
                        weatherIndex = i;
        }

        // Update the Weather
        private void SetWeather(DatabaseManager.WeatherEnum weather, SceneRootManager.SceneRootEnum sceneRootState = SceneRootManager.SceneRootEnum.InGame, Camera cam = null) {
            // Falls back to the main camera. The camera is expected to carry a
            // SleekRenderPostProcess component, which is read further down.
            if (!cam)
                cam = Camera.main;

            // Weather record DatabaseManager returns for this value; every field applied below
            // comes from it.
            var weatherClass = DatabaseManager.Instance.GetWheather(weather);

            currentWeather = weather;

            RenderSettings.ambientLight = weatherClass.ambientColor;
            RenderSettings.fogColor = weatherClass.fogColor;
            RenderSettings.fogStartDistance = weatherClass.fogRange.x;
            RenderSettings.fogEndDistance = weatherClass.fogRange.y;

            // The light comes from the root chosen by sceneRootState, so the same weather can be
            // applied to in-game or other scene roots.
            sceneLight = SceneRootManager.GetInstance(sceneRootState).GetLight;
            if (sceneLight) {
                sceneLight.transform.localEulerAngles = weatherClass.directionalAngle;
                sceneLight.color = weatherClass.directionalColor;
                sceneLight.intensity = weatherClass.directionalIntensity;
            }

            if (skyMaterial)
                skyMaterial.SetColor("_Color", weatherClass.SkyboxColor);

            // Post-process settings are replaced only when the camera already has settings
            // assigned.
            if (cam.GetComponent<SleekRenderPostProcess>().settings) {
                var postProcess = cam.GetComponent<SleekRenderPostProcess>();

                // Static weather points the camera straight at the weather's settings. Dynamic
                // weather copies them into sleekTemp so that later tweens act on that copy.
                if (!dynamicWeather) {
                    postProcess.settings = weatherClass.PostProcessSetting;
                }
                else {
                    SetSleekTemp(weatherClass.PostProcessSetting);
                    postProcess.settings = sleekTemp;
                }
            }

            // Vehicle lights are skipped for Garage. Otherwise the intensity is captured first if
            // it is still unset, because the night cases scale it.
            if (weatherClass.type != DatabaseManager.WeatherEnum.Garage) {
                if (initCarLightIntensity < 0)
                    SetInitVehicleLightIntensity();
                SetVehicleLight(currentWeather);
            }

            // Runs last so that a rain or snow roll can move fog end and re-run SetVehicleLight
            // after the base values above.
            CheckSpecialWeather(weatherClass);
        }

        // update weather With tween 
        private void SetWeatherLerp(DatabaseManager.WeatherEnum weatherEnum, int changeDuration, Camera cam = null) {
            // Starts tweens from the current scene values toward the target weather over
            // changeDuration, then schedules SetWeather, which applies the weather exactly and
            // rolls for special weather.
            if (!cam)
                cam = Camera.main;

            // Linear scan of WeatherData. Every entry whose type matches starts its own set of
            // tweens, so each type should appear once.
            for (int i = 0; i < DatabaseManager.Instance.WeatherData.Length; i++) {
                if (DatabaseManager.Instance.WeatherData[i].type == weatherEnum) {
                    var weatherClass = DatabaseManager.Instance.WeatherData[i];

                    // From Current Time
                    // tween ambient lingt color
                    Tween.LerpTo(value => RenderSettings.ambientLight = value, RenderSettings.ambientLight, weatherClass.ambientColor, changeDuration);
                    // tween fog color
                    Tween.LerpTo(value => RenderSettings.fogColor = value, RenderSettings.fogColor, weatherClass.fogColor, changeDuration);
                    // tween fog range from 
                    Tween.LerpTo(value => RenderSettings.fogStartDistance = value, RenderSettings.fogStartDistance, weatherClass.fogRange.x, changeDuration);
                    Tween.LerpTo(value => RenderSettings.fogEndDistance = value, RenderSettings.fogEndDistance, weatherClass.fogRange.y, changeDuration);

                    // tween skybox color
                    if (skyMaterial)
                        Tween.LerpTo(value => skyMaterial.SetColor("_Color", value), skyMaterial.GetColor("_Color"), weatherClass.SkyboxColor, changeDuration);

                    // Uses the light found by the last SetWeather or ResetWeather call; if none
                    // was found, the light is not tweened.
                    if (sceneLight) {
                        Tween.RotateToLerp(sceneLight.transform, weatherClass.directionalAngle, changeDuration);
                        Tween.LerpTo(value => sceneLight.color = value, sceneLight.color, weatherClass.directionalColor, changeDuration);
                        Tween.LerpTo(value => sceneLight.intensity = value, sceneLight.intensity, weatherClass.directionalIntensity, changeDuration);
                    }

                    // tween post process setting
                    Tween.SleekRendrerSettingLerpTo(sleekTemp, weatherClass.PostProcessSetting, changeDuration);

                    // Change to actual weather
                    Tween.LerpToEndAction(() => {
                        // Reapplies currentWeather, which NextWeather set to this target, using
                        // the in-game root and the main camera.
                        SetWeather(currentWeather);
                    }, changeDuration);
                }
            }
        }

        // Toset the weather To neutral somthing like garage
        public void ResetWeather(SceneRootManager.SceneRootEnum sceneRootState = SceneRootManager.SceneRootEnum.InGame, Camera cam = null) {
            // Applies the Garage entry much as SetWeather does, then force-stops rain and snow and
            // clears the snow blend. It leaves dynamicWeather, currentWeather and the vehicle
            // lights unchanged.
            if (!cam)
                cam = Camera.main;

            var weatherClass = DatabaseManager.Instance.GetWheather(DatabaseManager.WeatherEnum.Garage);

            RenderSettings.ambientLight = weatherClass.ambientColor;
            RenderSettings.fogColor = weatherClass.fogColor;
            RenderSettings.fogStartDistance = weatherClass.fogRange.x;
            RenderSettings.fogEndDistance = weatherClass.fogRange.y;

            sceneLight = SceneRootManager.GetInstance(sceneRootState).GetLight;
            if (sceneLight) {
                sceneLight.transform.localEulerAngles = weatherClass.directionalAngle;
                sceneLight.color = weatherClass.directionalColor;
                sceneLight.intensity = weatherClass.directionalIntensity;
            }

            if (skyMaterial)
                skyMaterial.SetColor("_Color", weatherClass.SkyboxColor);

            // Always assigns the Garage settings asset directly, even when dynamic weather is on.
            if (cam.GetComponent<SleekRenderPostProcess>().settings) {
                var postProcess = cam.GetComponent<SleekRenderPostProcess>();
                postProcess.settings = weatherClass.PostProcessSetting;
            }

            // Both particle roots are stopped whichever of them is active.
            rainRoot.ForceStop(rainRoot.gameObject);
            snowRoot.ForceStop(snowRoot.gameObject);

            snowMaterials[0].material.SetFloat("_Blend", 0);
        }


        // Make Snow or Keen if has enought chance
        private void CheckSpecialWeather(DatabaseManager.WeatherDataClass weatherData) {
            // Any running rain or snow is deactivated before the new roll.
            if (rainRoot)
                if (rainRoot.gameObject.activeSelf)
                    rainRoot.Deactive(rainRoot.gameObject);

            if (snowRoot)
                if (snowRoot.gameObject.activeSelf)
                    snowRoot.Deactive(snowRoot.gameObject);

            // Random.Range(0, 100) on ints returns 0 to 99. A chance of 30 succeeds on 30 of the
            // 100 values, 0 never succeeds and 100 or more always does.
            if (weatherData.specialWeather.SpecialWeatherChance > Random.Range(0, 100)) {
                // Replaces the wait before the next dynamic change. An override of 0 or less keeps
                // weatherStateDuration.
                newWeatherStateDuration = weatherData.specialWeather.newWeatherStateDuration > 0 ? weatherData.specialWeather.newWeatherStateDuration : weatherStateDuration;

                switch (weatherData.specialWeather.specialWeather) {
                    case DatabaseManager.SpecialWeatherEnum.Snow:
                        // Starts only if the root is still inactive after the Deactive call above.
                        if (!snowRoot.gameObject.activeSelf) {
                            snowRoot.gameObject.SetActive(true);
                            specialweatherType = WeatherEnum.Snow;

                            // The snow blend fades in over the whole state duration.
                            SetSnowyMaterials(true, newWeatherStateDuration);

                            snowRoot.lightningChance = weatherData.specialWeather.lightningChance;
                            snowRoot.minMaxParticle = weatherData.specialWeather.minMaxParticle;

                            // Fog end moves to the special weather's distance over 4 seconds.
                            Tween.LerpTo(value => RenderSettings.fogEndDistance = value, RenderSettings.fogEndDistance, weatherData.specialWeather.fogEndDistance, 4);

                            snowRoot.Active();
                            // Reapplies vehicle lights for the base weather type once snow has
                            // started.
                            SetVehicleLight(weatherData.type);
                        }

                        break;
                    case DatabaseManager.SpecialWeatherEnum.Rain:
                        if (!rainRoot.gameObject.activeSelf) {
                            rainRoot.gameObject.SetActive(true);
                            specialweatherType = WeatherEnum.Rain;

                            rainRoot.minMaxParticle = weatherData.specialWeather.minMaxParticle;
                            rainRoot.lightningChance = weatherData.specialWeather.lightningChance;

                            // Rain switches textures at once, unlike the tweened snow blend.
                            SetRainyMaterials(true);

                            Tween.LerpTo(value => RenderSettings.fogEndDistance = value, RenderSettings.fogEndDistance, weatherData.specialWeather.fogEndDistance, 4);

                            rainRoot.Active();
                            SetVehicleLight(weatherData.type);
                        }
                        break;
                }
            }
            else {
                // A failed roll resets only the type flag. Rain and snow were already deactivated
                // above, and the wait keeps its previous value.
                specialweatherType = WeatherEnum.Normal;
            }
        }

        // Here we turn on the light. Maybe the car is to far you'll not find it
        private void SetVehicleLight(DatabaseManager.WeatherEnum weather) {
            // Nothing changes until the player vehicle exists; isNight is left as it was.
            if (!SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance)
                return;

            // Night-like cases turn vehicle lights on and set the front light to a fraction of
            // initCarLightIntensity: full for both Night types, a third for the snowy nights and
            // Cold, a half for Dusk and FoggyCold, a quarter for FoggyDust. Cold and the foggy
            // cases pass false to TurnOnLight, so scene night textures and object lights stay off.
            switch (weather) {
                // isNight
                case DatabaseManager.WeatherEnum.Night:
                case DatabaseManager.WeatherEnum.NightHeavyRain:
                    TurnOnLight(true);

                    isNight = true;

                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.TurnRealLightOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.TurnRealLampOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = initCarLightIntensity;

                    // The click sound plays here and in the Cold, Dusk and foggy cases, but not
                    // for the snowy nights or ColdSnowy.
                    AudioManager.Instance.SFX.clickSetting[0].PlayOneShot();
                    break;
                case DatabaseManager.WeatherEnum.NightSnow:
                case DatabaseManager.WeatherEnum.NightHeavySnow:
                    TurnOnLight(true);

                    isNight = true;
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.TurnRealLightOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.TurnRealLampOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = initCarLightIntensity / 3;
                    break;
                // ColdSnowy changes only the intensity. It leaves isNight, the vehicle's light
                // switches and the scene lights as they were.
                case DatabaseManager.WeatherEnum.ColdSnowy:
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = initCarLightIntensity / 3;
                    break;

                // isCold
                case DatabaseManager.WeatherEnum.Cold:
                    TurnOnLight(false);

                    isNight = true;
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.TurnRealLightOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.TurnRealLampOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = initCarLightIntensity / 3;

                    AudioManager.Instance.SFX.clickSetting[0].PlayOneShot();
                    break;
                case DatabaseManager.WeatherEnum.Dusk:
                    TurnOnLight(true);

                    isNight = true;
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.TurnRealLightOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.TurnRealLampOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = initCarLightIntensity / 2;

                    AudioManager.Instance.SFX.clickSetting[0].PlayOneShot();
                    break;
                case DatabaseManager.WeatherEnum.FoggyCold:
                    TurnOnLight(false);

                    isNight = true;
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.TurnRealLightOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.TurnRealLampOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = initCarLightIntensity / 2;

                    AudioManager.Instance.SFX.clickSetting[0].PlayOneShot();
                    break;
                case DatabaseManager.WeatherEnum.FoggyDust:
                    TurnOnLight(false);

                    isNight = true;
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.TurnRealLightOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.TurnRealLampOnOFF(true);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = initCarLightIntensity / 4;

                    AudioManager.Instance.SFX.clickSetting[0].PlayOneShot();
                    break;
                // Every other weather switches scene and vehicle lights off, clears isNight and
                // fades any snow blend out over fadeOutSnowTime seconds.
                default:
                    TurnOnLight(false);
                    isNight = false;
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.TurnRealLightOnOFF(false);
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.TurnRealLampOnOFF(false);
                    SetSnowyMaterials(false, fadeOutSnowTime);
                    break;
            }
        }

        // Get the instance value of "SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.FrontRealLight"
        private void SetInitVehicleLightIntensity() {
            // Captured only when both the vehicle and its controller exist; otherwise the field
            // keeps its previous value.
            if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance)
                if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller)
                    initCarLightIntensity = SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.FrontRealLight.GetComponent<Light>().intensity;
        }

        /// <summary>
        /// Copies bloom, colorize, vignette, contrast and brightness values into sleekTemp. Fields
        /// not assigned here keep their earlier values.
        /// </summary>
        private void SetSleekTemp(SleekRenderSettings currentSleekSet) {
            sleekTemp.bloomIntensity = currentSleekSet.bloomIntensity;
            sleekTemp.bloomThreshold = currentSleekSet.bloomThreshold;
            sleekTemp.bloomIntensity = currentSleekSet.bloomIntensity;
            sleekTemp.bloomTint = currentSleekSet.bloomTint;
            sleekTemp.colorize = currentSleekSet.colorize;
            sleekTemp.vignetteBeginRadius = currentSleekSet.vignetteBeginRadius;
            sleekTemp.vignetteExpandRadius = currentSleekSet.vignetteExpandRadius;
            sleekTemp.vignetteColor = currentSleekSet.vignetteColor;
            sleekTemp.contrast = currentSleekSet.contrast;
            sleekTemp.brightness = currentSleekSet.brightness;
        }

        private DatabaseManager.WeatherEnum NextWeather() {
            weatherIndex++;
            // Wraps to 0 after the last entry. With 3 entries, index 2 advances to 3 and becomes
            // 0.
            weatherIndex = weatherIndex < weathersSenario.Length ? weatherIndex : 0;
            currentWeather = weathersSenario[weatherIndex];

            return currentWeather;
        }
        #endregion

        #region Quality Setting
        /// <summary>
        /// Static, yet it uses Instance, so a GameManager must already be awake. In game it
        /// initialises the garage menu's vehicle mesh; outside the game it initialises the player's
        /// visual vehicle if one exists.
        /// </summary>
        public static void QualitySetting() {
            if (inGame)
                MonoBehaviourUI<GarageMenuController>.Instance.VehicleMesh.Init();
            else {
                if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance)
                    SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.InitVisualVehicle();
            }

            // Each level sets post-processing (off only for Low), camera far clip, sky scale,
            // vehicle light quality, object LOD and Unity quality level, with the last two set to
            // 0, 1 or 2.
            switch (DatabaseManager.Instance.ProfileData.QualityType) {
                case DatabaseManager.ProfileDataClass.QualityTypeEnum.Low: // Low
                    {
                        // Camera settings are skipped when there is no main camera, so the sky
                        // keeps its previous scale.
                        if (Camera.main) {
                            Camera.main.GetComponent<SleekRenderPostProcess>().enabled = false;
                            MonoBehaviourSingletonAwake<VehicleCameraController>.Instance.GetComponent<Camera>().farClipPlane = cameraFarcclipLow;
                            Instance.SetSkyScale(cameraFarcclipLow);
                        }

                        if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance)
                            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.TurnRealLightQualityOnOff(false);

                        Instance.ObjectListSetQuality(0);
                        QualitySettings.SetQualityLevel(0);
                        break;
                    }
                case DatabaseManager.ProfileDataClass.QualityTypeEnum.Normal: // Normal
                    {
                        if (Camera.main) {
                            Camera.main.GetComponent<SleekRenderPostProcess>().enabled = true;
                            MonoBehaviourSingletonAwake<VehicleCameraController>.Instance.GetComponent<Camera>().farClipPlane = cameraFarcclipNormal;
                            Instance.SetSkyScale(cameraFarcclipNormal);
                        }

                        if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance)
                            if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller)
                                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.TurnRealLightQualityOnOff(true);

                        Instance.ObjectListSetQuality(1);
                        QualitySettings.SetQualityLevel(1);
                        break;
                    }
                case DatabaseManager.ProfileDataClass.QualityTypeEnum.High: // high
                    {
                        if (Camera.main) {
                            Camera.main.GetComponent<SleekRenderPostProcess>().enabled = true;
                            MonoBehaviourSingletonAwake<VehicleCameraController>.Instance.GetComponent<Camera>().farClipPlane = cameraFarcclipHigh;
                            Instance.SetSkyScale(cameraFarcclipHigh);
                        }

                        if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance)
                            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.TurnRealLightQualityOnOff(true);

                        Instance.ObjectListSetQuality(2);
                        QualitySettings.SetQualityLevel(2);
                        break;
                    }
            }
        }

        /// <summary>
        /// Passes the index from QualitySetting to every live entry, skipping null or destroyed
        /// ones.
        /// </summary>
        private void ObjectListSetQuality(int LODindex) {
            for (int i = 0; i < ObjectsList.Count; i++)
                if (ObjectsList[i])
                    ObjectsList[i].SetQuality(LODindex);
        }
        #endregion

        /// <summary>
        /// Switches the night textures, then toggles lights only on objects that have lightMode
        /// set.
        /// </summary>
        private void TurnOnLight(bool value) {
            SetNightMaterials(value);

            for (int i = 0; i < ObjectsList.Count; i++)
                if (ObjectsList[i])
                    if (ObjectsList[i].lightMode)
                        ObjectsList[i].TurnOnLight(value);
        }

        #region Weather Material
        /// <summary>
        /// Pairs a material with the two textures SetNightMaterials chooses between for _MainTex.
        /// </summary>
        [System.Serializable]
        public struct NightMaterial
        {
            public Material material;
            public Texture normalTexture;
            public Texture nightTexture;
        }
        public void SetNightMaterials(bool value) {
            for (int i = 0; i < nightMaterials.Length; i++)
                nightMaterials[i].material.SetTexture("_MainTex", value ? nightMaterials[i].nightTexture : nightMaterials[i].normalTexture);
        }

        /// <summary>
        /// The same pairing, used for rain texture swaps. Snow entries use only the material.
        /// </summary>
        [System.Serializable]
        public struct SpecialWeatherMaterial
        {
            public Material material;
            public Texture normalTexture;
            public Texture specialTexture;
        }

        public void SetRainyMaterials(bool value) {
            for (int i = 0; i < rainMaterials.Length; i++)
                rainMaterials[i].material.SetTexture("_MainTex", value ? rainMaterials[i].specialTexture : rainMaterials[i].normalTexture);
        }

        /// <summary>
        /// Each snow material's blend is tweened toward 1 or 0 over duration seconds instead of
        /// being set at once.
        /// </summary>
        public void SetSnowyMaterials(bool value, float duration) {
            for (int i = 0; i < snowMaterials.Length; i++)
                Tween.BlendMaterilaColorLerpTo(snowMaterials[i].material, value ? 1 : 0, duration);
        }
        #endregion

        /// <summary>
        /// Passes value to whichever root is active, checking rain first. If both are active, only
        /// rain is stopped; if neither is, nothing happens.
        /// </summary>
        public void StopSpecialWeather(bool value) {
            if (rainRoot.gameObject.activeSelf)
                rainRoot.Stop(value);
            else if (snowRoot.gameObject.activeSelf)
                snowRoot.Stop(value);
        }

        /// <summary>
        /// Scales the sky evenly to 0.9 times value, so 700 gives 630.
        /// </summary>
        private void SetSkyScale(int value) {
            skyRoot.localScale = Vector3.one * value * 0.9f;
        }
    }
}
