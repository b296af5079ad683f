// Stand-in for UnityEngine.WWW (Unity is not on this machine): a GET through the UnityWebRequest stand-in that a
// coroutine can yield; error is null on success, the request's error offline, "404 Not Found"-style on HTTP errors.
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public override bool keepWaiting { get { return !request.isDone; } }

        public void Dispose() { request.Dispose(); }

        public string error
        {
            get
            {
                if (!request.isDone) return null;
                if (request.isNetworkError) return request.error;
                if (request.responseCode >= 400) return request.responseCode + " " + request.reasonPhrase;
                return null;
            }
        }
    }
}
