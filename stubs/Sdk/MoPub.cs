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
    public static event Action<string> OnSdkInitalizedEvent;

    public static event Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;
    public static event Action OnConsentDialogLoadedEvent;
    public static event Action<string> OnConsentDialogFailedEvent;
    public static event Action OnConsentDialogShownEvent;

    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent;
    public static event Action<string> OnAdExpandedEvent;
    public static event Action<string> OnAdCollapsedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;

    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string> OnRewardedVideoClickedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoLeavingApplicationEvent;

    internal static void RaiseSdkInitialized(string adUnitId)
    {
        OnSdkInitalizedEvent?.Invoke(adUnitId);
    }

    internal static void RaiseConsentStatusChanged(MoPubBase.Consent.Status oldStatus,
        MoPubBase.Consent.Status newStatus, bool canCollectPersonalInfo)
    {
        OnConsentStatusChangedEvent?.Invoke(oldStatus, newStatus, canCollectPersonalInfo);
    }

    internal static void RaiseAdLoaded(string adUnitId, float height)
    {
        OnAdLoadedEvent?.Invoke(adUnitId, height);
    }

    internal static void RaiseInterstitialLoaded(string adUnitId)
    {
        OnInterstitialLoadedEvent?.Invoke(adUnitId);
    }

    internal static void RaiseInterstitialShown(string adUnitId)
    {
        OnInterstitialShownEvent?.Invoke(adUnitId);
    }

    internal static void RaiseInterstitialDismissed(string adUnitId)
    {
        OnInterstitialDismissedEvent?.Invoke(adUnitId);
    }

    internal static void RaiseRewardedVideoLoaded(string adUnitId)
    {
        OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
    }

    internal static void RaiseRewardedVideoShown(string adUnitId)
    {
        OnRewardedVideoShownEvent?.Invoke(adUnitId);
    }

    internal static void RaiseRewardedVideoReceivedReward(string adUnitId, string label, float amount)
    {
        OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount);
    }

    internal static void RaiseRewardedVideoClosed(string adUnitId)
    {
        OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    }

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
            MoPubManager.RaiseConsentStatusChanged(oldStatus, CurrentConsentStatus, true);
        }
    }

    public static MoPubBase.Consent.Status CurrentConsentStatus { get; private set; }

    public static bool CanCollectPersonalInfo => CurrentConsentStatus == MoPubBase.Consent.Status.Consented;

    public static bool ShouldShowConsentDialog => false;

    public static bool? IsGdprApplicable => false;

    public static bool BannerShown { get; private set; }

    public static void InitializeSdk(MoPubBase.SdkConfiguration sdkConfiguration)
    {
        MoPubManager.RaiseSdkInitialized(sdkConfiguration.AdUnitId);
    }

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
        MoPubManager.RaiseInterstitialLoaded(adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        Console.WriteLine("ads: interstitial shown");
        MoPubManager.RaiseInterstitialShown(adUnitId);
        MoPubManager.RaiseInterstitialDismissed(adUnitId);
    }

    public static void RequestRewardedVideo(string adUnitId, List<object> mediationSettings = null,
        string keywords = null, string userDataKeywords = null, double latitude = 99999,
        double longitude = 99999, string customerId = null)
    {
        MoPubManager.RaiseRewardedVideoLoaded(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId)
    {
        Console.WriteLine("ads: rewarded video shown");
        MoPubManager.RaiseRewardedVideoShown(adUnitId);
        MoPubManager.RaiseRewardedVideoReceivedReward(adUnitId, "", 1);
        MoPubManager.RaiseRewardedVideoClosed(adUnitId);
    }

    public static void CreateBanner(string adUnitId, MoPubBase.AdPosition position)
    {
        Console.WriteLine("ads: banner shown");
        BannerShown = true;
        MoPubManager.RaiseAdLoaded(adUnitId, 50);
    }

    public static void DestroyBanner(string adUnitId)
    {
        Console.WriteLine("ads: banner removed");
        BannerShown = false;
    }

    internal static void Reset()
    {
        CurrentConsentStatus = MoPubBase.Consent.Status.Unknown;
        BannerShown = false;
    }
}
