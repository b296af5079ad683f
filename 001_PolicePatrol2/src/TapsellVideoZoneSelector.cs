using System;
using UnityEngine;

/// <summary>
/// The choice of one TapsellPlus rewarded-video zone: the zone id the Tapsell panel gave it.
/// </summary>
[Serializable]
public class TapsellVideoZoneSelector
{
    [SerializeField]
    string zoneId;

    public string GetZoneId
    {
        get { return zoneId; }
    }
}
