using System.Globalization;

namespace PolicePatrol2
{
    public static class StringHelper
    {
        /// <summary>
        /// Groups thousands with commas, e.g. 1250000 gives "1,250,000".
        /// </summary>
        public static string MoneyFormat(int value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }
    }
}
