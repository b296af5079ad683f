// Stand-in for the NativeShare plug-in (not on this machine): no share sheet; Share records what would be shared in
// Shared and prints it with Debug.Log.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    /// <summary>Stand-in only: one line per Share so far (files, subject, text).</summary>
    public static readonly List<string> Shared = new List<string>();

    readonly List<string> files = new List<string>();
    string subject = "";
    string text = "";

    public NativeShare AddFile(string filePath)
    {
        files.Add(filePath);
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        this.subject = subject;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text;
        return this;
    }

    public void Share()
    {
        string entry = "files [" + string.Join(", ", files) + "] subject \"" + subject + "\" text \"" + text + "\"";
        lock (Shared) Shared.Add(entry);
        Debug.Log("NativeShare " + entry);
    }
}
