// Stand-in for UnityEngine.Networking download/upload handlers and UnityWebRequestTexture (Unity is not on this
// machine): the buffer keeps the received bytes; the texture handler gives a blank Texture2D (images are not decoded).
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] data = new byte[0];

        /// <summary>The received bytes as UTF-8 text.</summary>
        public string text { get { return Encoding.UTF8.GetString(data); } }

        internal virtual void Receive(byte[] bytes) { data = bytes; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D result;

        /// <summary>A blank texture: the PNG header's size when the data is a PNG, else 8x8.</summary>
        public Texture2D texture
        {
            get
            {
                if (result == null)
                {
                    bool png = data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
                    result = png ? new Texture2D(BigEndian(data, 16), BigEndian(data, 20)) : new Texture2D(8, 8);
                }
                return result;
            }
        }

        static int BigEndian(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }
    }

    public class UploadHandler
    {
        internal byte[] data;
        internal string contentType;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
