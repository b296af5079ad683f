/*
 * Bridges a Unity game to an Android ad SDK through Java interop, covering popup, video and banner
 * ads. initializeAd must run first: it stores the current Unity activity and a Java helper
 * instance in the two public fields, which every other method reads, so calling anything earlier
 * dereferences null. Cache and show requests for popups and videos are posted to the Android UI
 * thread and return at once. Video launch, the readiness check, banners and loadVideo call Java
 * directly on the caller's thread. Ad events flow back from Java through the proxy class into the
 * game's AdCallback.
 */
using UnityEngine;

namespace selvolix{
public class AdPlugin
{
    /// <summary>
    /// Receives ad lifecycle events. Each Fail method carries a text description, and onVideoResult
    /// carries a boolean outcome.
    /// </summary>
    public interface AdCallback
    {
        void onPopupReady();
        void onPopupShow();
        void onPopupFail(string desc);
        void onPopupRequest();
        void onPopupClose();
        void onPopupClick();

        void onVideoReady();
        void onVideoFail(string desc);
        void onVideoRequest();
        void onVideoStart();
        void onVideoClick();
        void onVideoResult(bool state);

        void onBannerReady();
        void onBannerFail(string desc);
        void onBannerRequest();
        void onBannerShow();
        void onBannerClick();

    }

    /// <summary>
    /// Java proxy for the helper's callback interface. Java invokes these methods by name, so
    /// renaming any of them stops that event from reaching the game. Each method forwards its
    /// arguments unchanged to the wrapped callback.
    /// </summary>
    public class AndoirdAdCallback : AndroidJavaProxy
    {
        private AdCallback cb;
        /// <summary>
        /// The wrapped callback is not checked, so a null here only fails when the first event is
        /// forwarded.
        /// </summary>
        public AndoirdAdCallback(AdCallback callback) : base("com.selvolix.unityplugin.fenvedorCallback")
        {
            cb = callback;
        }

        public void onPopupReady(){
            cb.onPopupReady();
        }
        public void onPopupShow(){
            cb.onPopupShow();
        }
        public void onPopupFail(string s){
            cb.onPopupFail(s);
        }
        public void onPopupRequest(){
            cb.onPopupRequest();
        } public void onPopupClose(){
            cb.onPopupClose();
        }
        public void onPopupClick(){
            cb.onPopupClick();
        }


        public void onVideoReady(){
            cb.onVideoReady();
        }
        public void onVideoFail(string s){
            cb.onVideoFail(s);
        }
        public void onVideoRequest(){
            cb.onVideoRequest();
        }
        public void onVideoStart(){
            cb.onVideoStart();
        }public void onVideoClick(){
            cb.onVideoClick();
        }
        public void onVideoResult(bool state){
            cb.onVideoResult(state);
        }


        public void onBannerReady(){
            cb.onBannerReady();
        }
        public void onBannerShow(){
            cb.onBannerShow();
        }
        public void onBannerFail(string s){
            cb.onBannerFail(s);
        }
        public void onBannerRequest(){
            cb.onBannerRequest();
        }public void onBannerClick(){
            cb.onBannerClick();
        }

    }


    /// <summary>
    /// Unity's current activity. It is set by initializeAd and passed to every SDK call.
    /// </summary>
    public AndroidJavaObject m_activity;
    public AndroidJavaObject instance;

    public void initializeAd(AdCallback callback)
    {
        AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        instance = new AndroidJavaObject("com.selvolix.unityplugin.FenvedorUtil");
        m_activity = jo;

        // The proxy and activity go to a static method that is reached through the helper object.
        // This registration happens before the SDK's init call below.
        instance.CallStatic ("setCallBackListener", new AndoirdAdCallback( callback), jo);

        AndroidJavaClass jc = new AndroidJavaClass("com.fenvedor.Fenvedor");
        jc.CallStatic ("init", m_activity);
    }


    /// <summary>
    /// The work is queued with runOnUiThread, so the SDK call happens later on Android's UI thread.
    /// Exceptions thrown there do not surface to this caller.
    /// </summary>
    public void cachePopup(){
        m_activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
            AndroidJavaClass jc = new AndroidJavaClass("com.fenvedor.Fenvedor");
            jc.CallStatic("cachePopup",m_activity);
        }));
    }

    public void cacheAdmobPopup(){
        m_activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
            AndroidJavaClass jc = new AndroidJavaClass("com.fenvedor.Fenvedor");
            jc.CallStatic("cacheAdmobPopup",m_activity);
        }));
    }

    public void showAdmobPopup(){
        m_activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
            AndroidJavaClass jc = new AndroidJavaClass("com.fenvedor.Fenvedor");
            jc.CallStatic("showAdmobPopup",m_activity);
        }));
    }


    /// <summary>
    /// This overload is the same as cachePopup() except that it also passes a zone name to the SDK.
    /// </summary>
    public void cachePopup(string zone_name){
        m_activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
            AndroidJavaClass jc = new AndroidJavaClass("com.fenvedor.Fenvedor");
            jc.CallStatic("cachePopup",m_activity, zone_name);
        }));
    }

    public void showPopup(){
        m_activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
            AndroidJavaClass jc = new AndroidJavaClass("com.fenvedor.Fenvedor");
            jc.CallStatic("showPopup",m_activity);
        }));
    }

    public void cacheVideo(string zone_name){
        m_activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
            AndroidJavaClass jc = new AndroidJavaClass("com.fenvedor.Fenvedor");
            jc.CallStatic("cacheVideo",m_activity, zone_name);
        }));
    }

    public void cacheVideo(){
        m_activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
            AndroidJavaClass jc = new AndroidJavaClass("com.fenvedor.Fenvedor");
            jc.CallStatic("cacheVideo",m_activity);
        }));
    }

    /// <summary>
    /// The helper's gotoVideo receives the activity, a Java class handle and the zone. It is called
    /// synchronously, not through runOnUiThread.
    /// </summary>
    public void showVideo(string zone_name){
        AndroidJavaClass jc = new AndroidJavaClass("com.selvolix.unityplugin.FenvedorActivity");
        instance.CallStatic ("gotoVideo",m_activity,jc, zone_name);
    }

    
    /// <summary>
    /// Queries the SDK synchronously and returns its boolean result, with no zone argument.
    /// </summary>
    public bool isReadyVideo(){
        AndroidJavaClass jc = new AndroidJavaClass("com.fenvedor.Fenvedor");
        return jc.CallStatic<bool>("isReadyVideo", m_activity);
    }

    /// <summary>
    /// This issues exactly the same helper call as createBanner(string).
    /// </summary>
    public void createAdmobBanner(string zone_name){
        AndroidJavaClass jc = new AndroidJavaClass("com.selvolix.unityplugin.FenvedorUtil");
        jc.CallStatic ("showBanner", zone_name, m_activity);
    }
    public void createBanner(string zone_name){
        AndroidJavaClass jc = new AndroidJavaClass("com.selvolix.unityplugin.FenvedorUtil");
        jc.CallStatic ("showBanner", zone_name, m_activity);
    }

    /// <summary>
    /// This is an instance call on the helper object created in initializeAd, unlike the static
    /// calls elsewhere.
    /// </summary>
    public void loadVideo(){
        instance.Call ("loadVideo");
    }

    /// <summary>
    /// Uses the same helper call as the zoned overload, with an empty string as the zone name.
    /// </summary>
    public void createBanner(){
        AndroidJavaClass jc = new AndroidJavaClass("com.selvolix.unityplugin.FenvedorUtil");
        jc.CallStatic ("showBanner", "", m_activity);
    }

}

}
