// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs (Anti-Cheat Toolkit, not on this machine): ints stored
// in PlayerPrefs as text under an encoded key (Base64 of the key), so they never share an entry with a plain
// PlayerPrefs key of the same name; a missing or unreadable entry reads as the default.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string stored = PlayerPrefs.GetString(EncodeKey(key), "");
            return stored.Length > 0 && int.TryParse(Decode(stored), out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetString(EncodeKey(key), Encode(value.ToString()));
        }

        static string EncodeKey(string key)
        {
            return Encode(key);
        }

        static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        static string Decode(string text)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(text));
            }
            catch (FormatException)
            {
                return "";
            }
        }
    }
}
