// Stand-in for the ads SDK (not the SDK itself): the ad service can't be had here, so a banner
// loads and shows nothing and only remembers whether it is on screen, for the host to print.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class BannerView
    {
        /// <summary>
        /// The banners on screen, for the host.
        /// </summary>
        public static readonly List<BannerView> Shown = new List<BannerView>();

        public readonly string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
        }

        public void Show()
        {
            if (!Shown.Contains(this))
            {
                Shown.Add(this);
            }
        }

        public void Hide()
        {
            Shown.Remove(this);
        }
    }
}
