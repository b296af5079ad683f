using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// PlayerPrefs reads and writes for the database. A bool is stored as the int 1 or 0 under the key
    /// itself, so PlayerPrefs.HasKey tells whether it was ever saved. The ref overloads leave the value
    /// as it is when the key is missing, so an inspector default stays in effect.
    /// </summary>
    public static class PlayerPrefsHelper
    {
        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void GetInt(string key, ref int value)
        {
            if (PlayerPrefs.HasKey(key))
                value = PlayerPrefs.GetInt(key);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) == 1 : defaultValue;
        }

        public static void GetBool(string key, ref bool value)
        {
            if (PlayerPrefs.HasKey(key))
                value = PlayerPrefs.GetInt(key) == 1;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
