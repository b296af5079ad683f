// Stand-in for the NativeGallery plug-in (not on this machine): no device gallery; the image file the game wrote stays
// where it is, and its path is recorded in SavedFiles and printed with Debug.Log.
using System.Collections.Generic;
using UnityEngine;

public static class NativeGallery
{
    /// <summary>Stand-in only: every file handed to the gallery so far.</summary>
    public static readonly List<string> SavedFiles = new List<string>();

    public static void SaveToGallery(string path)
    {
        lock (SavedFiles) SavedFiles.Add(path);
        Debug.Log("NativeGallery saved " + path);
    }
}
