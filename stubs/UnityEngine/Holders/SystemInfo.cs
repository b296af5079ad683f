// Stand-in for UnityEngine.SystemInfo (Unity is not on this machine): fixed values of a plausible mid-range Android phone.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS 10 / API-29 (QP1A.190711.020/A505FDDU5BTC8)"; } }
        /// <summary>In megabytes.</summary>
        public static int systemMemorySize { get { return 3735; } }
    }
}
