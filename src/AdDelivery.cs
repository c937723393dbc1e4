using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// The banner of one modal, made on its first showing.
/// </summary>
public class AdDelivery : MonoBehaviour
{
    public string adUnitId;

    private BannerView bannerView;

    public void ShowBanner()
    {
        if (bannerView == null)
        {
            bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
            bannerView.LoadAd(new AdRequest());
        }
        bannerView.Show();
    }

    public void HideBanner()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }
}
