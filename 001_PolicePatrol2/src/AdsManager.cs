using System;
using PolicePatrol2;
using TapsellPlusSDK;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Plays rewarded videos (TapsellPlus) and fetches native banners (Deema, or TapsellPlus by zone). After a
/// watched video the next one is allowed only once videoInterval seconds have passed.
/// </summary>
public class AdsManager : MonoBehaviourSinglton<AdsManager>
{
    public enum ZoneEnum
    {
        AfterWin
    }

    /// <summary>
    /// The TapsellPlus video zone of each ZoneEnum value, in the enum's order.
    /// </summary>
    [SerializeField]
    TapsellVideoZoneSelector[] videoZones;

    [SerializeField]
    float videoInterval = 120f;

    float nextVideoTime;
    bool playing;

    public bool AllowPlayVideo
    {
        get { return AllowPlayTimeVideo <= 0f; }
    }

    /// <summary>
    /// Seconds until the next video is allowed; 0 when it is.
    /// </summary>
    public float AllowPlayTimeVideo
    {
        get { return Mathf.Max(0f, nextVideoTime - Time.realtimeSinceStartup); }
    }

    public void RequestPlayVideo(ZoneEnum zone, bool cost, UnityAction<string> onError, UnityAction onReward)
    {
        RequestPlayVideo(zone, cost, onError, onReward, false);
    }

    /// <summary>
    /// Plays a video of the zone; OnComplete runs when it was watched to its end, OnDenied with the reason
    /// otherwise. cost marks a forced video, which is denied once the player has removed forced ads;
    /// ignoreInterval plays it before videoInterval has passed.
    /// </summary>
    public void RequestPlayVideo(ZoneEnum zone, bool cost, UnityAction<string> OnDenied, UnityAction OnComplete, bool ignoreInterval)
    {
        if (cost && DatabaseManager.Instance.ProfileData.noForceAds)
        {
            Deny(OnDenied, "Forced ads are removed");
            return;
        }
        if (!ignoreInterval && !AllowPlayVideo)
        {
            Deny(OnDenied, "Next video in " + (int)AllowPlayTimeVideo + " s");
            return;
        }
        if (playing)
        {
            Deny(OnDenied, "A video is already playing");
            return;
        }
        playing = true;
        string zoneId = (int)zone < videoZones.Length ? videoZones[(int)zone].GetZoneId : "";
        TapsellPlus.requestRewardedVideo(zoneId, readyZoneId =>
        {
            bool rewarded = false;
            TapsellPlus.showAd(readyZoneId, opened => { }, closed =>
            {
                playing = false;
                if (rewarded)
                {
                    nextVideoTime = Time.realtimeSinceStartup + videoInterval;
                    if (OnComplete != null)
                    {
                        OnComplete();
                    }
                }
                else
                {
                    Deny(OnDenied, "The video was closed before its end");
                }
            }, reward => rewarded = true, error =>
            {
                playing = false;
                Deny(OnDenied, ErrorMessage(error));
            });
        }, error =>
        {
            playing = false;
            Deny(OnDenied, ErrorMessage(error));
        });
    }

    public void RequestNativeBanner(UnityAction<Deema.NativeResponse> onAvailable, UnityAction<string> onError)
    {
        Deema.DeemaAds.RequestNativeAd(ad => onAvailable(ad), error =>
        {
            Debug.Log("Deema: " + error);
            if (onError != null)
            {
                onError(error);
            }
        });
    }

    public void RequestNativeBanner(string zoneId, Action<TapsellPlusNativeBannerAd> onAvailable, Action onError)
    {
        TapsellPlus.requestNativeBanner(zoneId, onAvailable, error =>
        {
            ErrorMessage(error);
            if (onError != null)
            {
                onError();
            }
        });
    }

    /// <summary>
    /// A TapsellPlus error arrives as the SDK's JSON, which fills a TapsellError; it is logged.
    /// </summary>
    static string ErrorMessage(string errorJson)
    {
        TapsellError error = JsonUtility.FromJson<TapsellError>(errorJson);
        Debug.Log("TapsellPlus [" + error.zoneId + "]: " + error.message);
        return error.message;
    }

    static void Deny(UnityAction<string> OnDenied, string reason)
    {
        if (OnDenied != null)
        {
            OnDenied(reason);
        }
    }
}
