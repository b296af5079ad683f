/*
 * Starts levels from the map through the garage and reads the engine's render state back to check
 * weather, light, fog and quality effects. StartSecondLevel builds on StartFirstLevel by winning
 * it first. Sun and Headlight are looked up each time they are read, so they are only valid while
 * a level is loaded.
 */
using PolicePatrol2.Core.Managers;
using PolicePatrol2.Core.Managers.SpecialWeather;
using PolicePatrol2.Host;
using SleekRender;
using UnityEngine;
using Xunit;

namespace PolicePatrol2.Tests
{
    /// <summary>Weather, day and night, and quality levels, read back from the engine's render values.</summary>
    public class WorldTests : GameTest
    {
        /// <summary>
        /// DuskAmbient is the first level's ambient colour and also the start of the free ride;
        /// ColdAmbient is the ride's later weather.
        /// </summary>
        static readonly Color DuskAmbient = new Color(0.55f, 0.45f, 0.45f), ColdAmbient = new Color(0.6f, 0.68f, 0.8f);

        static Light Sun { get { return SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.InGame).GetLight; } }
        static GameObject Headlight { get { return VehicleCarPlayerManager.Instance.controller.carLights.FrontRealLight; } }

        /// <summary>Chapter 1's first level (Dusk) from the map, through the garage.</summary>
        void StartFirstLevel()
        {
            Play("press MainPageController.GoToMap", "click Map/itemsAnimator", "click Map/parent/prefabItem(Clone)[0]/btn",
                "click Map/nextFooterBtn", "click Garage/playBtn", "wait 7");
        }

        /// <summary>Wins the first level; the next (heavy night rain) is opened from the result page.</summary>
        void StartSecondLevel()
        {
            StartFirstLevel();
            // Damaging the target by 500 wins the level; the ten-second wait lets the result page
            // appear.
            Play("call targetPrefab Health.ApplyDamage 500", "wait 10", "press MissionStatePageController.ApplyNextMission", "wait 2",
                "click Map/nextFooterBtn", "click Garage/playBtn", "wait 7");
        }

        void ChooseQuality(int quality)
        {
            // Escape closes the settings page before resuming; the last wait lets the new quality
            // take effect.
            Play("click HUD/pauseBtn", "click HUD/settingBtn", "press SettingPageController.SetQuality " + quality, "key Escape", "click HUD/resumeBtn", "wait 1");
        }

        /// <summary>
        /// Compares only red, green and blue, to three decimals; alpha is ignored.
        /// </summary>
        static void AssertColor(Color expected, Color actual)
        {
            Assert.Equal(expected.r, actual.r, 3);
            Assert.Equal(expected.g, actual.g, 3);
            Assert.Equal(expected.b, actual.b, 3);
        }

        [Fact]
        public void ADuskLevelSetsItsFogAmbientSunAndNightModeWithoutRain()
        {
            StartFirstLevel();
            AssertColor(DuskAmbient, RenderSettings.ambientLight);
            AssertColor(new Color(0.6f, 0.45f, 0.4f), RenderSettings.fogColor);
            Assert.Equal(400f, RenderSettings.fogEndDistance);
            AssertColor(new Color(0.95f, 0.55f, 0.35f), Sun.color);
            Assert.Equal(0.7f, Sun.intensity, 3);
            Assert.True(GameManager.isNight);
            Assert.True(Headlight.activeSelf);
            Assert.Equal(0.5f, Headlight.GetComponent<Light>().intensity, 3);
            // The rain object exists even in a dry level, but it is inactive.
            Assert.False(Commands.Find("GameManager/rainPrefab(Clone)").activeSelf);
            Assert.Equal(WeatherEnum.Normal, GameManager.specialweatherType);
        }

