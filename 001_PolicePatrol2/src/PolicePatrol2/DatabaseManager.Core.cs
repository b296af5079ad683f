using PolicePatrol2.Core.Server;
using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// The game's data: the inspector values of every section and the player's saved state. Awake loads
    /// each section from PlayerPrefs, so the scene must create this object before the objects that read
    /// it in their own Awake (MainPageController reads the player level there).
    /// </summary>
    public partial class DatabaseManager : MonoBehaviour
    {
        /// <summary>
        /// A section of the database: Load reads its saved state, Init then prepares it for play, Save
        /// writes the state back.
        /// </summary>
        public interface DBItem
        {
            void Init();
            void Save();
            void Load();
        }

        /// <summary>
        /// JsonUtility and the inspector store these by number, so new values go at the end.
        /// </summary>
        public enum WeatherEnum
        {
            Garage, Night, NightHeavyRain, NightSnow, NightHeavySnow, Cold, ColdSnowy, Dusk, FoggyCold, FoggyDust
        }

        public enum SpecialWeatherEnum
        {
            Snow, Rain
        }

        private static DatabaseManager instance;

        /// <summary>
        /// Found in the scene on first use and again after the object is destroyed.
        /// </summary>
        public static DatabaseManager Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<DatabaseManager>();
                return instance;
            }
        }

        /// <summary>
        /// The same object; the selector classes read names through this one.
        /// </summary>
        public static DatabaseManager InstanceEditor
        {
            get { return Instance; }
        }

        public ProfileDataClass ProfileData;
        public CurrencyDataClass CurrencyData;
        public VehiclesDataClass VehiclesData;
        public GunsDataClass GunsData;
        public ChapterClass ChapterData;
        public TimeTrialClass TimeTrialData;
        public FreerideClass FreerideData;
        public QuizClass QuizData;
        public ColleagueClass Colleague;
        public LocalCheatCodeClass LocalCheatCodeData;
        public WeatherDataClass[] WeatherData;

        /// <summary>
        /// In load order: the profile first, as CurrencyData.Save reads its install-time key, then the
        /// currency, whose player level the vehicle and gun items are locked by.
        /// </summary>
        private DBItem[] Sections
        {
            get { return new DBItem[] { ProfileData, CurrencyData, VehiclesData, GunsData, ChapterData, TimeTrialData, QuizData, Colleague, LocalCheatCodeData }; }
        }

        private void Awake()
        {
            instance = this;
            foreach (DBItem section in Sections)
            {
                section.Load();
                section.Init();
            }
        }

        /// <summary>
        /// Writes every section, then flushes PlayerPrefs.
        /// </summary>
        public void Save()
        {
            foreach (DBItem section in Sections)
                section.Save();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Takes the saved game the server keeps in the profile's data, one entry per section under
        /// its JsonKEY; keys it does not know are skipped. Only memory changes (and the header shows the
        /// restored balances): the caller saves.
        /// </summary>
        public void LoadOnline(Core.Server.ProfileDataClass profile)
        {
            if (profile == null || profile.data == null)
                return;
            foreach (ExtraData item in profile.data)
            {
                switch (item.key)
                {
                    case CurrencyDataClass.JsonKEY:
                        CurrencyData.Json = item.value;
                        break;
                    case VehiclesDataClass.JsonKEY:
                        VehiclesData.Json = item.value;
                        break;
                    case GunsDataClass.JsonKEY:
                        GunsData.Json = item.value;
                        break;
                    case ChapterClass.JsonKEY:
                        ChapterData.Json = item.value;
                        break;
                    case LocalCheatCodeClass.JsonKEY:
                        LocalCheatCodeData.Json = item.value;
                        break;
                }
            }
            if (UI.BaseController.Instance)
                UI.BaseController.Instance.UpdateData();
        }

        /// <summary>
        /// The first WeatherData entry of that type, or null when there is none.
        /// </summary>
        public WeatherDataClass GetWheather(WeatherEnum type)
        {
            for (int i = 0; i < WeatherData.Length; i++)
                if (WeatherData[i].type == type)
                    return WeatherData[i];
            return null;
        }

        /// <summary>
        /// Points at a level that must be done first. Nothing in the code reads it.
        /// </summary>
        [System.Serializable]
        public class LevelSelectorClass
        {
        }

        public partial class GunsDataClass
        {
            /// <summary>
            /// Appended to a gun's KEY for its visible flag.
            /// </summary>
            private const string VisibleKEY = "_Visible";
        }
    }
}
