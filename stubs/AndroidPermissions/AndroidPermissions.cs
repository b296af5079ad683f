// Stand-in for the AndroidPermissions plug-in (not on this machine): no permission dialog; each request is recorded in
// RequestedPermissions, printed with Debug.Log, and answered granted.
using System.Collections.Generic;
using UnityEngine;

public static class AndroidPermissions
{
    /// <summary>Stand-in only: every permission asked for so far.</summary>
    public static readonly List<string> RequestedPermissions = new List<string>();

    public static bool Request_Permission(string permission)
    {
        lock (RequestedPermissions) RequestedPermissions.Add(permission);
        Debug.Log("AndroidPermissions granted " + permission);
        return true;
    }
}
