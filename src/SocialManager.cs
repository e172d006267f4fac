/*
 * Opens the platform share sheet with a preset message and store link for Facebook, Twitter or a
 * generic target, and reports the outcome through ShareResultEvent. Each share method records
 * Globals.appBackgroundReason before handing off, and its completion callback sets it back to
 * Unknown before raising the event. The rewarded flag only chooses between the two message texts.
 */
using UnityEngine;

public class SocialManager {
    
    public enum SharePlatform {
		Facebook,
		Twitter,
		Other,
	}

    /// <summary>
    /// Raised from the share callbacks with the platform and whether the share succeeded; with no
    /// subscribers, the Facebook and Twitter results are only logged.
    /// </summary>
    public delegate void ShareResultEventhandler(SharePlatform platform, bool success);
    public event ShareResultEventhandler ShareResultEvent;

    private string GetTimeFormatted() {
		int minutes, seconds, milliseconds;
		// Formats Game.levelTime as minutes:seconds.milliseconds with at least two digits each,
		// e.g. 1 min 5 s 7 ms gives 01:05.07; D2 pads but never cuts, so 123 ms stays 123.
		Utils.GetSplitedTime (Game.levelTime, out minutes, out seconds, out milliseconds);

        return minutes.ToString("D2") + ":" + seconds.ToString("D2") + "." + milliseconds.ToString("D2");
    }

    const string fbPostMesageRewarded = "Hey, check out this game, GyroSphere Trials!";
    string fbPostMesage
    {
        get
        {
            return "Check out my score on GyroSphere Trials!";
        }
    }

    const string twitterPostMessageRewarded = "Hey, check out this game, GyroSphere Trials!";
    string twitterPostMessage
    {
        get
        {
            return "Check out my score on GyroSphere Trials!";
        }
    }

    const string otherPostMessageRewarded = "Hey, check out this game, GyroSphere Trials!";
    string otherPostMessage
    {
        get
        {
            return "Check out my score on GyroSphere Trials!";
        }
    }

	/// <summary>
	/// Appended after a space to every shared message; plain and rewarded shares use separate
	/// constants.
	/// </summary>
	const string fullLink = "https://play.google.com/store/apps/details?id=com.telnonex.ironballride";
	const string fullLinkRewarded = "https://play.google.com/store/apps/details?id=com.telnonex.ironballride";
	
	const string defaultShareImagePath = "share.png";

    /// <summary>
    /// Fixed to false, as is canUseTwitter, whatever the device supports.
    /// </summary>
    public bool canUseFB
    {
        get
        {
			return false;
        }
    }

    public bool canUseTwitter
    {
        get
        {
			return false;
        }
    }

    /// <summary>
    /// A value outside the three listed platforms matches no case and shares nothing.
    /// </summary>
    public void Share(SharePlatform platform, bool rewarded, string imagePath = "")
    {
		switch (platform) {
			case SharePlatform.Facebook:
				ShareToFB (rewarded, imagePath);
				break;
			case SharePlatform.Twitter:
				ShareToTwitter (rewarded, imagePath);
				break;
			case SharePlatform.Other:
				ShareToOther (rewarded, imagePath);
				break;
		}
    }

    public void ShareToFB(bool rewarded, string imagePath = "")
    {
		Globals.appBackgroundReason = AppBackgroundReason.Facebook;
		PhoneServices.ShareSheet.Share("facebook", rewarded ? fbPostMesageRewarded + " " + fullLinkRewarded : fbPostMesage + " " + fullLink, imagePath, FBComposerResult);
    }

    private void FBComposerResult(bool success) {

        Debug.Log("FB Composer success : " + success);

		Globals.appBackgroundReason = AppBackgroundReason.Unknown; // just in case

        if (ShareResultEvent != null) {
            ShareResultEvent.Invoke(SharePlatform.Facebook, success);
        }
    }

    public void ShareToTwitter(bool rewarded, string imagePath = "")
    {
		Globals.appBackgroundReason = AppBackgroundReason.Twitter;
		PhoneServices.ShareSheet.Share("twitter", rewarded ? twitterPostMessageRewarded + " " + fullLinkRewarded : twitterPostMessage + " " + fullLink, imagePath, TwiterComposerResult);
    }

    private void TwiterComposerResult(bool success) {

        Debug.Log("Twitter Composer success : " + success);

		Globals.appBackgroundReason = AppBackgroundReason.Unknown; // just in case

        if (ShareResultEvent != null) {
            ShareResultEvent.Invoke(SharePlatform.Twitter, success);
        }
    }


	void ShareToOther(bool rewarded, string imagePath = "")
	{
		Globals.appBackgroundReason = AppBackgroundReason.SocialOther;
		// This inline callback does the same reset and event raise as the named callbacks, but
		// logs nothing.
		PhoneServices.ShareSheet.Share("other", rewarded ? otherPostMessageRewarded + " " + fullLinkRewarded : otherPostMessage + " " + fullLink, imagePath, delegate(bool success) {
			Globals.appBackgroundReason = AppBackgroundReason.Unknown;
			if (ShareResultEvent != null) ShareResultEvent.Invoke(SharePlatform.Other, success);
		});
	}


}
