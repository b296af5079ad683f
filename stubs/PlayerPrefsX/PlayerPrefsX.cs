// Stand-in for PlayerPrefsX (the ArrayPrefs2 script, not on this machine): a string array stored in PlayerPrefs as one
// string, the items joined by newlines; a missing or empty entry reads as an empty array.
using UnityEngine;

public static class PlayerPrefsX
{
    public static string[] GetStringArray(string key)
    {
        string stored = PlayerPrefs.GetString(key, "");
        return stored.Length == 0 ? new string[0] : stored.Split('\n');
    }

    public static bool SetStringArray(string key, string[] stringArray)
    {
        PlayerPrefs.SetString(key, string.Join("\n", stringArray));
        return true;
    }
}
