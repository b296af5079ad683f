using System;
using UnityEngine;

/// <summary>
/// The choice of one TapsellPlus native-banner zone: the zone id the Tapsell panel gave it.
/// </summary>
[Serializable]
public class TapsellNativeBannerZoneSelector
{
    [SerializeField]
    string zoneId;

    public string GetZoneId
    {
        get { return zoneId; }
    }
}
