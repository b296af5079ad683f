// Stand-in for UnityEngine.SystemInfo (Unity is not on this machine): fixed values of a plausible mid-range Android phone.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS 10 / API-29 (QP1A.190711.020/A505FDDU5BTC8)"; } }
        /// <summary>In megabytes.</summary>
        public static int systemMemorySize { get { return 3735; } }
        public static string deviceModel { get { return "samsung SM-A505F"; } }
        public static string deviceName { get { return "<unknown>"; } }
        public static string deviceUniqueIdentifier { get { return "5f0c1b2e8d3a4c6e9b7a1d2c3e4f5a6b"; } }
    }
}
