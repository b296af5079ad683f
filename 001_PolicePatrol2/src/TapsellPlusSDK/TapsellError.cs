/*
 * Holds a zone id and an error message as public serializable fields, filled by the two-argument
 * constructor or left empty.
 */
namespace TapsellPlusSDK
{
    [System.Serializable]
    public class TapsellError
    {
        public string zoneId;
        public string message;
        
        public TapsellError()
        {
        }

        public TapsellError(string zoneId, string message)
        {
            this.zoneId = zoneId;
            this.message = message;
        }
    }
}
