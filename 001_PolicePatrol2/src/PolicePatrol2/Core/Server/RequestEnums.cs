namespace PolicePatrol2.Core.Server
{
    public enum RequestType { Normal, RawBody, ForceRawBody }

    public enum RequestMethod { Get, Post, Delete }

    /// <summary>The server's answer codes, as its JSON `code` field sends them.</summary>
    public enum RequestResult { Seccess = 200, BadRequest = 400, Unauthorized = 401, ParameterNotFound = 404, BadParameters = 422, ServerError = 500 }
}
