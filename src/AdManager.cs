/*
 * Wraps Unity Ads for interstitial and rewarded video ads. The constructor initializes the SDK
 * once, using game and placement IDs from Remote Settings when those keys exist. LoadSettings must
 * supply the per-location rules before CanShowAd can return true. Callers check CanShowAd
 * (location enabled, cooldown and focus delay elapsed) or CanShowRewardedAd, then call ShowAd or
 * ShowRewardedAd. The result callbacks of those calls reset Globals.appBackgroundReason and raise
 * the public delegate events. The two string-based listener methods map ad state names onto the
 * same state changes and events.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using System;

public class AdManager
{
    //System ads
    private string publisherId = "YOUR_PUBLISHER_ID";

    //ad appIds
    private string xiaomiGameId = "YOUR_GAME_ID";



    //xiaomi
    private string zoneIdAd = "video";
    /// <summary>
    /// Both placement IDs are defaults; the constructor replaces them with Remote Settings values
    /// when those keys exist, and ShowAd, ShowRewardedAd and JustShowIncentivizedAd pass them to
    /// Advertisement.Show.
    /// </summary>
    private string zoneIdRewardedAd = "rewardedVideo";
    

    //Ad location settings are placed under EconomyVariableSettings
    [System.Serializable]
    public class AdLocation
    {
        public bool enabled;    //Has to be enabled
        public int cooldown;    //Cooldown in seconds
        public int appFocusDelay;       //Delay after the app receives focus in seconds
        public InterstitialAdType type;     //Type to show
        public DateTime lastDateShown;       //Last time when shown. (UTC)
        /// <summary>
        /// The type picked for the next showing; it equals type, except that a Combined location
        /// starts with Static.
        /// </summary>
        public InterstitialAdType typeToShow;


        /// <summary>
        /// Leaves every field at its default: disabled, zero cooldown and delay, Static for both
        /// types, and DateTime.MinValue for lastDateShown.
        /// </summary>
        public AdLocation() 
        {

        }

        /// <summary>
        /// lastDate defaults to new DateTime(), which is DateTime.MinValue.
        /// </summary>
        public AdLocation(bool isEnabled, int cd, int delay, InterstitialAdType adType = InterstitialAdType.Static, DateTime lastDate = new DateTime())
        {
            enabled = isEnabled;
            cooldown = cd;
            appFocusDelay = delay;
            type = adType;
            typeToShow = adType;
            lastDateShown = lastDate;
            if (type == InterstitialAdType.Combined)
                typeToShow = InterstitialAdType.Static;
        }


        
    }
    
    //Ad locations
    public enum AdLocationName
    {
        None,
        PlayerDeath,
        BackToMenu,
        LevelReset
    }

    //Interstitial ad types
    public enum InterstitialAdType
    {
        Static,
        Video,
        Combined
    }

    /// <summary>
    /// Built-in rules keyed by location; for example, PlayerDeath allows one ad per 600 seconds and
    /// none within 120 seconds of the app regaining focus. Because the dictionary is static, it and
    /// its AdLocation objects are shared by every AdManager and by anything that edits them.
    /// </summary>
    public static Dictionary<AdLocationName, AdLocation> defaultAdLocations = new Dictionary<AdLocationName, AdLocation>()
    {
        {AdLocationName.PlayerDeath, new AdLocation(true, 600, 120, InterstitialAdType.Static)},
        {AdLocationName.BackToMenu, new AdLocation(true, 180, 90, InterstitialAdType.Video)},
        {AdLocationName.LevelReset, new AdLocation(true, 240, 120, InterstitialAdType.Static)}
    };
     
    /// <summary>
    /// Null until LoadSettings receives settings with a non-null adLocations; while it is null,
    /// CanShowAd always returns false.
    /// </summary>
    private Dictionary<AdLocationName, AdLocation> adLocations;

    //Event callbacks
    public delegate void InterstitialAdFetchSuccessEventListener();
    /// <summary>
    /// These public delegate fields are invoked only after a null check, so an event with no
    /// subscriber is skipped; subscribing with = instead of += replaces the earlier subscribers.
    /// </summary>
    public InterstitialAdFetchSuccessEventListener InterstitialAdFetchSuccessEvent;
	
	public delegate void VideoAdFetchSuccessEventListener();
	public VideoAdFetchSuccessEventListener VideoAdFetchSuccessEvent;
    
    public delegate void RewardedVideoFetchSuccessEventListener();
    public RewardedVideoFetchSuccessEventListener RewardedVideoFetchSuccessEvent;
    
    /// <summary>
    /// The bool is true only when the show result is Finished or the rewarded listener reports
    /// incentivized_result_complete; skipped or failed views pass false.
    /// </summary>
    public delegate void RewardedVideoFinishedEventListener(bool success);  //Success if result is clicked
    public RewardedVideoFinishedEventListener RewardedVideoFinishedEvent;
    
    public delegate void AdAudioStartedEventListener();
    public AdAudioStartedEventListener AdAudioStartedEvent;

    public delegate void AdAudioFinishedEventListener();
    public AdAudioFinishedEventListener AdAudioFinishedEvent;

    /// <summary>
    /// Raised by both result callbacks for every outcome, by ShowRewardedAd when no ad can be
    /// shown, and by the listeners on hide or failed states.
    /// </summary>
    public delegate void FinishedWatchingAdEventListener();  //When the ad has been closed from any manner
    public FinishedWatchingAdEventListener FinishedWatchingAdEvent;

    private bool enableTestMode = false;

    public AdManager() 
    {
        // Returning here leaves the SDK uninitialized, so AbleToShowAd, CanShowAd and
        // CanShowRewardedAd all return false from then on.
        if (!Advertisement.isSupported)
        {
            Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
            return;
        }

        // A second AdManager returns here without reading Remote Settings, so its placement IDs
        // keep the defaults above.
        if (Advertisement.isInitialized)
        {
            Debug.Log("Unity Ads is already initialized.");
            return;
        }

        // RemoteSettings.GetString returns its second argument when the key is absent, so the
        // current field values act as fallbacks.
        xiaomiGameId = RemoteSettings.GetString("xiaomiAdsGameId", xiaomiGameId);
        zoneIdAd = RemoteSettings.GetString("xiaomiAdsVideoPlacementId", zoneIdAd);
        zoneIdRewardedAd = RemoteSettings.GetString("xiaomiAdsRewardedVideoPlacementId", zoneIdRewardedAd);

        Debug.Log(string.Format("Initialize Unity Ads using Game ID {0} with TestMode {1}.",xiaomiGameId, enableTestMode ? "enabled" : "disabled"));
        // Ads become ready some time after this call; until Advertisement.IsReady reports true,
        // AbleToShowAd returns false.
        Advertisement.Initialize(xiaomiGameId, enableTestMode);
    }

    /// <summary>
    /// A null settings object, or one with null adLocations, leaves the previous dictionary in
    /// place, which is null on a fresh manager.
    /// </summary>
    public void LoadSettings(EconomyVariableSettings settings)
    {
        if (settings != null && settings.adLocations != null)
        {
            adLocations = new Dictionary<AdLocationName, AdLocation>();
            foreach (KeyValuePair<AdLocationName, AdLocation> p in settings.adLocations)
            {
                // Only references are copied, so an AdLocation changed through this dictionary
                // also changes the object held by the settings. Add throws ArgumentException if
                // the source repeats a key.
                adLocations.Add(p.Key, p.Value);
            }
        }
    }



	//Just shows an interstitial add from the Advert library.
	public void JustShowInterstitialAd()
	{
        // Shows the default placement with no readiness check, no result callback and no change to
        // appBackgroundReason, so none of the events fire.
        Advertisement.Show();
	}

	//Just shows an incentivized add from the Advert library.
	public void JustShowIncentivizedAd()
	{
		// The outcome is only logged; no reward or finished event is raised, and no readiness
		// check runs first.
		ShowOptions options = new ShowOptions();
		options.resultCallback = HandleJustShowResult;
        Advertisement.Show (zoneIdRewardedAd, options);
	}
		
	void HandleJustShowResult (ShowResult result)
	{
		switch (result) {
		case ShowResult.Finished:
			Debug.Log ("Video completed. User rewarded !");
			break;
		case ShowResult.Skipped:
			Debug.LogWarning ("Video was skipped.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("Video failed to show.");
			break;
		}
	}

    /// <summary>
    /// The common gate for every show path: network reachable, SDK initialized and an ad ready.
    /// Without a placement, readiness is asked of the default placement.
    /// </summary>
    private bool AbleToShowAd(string placementId = null) 
    {
        //If there is no internet
        if (Application.internetReachability == NetworkReachability.NotReachable) 
        {
            Debug.Log("No network connection!");
            return false;
        }

        //If ads are not initialized
        if (!Advertisement.isInitialized) 
        {
            Debug.Log("Advertisement not initialized!");
            return false;
        }

        //If ads are not ready
        if (!Advertisement.IsReady(placementId)) 
        {
            Debug.Log("Advertisement not ready!");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true only if locations are loaded, ads can show, the location is enabled, and both
    /// the cooldown since lastTimeShown and the delay since timeAppReceivedFocus have passed. Both
    /// times are compared with DateTime.UtcNow by ticks, and DateTime.CompareTo ignores Kind, so
    /// they must be UTC.
    /// </summary>
    public bool CanShowAd(AdLocationName adLocationName, DateTime lastTimeShown, DateTime timeAppReceivedFocus) 
    {
        //If no ad locations have been set
        if (adLocations == null) 
        {
            Debug.Log("No ad locations!");
            return false;
        }

        //Check if ads can be shown in general
        if (!AbleToShowAd()) 
            return false;

        //Check if ads are allowed at this location
        if (adLocations.ContainsKey(adLocationName)) 
        {
            if (!adLocations[adLocationName].enabled) 
            {
                Debug.Log(adLocationName + ": Ad location not enabled!");
                return false;
            }
        }
        else 
        {
            // A location missing from the loaded settings, including None, counts as disabled and
            // is rejected without a log line.
            return false;
        }


        //Compare with the last time shown
        DateTime now = DateTime.UtcNow;
        int cdCompareRes = -1;
        // Example for PlayerDeath (cooldown 600): if the ad was last shown at 10:00:00 and it is
        // now 10:08:00, now is compared with 10:10:00 and gives -1, so the ad is refused.
        cdCompareRes = now.CompareTo(lastTimeShown.AddSeconds(adLocations[adLocationName].cooldown));

        int appFocusCompareRes = -1;
        appFocusCompareRes = now.CompareTo(timeAppReceivedFocus.AddSeconds(adLocations[adLocationName].appFocusDelay));

        // !(appFocusCompareRes < 0) is the same as appFocusCompareRes >= 0, so both waits must be
        // over, and reaching the exact moment counts. With focus regained at 10:09:00, a
        // 120-second delay and now at 10:12:00, both checks pass.
        return cdCompareRes >= 0 && !(appFocusCompareRes < 0);
    }
        
    //Shows an interstitial ad if possible
    public void ShowAd(AdLocationName adLocationName)
    {
        // Only network, initialization and readiness are checked again here, so callers run
        // CanShowAd first to apply the location rules.
        if (AbleToShowAd())
        {
            // appBackgroundReason is set before Show, so it already reads Ad when the ad takes the
            // screen.
            OnAdStarted();
            ShowOptions options = new ShowOptions();
            options.resultCallback = OnAdFinished;
            Advertisement.Show (zoneIdAd, options);
        }
    }

    //Invoked when ad is starting to play. This is in case we need to start anything when theads starts
    private void OnAdStarted() 
    {
        Globals.appBackgroundReason = AppBackgroundReason.Ad;
    }

    /// <summary>
    /// For every result (Finished, Skipped or Failed), this clears the background reason and raises
    /// FinishedWatchingAdEvent before logging which result it was.
    /// </summary>
    private void OnAdFinished(ShowResult result) 
    {
        Globals.appBackgroundReason = AppBackgroundReason.Unknown;
        if (FinishedWatchingAdEvent != null) 
            FinishedWatchingAdEvent();

        switch (result) {
            case ShowResult.Finished:
                Debug.Log("Ad completed.");
                break;
            case ShowResult.Skipped:
                Debug.LogWarning("Ad was skipped.");
                break;
            case ShowResult.Failed:
                Debug.LogError("Ad failed to show.");
                break;
		}
    }


    /**
     * Rewarded ads
     */ 
    public bool CanShowRewardedAd() 
    {
        //Check if ads can be shown at all
        if (!AbleToShowAd(zoneIdRewardedAd)) 
            return false;

        // Rewarded ads have no enable, cooldown or focus-delay rule; only network, initialization
        // and readiness gate them.
        return true;
    }

    /// <summary>
    /// Either starts a rewarded ad whose result arrives later in OnRewardedAdFinished, or finishes
    /// at once without a reward result.
    /// </summary>
    public void ShowRewardedAd() 
    {
        bool canShowAd = CanShowRewardedAd();

        if (canShowAd)
        {
            OnRewardedAdStarted();
            ShowOptions options = new ShowOptions();
            options.resultCallback = OnRewardedAdFinished;
            Advertisement.Show(zoneIdRewardedAd, options);
        }
        else
        {
            // When no ad can be shown, FinishedWatchingAdEvent still fires so that code waiting
            // for the ad to close can continue; RewardedVideoFinishedEvent is not raised in this
            // case.
            if (FinishedWatchingAdEvent != null) 
                FinishedWatchingAdEvent();
        }

    }

    private void OnRewardedAdStarted() 
    {
        Globals.appBackgroundReason = AppBackgroundReason.RewardedAd;
    }

    /// <summary>
    /// FinishedWatchingAdEvent fires before RewardedVideoFinishedEvent, so its handlers run before
    /// any reward is granted or refused.
    /// </summary>
    private void OnRewardedAdFinished(ShowResult result) 
    {
        Globals.appBackgroundReason = AppBackgroundReason.Unknown;
        if (FinishedWatchingAdEvent != null) 
            FinishedWatchingAdEvent();

        switch (result) {
		// Only Finished grants the reward with true; Skipped and Failed both report false.
		case ShowResult.Finished:
			Debug.Log ("Rewarded Ad completed. User Rewarded!");
			if (RewardedVideoFinishedEvent != null) 
				RewardedVideoFinishedEvent (true);
			break;
		case ShowResult.Skipped:
			Debug.Log ("Rewarded Ad skipped.");
			if (RewardedVideoFinishedEvent != null) 
				RewardedVideoFinishedEvent (false);
			break;
		case ShowResult.Failed:
	        Debug.Log("Rewarded Ad failed.");
			if (RewardedVideoFinishedEvent != null) 
				RewardedVideoFinishedEvent (false);
			break;
		}
    }

    /// <summary>
    /// Xiaomi ads
    /// </summary>
    #region Events for Xiomi unity ads
    private void InterstitialAdListener(string adState, string adTag)
    {
        // App Show, Hide, and HideWithNoReward events recorded under these conditions.
        if (adState.Equals("show"))
        {
            // Each state name is tested by its own if, and the names differ, so one call runs at
            // most one branch. adState must not be null, because Equals is called on it. A show
            // state sets the reason to Ad; hide and failed both reset it and raise
            // FinishedWatchingAdEvent, so code waiting on the ad continues either way.
            Globals.appBackgroundReason = AppBackgroundReason.Ad;
        }

        if (adState.Equals("hide"))
        {
            Globals.appBackgroundReason = AppBackgroundReason.Unknown;

            //When the ad has been closed from any manner
            if (FinishedWatchingAdEvent != null)
                FinishedWatchingAdEvent();
        }


        // An App Store is visible due to a click on an Ad.
        if (adState.Equals("click")) { }

        // Interstitial ad not available.
        if (adState.Equals("failed"))
        {
            Globals.appBackgroundReason = AppBackgroundReason.Unknown;

            //When the ad has been closed from any manner
            if (FinishedWatchingAdEvent != null)
                FinishedWatchingAdEvent();
        }

        // ADAvailable ad --> Ad Ready
        if (adState.Equals("available"))
        {
            // available raises the fetch-success event; click and fetch_failed are accepted but do
            // nothing.
            if (InterstitialAdFetchSuccessEvent != null)
                InterstitialAdFetchSuccessEvent();
        }

        // Fetching interstitial ad failed.
        if (adState.Equals("fetch_failed")) { }

        // Audio starting
        if (adState.Equals("audio_starting"))
        {
            if (AdAudioStartedEvent != null)
                AdAudioStartedEvent();
        }


        // Audio finished
        if (adState.Equals("audio_finished"))
        {
            if (AdAudioFinishedEvent != null)
                AdAudioFinishedEvent();
        }

    }

    /// <summary>
    /// Unlike the interstitial listener, hide here changes nothing and raises no event. The reward
    /// outcome and the reset of appBackgroundReason come from the incentivized_result states, and
    /// FinishedWatchingAdEvent fires only on failed.
    /// </summary>
    private void RewardVideoAdListener (string adState, string adTag)
    {
        // App Show, Hide, and HideWithNoReward events recorded under these conditions
        if (adState.Equals("show")) {
            Globals.appBackgroundReason = AppBackgroundReason.RewardedAd;
        }

		if (adState.Equals("hide")) { }

        // An App Store is visible due to a click on an Ad
        if (adState.Equals("click")) { }

        // No ad received in response to a show call.
        // Video ad not available
        if (adState.Equals("failed"))
        {
            Globals.appBackgroundReason = AppBackgroundReason.Unknown;
            
            //When the ad has been closed from any manner
            if (FinishedWatchingAdEvent != null)
                FinishedWatchingAdEvent();
        }

        // Video Ad Available --> Ad Ready
        if (adState.Equals("available"))
        {
            Debug.Log("Video ad fetch !  ");
            if (RewardedVideoFetchSuccessEvent != null)
                RewardedVideoFetchSuccessEvent();
            

        }

            // Unknown error when attempting to fetch a video ad.
        if (adState.Equals("fetch_failed")) { }

		// complete maps to a true reward and incomplete to false; both reset appBackgroundReason
		// first.
		if (adState.Equals("incentivized_result_complete")) {
				Globals.appBackgroundReason = AppBackgroundReason.Unknown;
				
			if (RewardedVideoFinishedEvent != null) 
				RewardedVideoFinishedEvent (true);
		}

		if (adState.Equals("incentivized_result_incomplete")) {
				Globals.appBackgroundReason = AppBackgroundReason.Unknown;

			if (RewardedVideoFinishedEvent != null) 
				RewardedVideoFinishedEvent (false);
		}

        // Audio starting
		if (adState.Equals("audio_starting"))
		{
            // The audio states raise the same shared audio events as interstitial ads do.
            Debug.Log("Rewarded video : "+adState);
			if (AdAudioStartedEvent != null) 
				AdAudioStartedEvent();
		}
		
		// Audio finished
		if (adState.Equals("audio_finished"))
		{
            Debug.Log("Rewarded video : " + adState);
			if (AdAudioFinishedEvent != null) 
				AdAudioFinishedEvent();
		}
    }
   

    #endregion
}
