/*
 * Manages the game's banner, interstitial and rewarded ads through the ad SDK as one instance that
 * persists across scenes. Start initializes the SDK, and its initialized event, after a 0.1 second
 * delay, caches consent values and requests all three ad types. SDK callbacks keep the static
 * availability flags in step and request a new ad whenever one fails, expires, is shown or closes.
 * Requests made while offline retry every 10 seconds. showInterstitial and showRewarded are the
 * entry points for game code: a cooldown timer holds interstitials back, and each show stores a
 * one-shot callback that the matching SDK event runs and then clears.
 */
using UnityEngine;
using System;
using GameAnalyticsSDK;
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys itself in Awake.
    /// </summary>
    public static AdManager instance;
    /// <summary>
    /// Minimum seconds that must pass after _lastInterstitialTime before an interstitial shows.
    /// Start resets it to 30, so any value assigned before Start is lost, and each shown
    /// interstitial adds adIntervalChange to it.
    /// </summary>
    public static float interstitialCooldown = 30f;
    public static float defaultAdInterval = 30f;
    public static bool rewardedCompleted = false;
    public static bool rewardedOpened = false;

  
    public static int remoteInitialNoAd = 1;
    /// <summary>
    /// Added to interstitialCooldown each time an interstitial is shown. With the default of 0 the
    /// cooldown stays fixed, while 5 would give 30, 35 and 40 seconds after successive shows.
    /// </summary>
    public static float adIntervalChange=0;
    /// <summary>
    /// True from a rewarded load until the next show, reward, close, failure or expiry.
    /// RequestRewarded asks the SDK for a video only while it is false.
    /// </summary>
    public static bool _rewardedAvailable = false;
    /// <summary>
    /// Cached consent state, filled by UpdateConsentValues after SDK init and refreshed by
    /// ConsentStatusChanged.
    /// </summary>
    private MoPubBase.Consent.Status _currentConsentStatus;
    private bool _canCollectPersonalInfo;
    private bool _shouldShowConsentDialog;
    private bool? _isGdprApplicable = false;
    private readonly string[] _bannerAdUnits = new string[] {
        "YOUR_BANNER_AD_UNIT_ID"
    };
    private readonly string[] _interstitialAdUnits = new string[] {
        "YOUR_INTERSTITIAL_AD_UNIT_ID"
    };
    private readonly string[] _rewardedVideoAdUnits = new string[] {
        "YOUR_REWARDED_VIDEO_AD_UNIT_ID"
    };

    /// <summary>
    /// Set when an interstitial loads and cleared on failure, expiry or dismissal; together with
    /// the cooldown it decides whether showInterstitial shows an ad.
    /// </summary>
    public static bool _interstitialAvailable = false;
    /// <summary>
    /// Real time in seconds since startup from which the cooldown counts. It is reset at Init, when
    /// an interstitial is dismissed and when a rewarded video grants its reward, so no interstitial
    /// follows any of these within interstitialCooldown seconds.
    /// </summary>
    private static float _lastInterstitialTime = 0f;

    public UnityEngine.UI.Image bannerBackgroundGo;
    /// <summary>
    /// Holds the single reward callback for the current rewarded show. showRewarded replaces it,
    /// and it is set to null after it runs so a reward fires once.
    /// </summary>
    public event Action OnRewardedVideoWatched = delegate { };

    /// <summary>
    /// Invoked, if set, each time a rewarded video finishes loading.
    /// </summary>
    public static Action OnRewardedReady;

    /// <summary>
    /// True from the reward event until the rewarded video closes.
    /// </summary>
    private bool isRewardedGet = false;
    /// <summary>
    /// The first instance survives scene loads and starts the interstitial cooldown clock; a second
    /// instance is destroyed, so the static state belongs to one object.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Init();
        }
        else
        {
            Destroy(gameObject);
        }

    }

    private void Init()
    {
        // Counting from startup means no interstitial can show during the first
        // interstitialCooldown seconds of play.
        _lastInterstitialTime = Time.realtimeSinceStartup;
    }
    #region UNITY_EVENTS
    /// <summary>
    /// Each handler added here is removed in OnDisable. Keeping the two lists in step stops a
    /// handler from being registered twice when the object is enabled again.
    /// </summary>
    void OnEnable()
    {
        // Register for MoPub UI events.

        // SDK INIT
        MoPubManager.OnSdkInitalizedEvent += OnSdkInitializedEvent;

        // CONSENT
        MoPubManager.OnConsentStatusChangedEvent += OnConsentStatusChangedEvent;
        MoPubManager.OnConsentDialogLoadedEvent += OnConsentDialogLoadedEvent;
        MoPubManager.OnConsentDialogFailedEvent += OnConsentDialogFailedEvent;
        MoPubManager.OnConsentDialogShownEvent += OnConsentDialogShownEvent;

        // BANNER
        MoPubManager.OnAdLoadedEvent += OnAdLoadedEvent;
        MoPubManager.OnAdFailedEvent += OnAdFailedEvent;
        MoPubManager.OnAdClickedEvent += OnAdClickedEvent;
        MoPubManager.OnAdExpandedEvent += OnAdExpandedEvent;
        MoPubManager.OnAdCollapsedEvent += OnAdCollapsedEvent;

        // INTERSTITIAL
        MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailedEvent;
        MoPubManager.OnInterstitialShownEvent += OnInterstitialShownEvent;
        MoPubManager.OnInterstitialClickedEvent += OnInterstitialClickedEvent;
        MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissedEvent;
        MoPubManager.OnInterstitialExpiredEvent += OnInterstitialExpiredEvent;

        // REWARDED VIDEO
        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpiredEvent;
        MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShownEvent;
        MoPubManager.OnRewardedVideoClickedEvent += OnRewardedVideoClickedEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplicationEvent;

    }

    void OnDisable()
    {
        // Remove all event handlers
        // SDK INIT
        MoPubManager.OnSdkInitalizedEvent -= OnSdkInitializedEvent;

        // CONSENT
        MoPubManager.OnConsentStatusChangedEvent -= OnConsentStatusChangedEvent;
        MoPubManager.OnConsentDialogLoadedEvent -= OnConsentDialogLoadedEvent;
        MoPubManager.OnConsentDialogFailedEvent -= OnConsentDialogFailedEvent;
        MoPubManager.OnConsentDialogShownEvent -= OnConsentDialogShownEvent;

        // BANNER
        MoPubManager.OnAdLoadedEvent -= OnAdLoadedEvent;
        MoPubManager.OnAdFailedEvent -= OnAdFailedEvent;
        MoPubManager.OnAdClickedEvent -= OnAdClickedEvent;
        MoPubManager.OnAdExpandedEvent -= OnAdExpandedEvent;
        MoPubManager.OnAdCollapsedEvent -= OnAdCollapsedEvent;

        // INTERSTITIAL
        MoPubManager.OnInterstitialLoadedEvent -= OnInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent -= OnInterstitialFailedEvent;
        MoPubManager.OnInterstitialShownEvent -= OnInterstitialShownEvent;
        MoPubManager.OnInterstitialClickedEvent -= OnInterstitialClickedEvent;
        MoPubManager.OnInterstitialDismissedEvent -= OnInterstitialDismissedEvent;
        MoPubManager.OnInterstitialExpiredEvent -= OnInterstitialExpiredEvent;

        // REWARDED VIDEO
        MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent -= OnRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoExpiredEvent -= OnRewardedVideoExpiredEvent;
        MoPubManager.OnRewardedVideoShownEvent -= OnRewardedVideoShownEvent;
        MoPubManager.OnRewardedVideoClickedEvent -= OnRewardedVideoClickedEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent -= OnRewardedVideoLeavingApplicationEvent;
    }


    /// <summary>
    /// Initializes the SDK with the first interstitial unit and a list of networks, then loads
    /// plugins for the banner, interstitial and rewarded units; ad requests wait for the SDK's
    /// initialized event.
    /// </summary>
    private void Start()
    {
        PresageLib.Presage.Initialize("YOUR_PRESAGE_API_KEY");

        // whether pre-initalizing MoPub SDK or not, you can inititalize SDK anytime you want during runtime
        MoPubAndroid.InitializeSdk(new MoPubBase.SdkConfiguration()
        {

            AdUnitId = _interstitialAdUnits[0],
            NetworksToInit = new MoPubBase.RewardedNetwork[]
        {
            MoPubBase.RewardedNetwork.Facebook,
            MoPubBase.RewardedNetwork.AdMob,
            MoPubBase.RewardedNetwork.AppLovin,
            MoPubBase.RewardedNetwork.IronSource,
            MoPubBase.RewardedNetwork.Vungle,
        }
        });


        MoPubAndroid.LoadBannerPluginsForAdUnits(_bannerAdUnits);
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(_interstitialAdUnits);
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(_rewardedVideoAdUnits);


        interstitialCooldown = 30.0f;

    }

    void SdkInitialized()
    {
        // Consent is granted only where GDPR is known not to apply; elsewhere the user's own
        // consent status stays. It is granted before reading consent values, so the cached values
        // reflect it.
        if (MoPubAndroid.IsGdprApplicable == false)
            MoPubAndroid.PartnerApi.GrantConsent();
        // Ads are requested only after the consent values are cached: rewarded first, then
        // interstitial, then banner.
        UpdateConsentValues();
        RequestRewarded();
        RequestInterstitial();
        RequestBanner();

    }
    #endregion
    #region SDK_INIT_EVENTS
    void OnSdkInitializedEvent(string adUnitId)
    {
        Debug.Log("OnSdkInitializedEvent: " + adUnitId);
        // The 0.1 second delay runs SdkInitialized on a later frame rather than inside the SDK
        // callback.
        StartCoroutine(SDKInitializeDelayed());
    }
    IEnumerator SDKInitializeDelayed()
    {
        yield return new WaitForSeconds(0.1f);
        SdkInitialized();
    }

    #endregion

    #region CONSENT_EVENTS
    void OnConsentStatusChangedEvent(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus, bool canCollectPersonalInfo)
    {
        Debug.Log("OnConsetStatusChangedEvent: old=" + oldStatus + " new=" + newStatus + " personalInfoOk=" + canCollectPersonalInfo);
        // Only the cached consent values change here; no ads are requested or reloaded.
        ConsentStatusChanged(newStatus, canCollectPersonalInfo);
    }

    void OnConsentDialogLoadedEvent()
    {
        Debug.Log("OnConsentDialogLoadedEvent: dialog loaded");
    }

    void OnConsentDialogFailedEvent(string err)
    {
        Debug.Log("OnConsentDialogFailedEvent: " + err);
    }

    void OnConsentDialogShownEvent()
    {
        Debug.Log("OnConsentDialogShownEvent: dialog shown");
    }
    #endregion

    #region BANNER_EVENTS
    /// <summary>
    /// Converts a banner height in density-independent units to pixels, with 160 dpi as the base:
    /// 50 at 320 dpi gives 100 pixels, and the cast drops any fraction. If Screen.dpi reports 0,
    /// the result is 0.
    /// </summary>
    private int CalculateBannerHeight(float bannerHeight)
    {
        return (int)(bannerHeight * (Screen.dpi / 160));
    }
    void OnAdLoadedEvent(string adUnitId, float height)
    {
        Debug.Log("OnAdLoadedEvent: " + adUnitId + " height: " + height);
        if (_bannerAdUnits[0].Equals(adUnitId))
        {
            Debug.Log(" OPENING BG ");
            bannerBackgroundGo.gameObject.SetActive(true);
            // On iOS, when the bottom safe-area inset is more than 50 pixels, the reported height
            // is replaced with 54 before conversion.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if(Screen.safeArea.yMin> 50)
                {
                    height = 54;
                }
            }
            // Adds the bottom safe-area inset so the background also covers the space below the
            // banner.
            var bannerHeightPixels = CalculateBannerHeight(height) + Screen.safeArea.yMin;

            // Scales screen pixels to a reference height of 1920 units: 100 pixels with no inset
            // on a 960-pixel-high screen gives 1920 * 100 / 960 = 200. The result is used as the
            // image height and, halved, as its upward offset.
            float calculatedHeight = 1920 * bannerHeightPixels / Screen.height;
            bannerBackgroundGo.rectTransform.sizeDelta = new Vector2(0, calculatedHeight);
            bannerBackgroundGo.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, calculatedHeight/2);
        }
    }

    void OnAdFailedEvent(string adUnitId, string error)
    {
        Debug.Log("OnAdFailedEvent: " + adUnitId);
        // Only a failure of the banner unit hides the background; failures of other units are
        // ignored here.
        if (_bannerAdUnits[0].Equals(adUnitId))
        {
            Debug.Log(" CLOSING BANNER BG ");
            bannerBackgroundGo.gameObject.SetActive(false);
        }
    }

    void OnAdClickedEvent(string adUnitId)
    {
        Debug.Log("OnAdClickedEvent: " + adUnitId);
    }

    void OnAdExpandedEvent(string adUnitId)
    {
        Debug.Log("OnAdExpandedEvent: " + adUnitId);
    }

    void OnAdCollapsedEvent(string adUnitId)
    {
        Debug.Log("OnAdCollapsedEvent: " + adUnitId);
        // A banner collapse also hides the background image, and only the next banner load shows
        // it again.
        if (_bannerAdUnits[0].Equals(adUnitId))
        {
            Debug.Log(" CLOSING BANNER BG ");
            bannerBackgroundGo.gameObject.SetActive(false);
        }
    }
    #endregion

    #region INTERSTITIAL_EVENTS
    void OnInterstitialLoadedEvent(string adUnitId)
    {
        _interstitialAvailable = true;
        Debug.Log("OnInterstitialLoadedEvent: " + adUnitId);
    }

    /// <summary>
    /// Clearing the flag before re-requesting lets RequestInterstitial pass its availability check,
    /// so a failed load is retried at once.
    /// </summary>
    void OnInterstitialFailedEvent(string adUnitId, string error)
    {
        _interstitialAvailable = false;
        RequestInterstitial();
    }

    void OnInterstitialShownEvent(string adUnitId)
    {
        Debug.Log("************INTERSTITIAL SUCCESS************");
        Tracker.TrackInterstitialsShown();
    }

    void OnInterstitialClickedEvent(string adUnitId)
    {
        Debug.Log("************ INTERSTITIAL CLICKED**********");
        Tracker.TrackInterstitialsClicked();
    }

    void OnInterstitialDismissedEvent(string adUnitId)
    {
        Debug.Log("************INTERSTITIAL CLOSED************");
        // Dismissal restarts the cooldown, marks the ad as used and requests the next one before
        // running the stored close callback once and clearing it.
        _lastInterstitialTime = Time.realtimeSinceStartup;
        _interstitialAvailable = false;
        RequestInterstitial();
        if (interstitialCloseCallback != null)
        {
            interstitialCloseCallback();
            interstitialCloseCallback = null;
        }
    }

    void OnInterstitialExpiredEvent(string adUnitId)
    {
        Debug.Log("OnInterstitialExpiredEvent: " + adUnitId);
        _interstitialAvailable = false;
        RequestInterstitial();
    }
    #endregion

    #region REWARDED_VIDEO_EVENTS
    /// <summary>
    /// Marks a rewarded video ready and notifies OnRewardedReady.
    /// </summary>
    void OnRewardedVideoLoadedEvent(string adUnitId)
    {
        _rewardedAvailable = true;

        Debug.Log("*************REWARDED VIDEO READY********** :");
        if (OnRewardedReady != null)
        {
            OnRewardedReady();
        }
    }

    void OnRewardedVideoFailedEvent(string adUnitId, string error)
    {
        Debug.Log("************ FAILED TO LOAD REWARDED ; REASON " + error + " ***********");
        _rewardedAvailable = false;
        RequestRewarded();
    }

    void OnRewardedVideoExpiredEvent(string adUnitId)
    {
        _rewardedAvailable = false;
        RequestRewarded();
        Debug.Log("OnRewardedVideoExpiredEvent: " + adUnitId);
    }

    void OnRewardedVideoShownEvent(string adUnitId)
    {
        // A shown video cannot be played again, so the flag drops before the reward arrives.
        _rewardedAvailable = false;

        Debug.Log("*************REWARDED VIDEO ENDED**********");

        Tracker.TrackRewardedVideoShown();


        // In the editor the reward is granted as soon as the video shows, runs once, and a new
        // video is requested. Elsewhere the reward comes only from
        // OnRewardedVideoReceivedRewardEvent.
        if (Application.isEditor)
        {
            if (OnRewardedVideoWatched != null)
            {
                OnRewardedVideoWatched();
                OnRewardedVideoWatched = null;
            }
            RequestRewarded();
        }
    }

    void OnRewardedVideoClickedEvent(string adUnitId)
    {
        Debug.Log("*************REWARDED VIDEO CLICKED**********");
        Tracker.TrackRewardedVideoClicked();
    }

    void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        // A failed play only clears rewardedOpened; the availability flag keeps its value and no
        // new request is made.
        rewardedOpened = false;
    }

    void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        // Restarting the interstitial timer keeps an interstitial from following right after a
        // reward.
        _lastInterstitialTime = Time.realtimeSinceStartup;
        isRewardedGet = true;
        // The stored callback runs at most once and is then cleared, so a repeated event grants
        // nothing more.
        if (OnRewardedVideoWatched != null)
        {
            OnRewardedVideoWatched();
            OnRewardedVideoWatched = null;
        }
        _rewardedAvailable = false;
        RequestRewarded();
        Debug.Log("*************REWARDED VIDEO REWARDED**********");
    }

    void OnRewardedVideoClosedEvent(string adUnitId)
    {
        // Closing ends the rewarded session: both flags clear, the next video is requested and
        // isRewardedGet resets for the next show.
        rewardedOpened = false;
        _rewardedAvailable = false;
        RequestRewarded();
        isRewardedGet = false;
        Debug.Log("*************REWARDED VIDEO CLOSED**********");
    }

    void OnRewardedVideoLeavingApplicationEvent(string adUnitId)
    {
        Debug.Log("OnRewardedVideoLeavingApplicationEvent: " + adUnitId);

    }
    #endregion
    public bool isRewardedReady()
    {
        return _rewardedAvailable;
    }


    /// <summary>
    /// When a video is loaded, stores rewardAction as the only reward callback and shows the first
    /// rewarded unit. Otherwise it requests a video, leaves rewardedOpened false and never calls
    /// rewardAction.
    /// </summary>
    public void showRewarded(Action rewardAction)
    {

        if (_rewardedAvailable)
        {
            OnRewardedVideoWatched = rewardAction;

            Debug.Log("************ SHOWING REWARDED*************");
            rewardedOpened = true;
            MoPubAndroid.ShowRewardedVideo(_rewardedVideoAdUnits[0]);
        }
        else
        {
            RequestRewarded();
            rewardedOpened = false;
            Debug.Log("************ REWARDED NOT LOADED*************");
        }
    }
    /// <summary>
    /// Close callback for the interstitial now showing; OnInterstitialDismissedEvent runs it and
    /// then clears it.
    /// </summary>
    private Action interstitialCloseCallback;
    /// <summary>
    /// Runs the callback at once when the cooldown is still running or no ad is loaded. When an ad
    /// is shown, the callback runs on dismissal instead.
    /// </summary>
    public void showInterstitial(System.Action closeCallback = null)
    {
        Debug.Log("showInterstitial called");

        interstitialCloseCallback = closeCallback;

        // Example: with a cooldown of 30, a last reset at 100 s and the time now 120 s, 20 < 30,
        // so nothing is shown.
        if ((Time.realtimeSinceStartup - _lastInterstitialTime) < interstitialCooldown)
        {
            Debug.Log("... but cooldown is not reached");
            if (closeCallback != null)
            {
                closeCallback();
                interstitialCloseCallback = null;
            }
            return;
        }

        if (_interstitialAvailable)
        {
            Debug.Log("Do SHOW ADS");
            interstitialCooldown += adIntervalChange;
            MoPubAndroid.ShowInterstitialAd(_interstitialAdUnits[0]);
        }
        else
        {
            if (closeCallback != null)
            {
                closeCallback();
                interstitialCloseCallback = null;
            }

            Debug.Log("*******************INTERSTITIAL NOT READY*******************");
            // Requests straight from the SDK, without the reachability retry that
            // RequestInterstitial has.
            MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits[0]);
        }

    }
    /// <summary>
    /// Applies the same cooldown and availability checks as showInterstitial but has no side
    /// effects, so callers can check before showing.
    /// </summary>
    public bool canShowInterstitialAd()
    {
        if ((Time.realtimeSinceStartup - _lastInterstitialTime) < interstitialCooldown)
        {
            return false;
        }

        if (_interstitialAvailable)
        {
            return true;
        }
        return false;

    }
    public void showRewardedForColor()
    {
    }

    /// <summary>
    /// While the device reports no network, schedules itself again every 10 seconds. Invoke looks
    /// the method up by its name, so renaming it breaks the retry. Once online, it asks for an ad
    /// only if none is loaded.
    /// </summary>
    public void RequestInterstitial()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Invoke("RequestInterstitial", 10);
            return;
        }

        if (!_interstitialAvailable)
        {
            MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits[0]);
        }

    }
    /// <summary>
    /// Same offline retry and loaded check as RequestInterstitial, for the first rewarded unit.
    /// </summary>
    public void RequestRewarded()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Invoke("RequestRewarded", 10);
            return;
        }

        if (!_rewardedAvailable)
        {
            MoPubAndroid.RequestRewardedVideo(
               _rewardedVideoAdUnits[0],
                null, null, null, 99999d, 99999d, null
            );
        }
    }



    /// <summary>
    /// Has no loaded-state check: each call made while online asks the SDK to create the banner at
    /// bottom center.
    /// </summary>
    public void RequestBanner()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Invoke("RequestBanner", 10);
            return;
        }

        MoPubAndroid.CreateBanner(_bannerAdUnits[0], MoPubBase.AdPosition.BottomCenter);
    }


    #region GDPR_CONSENT
    /// <summary>
    /// Reads all four consent values from the SDK; SdkInitialized calls it after any consent grant,
    /// so the cache includes that grant.
    /// </summary>
    private void UpdateConsentValues()
    {
        _canCollectPersonalInfo = MoPubAndroid.CanCollectPersonalInfo;
        _currentConsentStatus = MoPubAndroid.CurrentConsentStatus;
        _shouldShowConsentDialog = MoPubAndroid.ShouldShowConsentDialog;
        _isGdprApplicable = MoPubAndroid.IsGdprApplicable;
    }
    /// <summary>
    /// Takes the status and collection permission from the event and rereads only the dialog flag
    /// from the SDK; the GDPR flag keeps the value set by UpdateConsentValues.
    /// </summary>
    public void ConsentStatusChanged(MoPubBase.Consent.Status newStatus, bool canCollectPersonalInfo)
    {
        _canCollectPersonalInfo = canCollectPersonalInfo;
        _currentConsentStatus = newStatus;
        _shouldShowConsentDialog = MoPubAndroid.ShouldShowConsentDialog;
    }
    #endregion

    /// <summary>
    /// Removes only the banner; interstitials and rewarded videos are still requested and shown.
    /// </summary>
    public void NoAdsBuy()
    {
        MoPubAndroid.DestroyBanner(_bannerAdUnits[0]);
    }
}