        [Fact]
        public void AHeavyRainLevelStartsRainThatStopsWhenTheLevelIsLeft()
        {
            StartSecondLevel();
            GameObject rain = Commands.Find("GameManager/rainPrefab(Clone)");
            ParticleSystem drops = rain.GetComponentInChildren<ParticleSystem>();
            // Gives the rain time to start before its particles are checked.
            Play("wait 4");
            Assert.True(rain.activeSelf);
            Assert.Equal(WeatherEnum.Rain, GameManager.specialweatherType);
            Assert.True(drops.isPlaying);
            // The emission rate is checked against a range, not an exact value.
            Assert.InRange(drops.emission.rateOverTime.constant, 3000f, 4999f);
            Assert.Equal(0.5f, rain.GetComponent<SpecialWeatherManager>().lightningChance);
            Assert.Equal(150f, RenderSettings.fogEndDistance);

            // Leaving the level turns the rain off and changes the fog end to 500.
            Play("click HUD/pauseBtn", "click HUD/mainMenuBtn", "wait 1");
            Assert.False(rain.activeSelf);
            Assert.False(drops.isPlaying);
            Assert.Equal(500f, RenderSettings.fogEndDistance);
        }

        [Fact]
        public void FreeRideWeatherMovesToTheScenariosNextWeatherAfterItsTime()
        {
            StartFirstLevel();
            // After winning the first level, the test returns to the main menu and opens free ride
            // 0 from the map.
            Play("call targetPrefab Health.ApplyDamage 500", "wait 10", "press MissionStatePageController.ApplyMainMenu", "press MainPageController.GoToMap",
                "press MapPageController.OpenFreeRideGame 0", "click Map/nextFooterBtn", "click Garage/playBtn", "wait 10");
            AssertColor(DuskAmbient, RenderSettings.ambientLight);

            Play("wait 95");
            // After 95 seconds the weather is partway through its change: the ambient blue lies
            // between dusk's 0.45 and the cold 0.8, and the fog end lies between 400 and 450.
            Assert.InRange(RenderSettings.ambientLight.b, 0.46f, 0.79f);
            Assert.InRange(RenderSettings.fogEndDistance, 401f, 449f);

            Play("wait 30");
            // Thirty seconds later the change is complete.
            AssertColor(ColdAmbient, RenderSettings.ambientLight);
            Assert.Equal(450f, RenderSettings.fogEndDistance);
            Assert.Equal(0.8f, Sun.intensity, 3);
        }

        [Fact]
        public void EachQualityLevelChosenInTheSettingsSetsFarClipSkyAndQualityObjectsAndIsKept()
        {
            StartFirstLevel();
            Camera camera = Commands.Find("VehicleCamera").GetComponent<Camera>();
            Transform sky = Commands.Find("GameManager/skyboxRootPrefab(Clone)").transform;
            GameObject lamp = Commands.Find("InGameScene/Objects/StreetLamp");
            Assert.Equal(450f, camera.farClipPlane);
            // The sky's scale is nine tenths of the far clip: 450 gives 405, 300 gives 270 and 700
            // gives 630.
            Assert.Equal(405f, sky.localScale.x, 3);
            Assert.True(lamp.activeSelf);

            ChooseQuality(0);
            Assert.Equal(300f, camera.farClipPlane);
            Assert.Equal(270f, sky.localScale.x, 3);
            Assert.False(camera.GetComponent<SleekRenderPostProcess>().enabled);
            Assert.False(lamp.activeSelf);
            Assert.False(Headlight.activeSelf);

            ChooseQuality(2);
            Assert.Equal(700f, camera.farClipPlane);
            Assert.Equal(630f, sky.localScale.x, 3);
            Assert.True(camera.GetComponent<SleekRenderPostProcess>().enabled);
            Assert.True(lamp.activeSelf);
            Assert.Equal("materialHigh", lamp.GetComponent<Renderer>().sharedMaterial.name);

            // After choosing the low level and restarting, the camera is looked up again, and its
            // far clip shows that the saved quality was applied again.
            ChooseQuality(0);
            Restart();
            Assert.Equal(300f, Commands.Find("VehicleCamera").GetComponent<Camera>().farClipPlane);
        }
    }
}
