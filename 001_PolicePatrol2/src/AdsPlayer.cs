using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A forced video at one point of the game (e.g. leaving or restarting a mission), from its zone; none once
/// the player has removed forced ads.
/// </summary>
[Serializable]
public class AdsPlayer
{
    [SerializeField]
    AdsManager.ZoneEnum zone;

    /// <summary>
    /// onComplete (may be null) runs when the video was watched to its end.
    /// </summary>
    public void Play(UnityAction onComplete)
    {
        AdsManager.Instance.RequestPlayVideo(zone, true, error => { }, () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }
}
