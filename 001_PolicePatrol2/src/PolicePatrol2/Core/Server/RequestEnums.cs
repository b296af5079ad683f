namespace PolicePatrol2.Core.Server
{
    public enum RequestType { Normal, RawBody, ForceRawBody }

    public enum RequestMethod { Get, Post, Delete }

    public enum RequestResult { Seccess, ServerError, Unauthorized, BadRequest, BadParameters, ParameterNotFound }
}
