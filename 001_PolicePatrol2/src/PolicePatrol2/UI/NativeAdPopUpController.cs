/*
 * Fetches a native banner ad and shows it in its popup. ShowAd asks AdsManager for a Deema ad and,
 * on error, for a TapsellPlus ad in the selected zone. Whichever ad arrives fills the shared
 * title, description, action label and banner, and is kept as the current ad. Click reports the
 * click on the current ad, opening Deema's redirect link itself, and then hides the popup.
 */
using System;
using TapsellPlusSDK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// A popup with a native banner ad: Deema's, or TapsellPlus's when Deema has none. Its button opens
    /// the ad, the close button hides it.
    /// </summary>
    public class NativeAdPopUpController : SingletonFullMonoBehaviour<NativeAdPopUpController>
    {
        [SerializeField] GameObject root;
        [SerializeField] Text title;
        [SerializeField] Text description;
        [SerializeField] RawImage banner;
        [SerializeField] Text actionText;
        [SerializeField] Button actionBtn;
        [SerializeField] Button closeBtn;
        [SerializeField] TapsellNativeBannerZoneSelector tapsellZone;

        Deema.NativeResponse deemaAd;
        TapsellPlusNativeBannerAd tapsellAd;

        protected override void Awake()
        {
            base.Awake();
            actionBtn.onClick.AddListener(Click);
            closeBtn.onClick.AddListener(Hide);
            // The popup starts hidden until an ad has been received.
            root.SetActive(false);
        }

        /// <summary>
        /// Requests an ad and shows it when it arrives. Unless forced, nothing is shown once the player
        /// has removed forced ads.
        /// </summary>
        public void ShowAd(bool force)
        {
            if (!force && DatabaseManager.Instance.ProfileData.noForceAds)
            {
                return;
            }
            AdsManager.Instance.RequestNativeBanner(new UnityAction<Deema.NativeResponse>(Show), error =>
            {
                // A failed TapsellPlus request is ignored, so no popup appears.
                AdsManager.Instance.RequestNativeBanner(tapsellZone.GetZoneId, new Action<TapsellPlusNativeBannerAd>(Show), () => { });
            });
        }

        public static Texture2D LoadTexFromBytes(byte[] bytes)
        {
            // The 2x2 size is only a starting size; LoadImage resizes the texture to match the
            // decoded image.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            return texture;
        }

        void Show(Deema.NativeResponse ad)
        {
            deemaAd = ad;
            // Each Show sets one ad and clears the other, so Click acts on the ad shown last.
            tapsellAd = null;
            Show(ad.AssetsDM.titel.Text, ad.AssetsDM.description.Text, "بازکردن", LoadTexFromBytes(ad.AssetsDM.image.Picture));
            // The display is reported after the popup has been filled and shown.
            ad.OnNativeAdDisplay();
        }

        void Show(TapsellPlusNativeBannerAd ad)
        {
            deemaAd = null;
            tapsellAd = ad;
            Show(ad.title, ad.description, ad.callToActionText, ad.landscapeBannerImage);
        }

        void Show(string adTitle, string adDescription, string adAction, Texture2D bannerTexture)
        {
            // Every text passes through ToPersian before it is displayed.
            title.text = adTitle.ToPersian();
            description.text = adDescription.ToPersian();
            actionText.text = adAction.ToPersian();
            banner.texture = bannerTexture;
            root.SetActive(true);
        }

        void Click()
        {
            if (deemaAd != null)
            {
                deemaAd.OnNativeAdClick();
                Application.OpenURL(deemaAd.GetRedirectUrl());
            }
            else if (tapsellAd != null)
            {
                tapsellAd.clicked();
            }
            Hide();
        }

        void Hide()
        {
            root.SetActive(false);
        }
    }
}
