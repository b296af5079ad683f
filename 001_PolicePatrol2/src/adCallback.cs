/*
 * Receives popup, video and banner events as an AdPlugin.AdCallback and does nothing with them,
 * except video failures, whose description goes to the Unity log.
 */
using selvolix;
using UnityEngine;

class adCallback : AdPlugin.AdCallback
{
    public void onPopupClick()
    {
    }

    public void onPopupClose()
    {
    }

    public void onPopupReady()
    {
    }

    public void onPopupRequest()
    {
    }

    public void onPopupShow()
    {
    }

    public void onVideoClick()
    {
    }

    public void onVideoReady()
    {
    }

    public void onVideoRequest()
    {
    }

    public void onVideoStart()
    {
    }

    public void onVideoResult(bool state)
    {
    }

    public void onPopupFail(string desc)
    {
    }

    public void onVideoFail(string desc)
    {
        // A failed video leaves only a console entry here; no other handling happens in this
        // class.
        Debug.Log(desc);
    }

    public void onBannerReady()
    {
    }

    public void onBannerFail(string desc)
    {
    }

    public void onBannerRequest()
    {
    }

    public void onBannerShow()
    {
    }

    public void onBannerClick()
    {
    }
}
