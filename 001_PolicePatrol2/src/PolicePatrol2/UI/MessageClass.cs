namespace PolicePatrol2.UI
{
    /// <summary>
    /// The text of a PopUpController message, set in the inspector or made from a string.
    /// </summary>
    [System.Serializable]
    public class MessageClass
    {
        [UnityEngine.TextArea]
        public string message;

        public MessageClass()
        {
        }

        public MessageClass(string message)
        {
            this.message = message;
        }

        public static implicit operator MessageClass(string message)
        {
            return new MessageClass(message);
        }
    }
}
