// Stand-in for the Android Java classes android.content.Intent and android.net.Uri that the game reaches through the
// Android bridge (no JVM here) to open the app store's page: values only; the activity records what it is asked to start.
using UnityEngine;

namespace AndroidOS
{
    [JavaClass("android.content.Intent")]
    public class Intent
    {
        public static readonly string ACTION_EDIT = "android.intent.action.EDIT";

        public string action;
        public Uri data;
        public string package;

        public Intent setAction(string action)
        {
            this.action = action;
            return this;
        }

        public Intent setData(Uri data)
        {
            this.data = data;
            return this;
        }

        public Intent setPackage(string package)
        {
            this.package = package;
            return this;
        }

        public override string ToString()
        {
            return action + " " + data + " " + package;
        }
    }

    [JavaClass("android.net.Uri")]
    public class Uri
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri parse(string text) { return new Uri(text); }

        public override string ToString() { return text; }
    }
}
