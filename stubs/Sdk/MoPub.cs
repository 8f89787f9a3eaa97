// Stand-in for the MoPub ad SDK: the SDK initializes at once, every request loads at once, a shown
// interstitial is dismissed, a shown rewarded video rewards and closes, a banner loads at 50 dp.
using System;
using System.Collections.Generic;

public class MoPubBase
{
    public class Consent
    {
        public enum Status
        {
            Unknown,
            Denied,
            DoNotTrack,
            PotentialWhitelist,
            Consented
        }
    }

    public class SdkConfiguration
    {
        public string AdUnitId;
        public RewardedNetwork[] NetworksToInit;
    }

    public enum RewardedNetwork
    {
        AdColony,
        AdMob,
        AppLovin,
        Facebook,
        IronSource,
        Vungle
    }

    public enum AdPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        Centered,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}

public static class MoPubManager
{
    public static Action<string> OnSdkInitalizedEvent;

    public static Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;
    public static Action OnConsentDialogLoadedEvent;
    public static Action<string> OnConsentDialogFailedEvent;
    public static Action OnConsentDialogShownEvent;

    public static Action<string, float> OnAdLoadedEvent;
    public static Action<string, string> OnAdFailedEvent;
    public static Action<string> OnAdClickedEvent;
    public static Action<string> OnAdExpandedEvent;
    public static Action<string> OnAdCollapsedEvent;

    public static Action<string> OnInterstitialLoadedEvent;
    public static Action<string, string> OnInterstitialFailedEvent;
    public static Action<string> OnInterstitialShownEvent;
    public static Action<string> OnInterstitialClickedEvent;
    public static Action<string> OnInterstitialDismissedEvent;
    public static Action<string> OnInterstitialExpiredEvent;

    public static Action<string> OnRewardedVideoLoadedEvent;
    public static Action<string, string> OnRewardedVideoFailedEvent;
    public static Action<string> OnRewardedVideoExpiredEvent;
    public static Action<string> OnRewardedVideoShownEvent;
    public static Action<string> OnRewardedVideoClickedEvent;
    public static Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static Action<string> OnRewardedVideoClosedEvent;
    public static Action<string> OnRewardedVideoLeavingApplicationEvent;

    internal static void Reset()
    {
        OnSdkInitalizedEvent = null;
        OnConsentStatusChangedEvent = null;
        OnConsentDialogLoadedEvent = null;
        OnConsentDialogFailedEvent = null;
        OnConsentDialogShownEvent = null;
        OnAdLoadedEvent = null;
        OnAdFailedEvent = null;
        OnAdClickedEvent = null;
        OnAdExpandedEvent = null;
        OnAdCollapsedEvent = null;
        OnInterstitialLoadedEvent = null;
        OnInterstitialFailedEvent = null;
        OnInterstitialShownEvent = null;
        OnInterstitialClickedEvent = null;
        OnInterstitialDismissedEvent = null;
        OnInterstitialExpiredEvent = null;
        OnRewardedVideoLoadedEvent = null;
        OnRewardedVideoFailedEvent = null;
        OnRewardedVideoExpiredEvent = null;
        OnRewardedVideoShownEvent = null;
        OnRewardedVideoClickedEvent = null;
        OnRewardedVideoFailedToPlayEvent = null;
        OnRewardedVideoReceivedRewardEvent = null;
        OnRewardedVideoClosedEvent = null;
        OnRewardedVideoLeavingApplicationEvent = null;
    }
}

public static class MoPubAndroid
{
    public static class PartnerApi
    {
        public static void GrantConsent()
        {
            MoPubBase.Consent.Status oldStatus = CurrentConsentStatus;
            CurrentConsentStatus = MoPubBase.Consent.Status.Consented;
            MoPubManager.OnConsentStatusChangedEvent?.Invoke(oldStatus, CurrentConsentStatus, true);
        }
    }

    public static MoPubBase.Consent.Status CurrentConsentStatus { get; private set; }

    public static bool CanCollectPersonalInfo => CurrentConsentStatus == MoPubBase.Consent.Status.Consented;

    /// <summary>
    /// Fixed at false in this stub, whereas MoPub returns true when the user must be shown a
    /// consent dialog.
    /// </summary>
    public static bool ShouldShowConsentDialog => false;

    public static bool? IsGdprApplicable { get; set; } = false;

    public static bool BannerShown { get; private set; }

    /// <summary>
    /// Raises OnSdkInitalizedEvent at once with the configuration's AdUnitId and ignores
    /// NetworksToInit, whereas MoPub first initializes the listed networks.
    /// </summary>
    public static void InitializeSdk(MoPubBase.SdkConfiguration sdkConfiguration)
    {
        MoPubManager.OnSdkInitalizedEvent?.Invoke(sdkConfiguration.AdUnitId);
    }

    /// <summary>
    /// Empty here, whereas MoPub loads the plugins for the given ad unit ids.
    /// </summary>
    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds)
    {
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
    }

    public static void RequestInterstitialAd(string adUnitId)
    {
        MoPubManager.OnInterstitialLoadedEvent?.Invoke(adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        Console.WriteLine("ads: interstitial shown");
        MoPubManager.OnInterstitialShownEvent?.Invoke(adUnitId);
        MoPubManager.OnInterstitialDismissedEvent?.Invoke(adUnitId);
    }

    public static void RequestRewardedVideo(string adUnitId, List<object> mediationSettings = null,
        string keywords = null, string userDataKeywords = null, double latitude = 99999,
        double longitude = 99999, string customerId = null)
    {
        MoPubManager.OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId)
    {
        Console.WriteLine("ads: rewarded video shown");
        MoPubManager.OnRewardedVideoShownEvent?.Invoke(adUnitId);
        // The reward here is always an empty label and an amount of 1, whatever reward the ad unit
        // would give.
        MoPubManager.OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "", 1);
        MoPubManager.OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    }

    /// <summary>
    /// position is ignored here, whereas MoPub places the banner there.
    /// </summary>
    public static void CreateBanner(string adUnitId, MoPubBase.AdPosition position)
    {
        Console.WriteLine("ads: banner shown");
        BannerShown = true;
        MoPubManager.OnAdLoadedEvent?.Invoke(adUnitId, 50);
    }

    public static void DestroyBanner(string adUnitId)
    {
        Console.WriteLine("ads: banner removed");
        BannerShown = false;
    }

    internal static void Reset()
    {
        CurrentConsentStatus = MoPubBase.Consent.Status.Unknown;
        IsGdprApplicable = false;
        BannerShown = false;
    }
}
