/*
 * Lists reward notifications: a daily lives gift plus optional Facebook share, Twitter share and
 * rewarded-ad items. On enable it refreshes the Economy's active notifications, redraws the items
 * and subscribes to share, ad and list-change events; it unsubscribes on disable. Share and ad
 * requests set isBusy and wait for their Economy callback. A successful reward hooks a one-shot
 * DialogFinishedUpdatingEvent handler, which then fades the used item and re-lays out the list.
 * UpdateListCo packs the visible optional items into the slot positions captured in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogNotifications : GenericDialog {
	public DialogNotificationsError dialogNotificationsError;
	public NotificationItem notificationLives;
	public NotificationItem notificationFacebook;
	public NotificationItem notificationTwitter;
	public NotificationItem notificationRewardedAd;
	public Text textNoNotifications;

	/// <summary>
	/// True while the daily gift is cooling down, so Update redraws the countdown every frame and
	/// watches for the gift becoming ready.
	/// </summary>
	private bool updateLivesTime = false;
	/// <summary>
	/// Slot positions taken from the three optional items in scene order. They are indexed by
	/// position in the active list, not by item.
	/// </summary>
	private List<Vector2> notificationsPositions;
	/// <summary>
	/// Unscaled base font size, so each localization rescale starts from the original and does not
	/// compound.
	/// </summary>
	private int fontSizeLivesDescription;
	/// <summary>
	/// Remembers which share is pending, because the sharing callback does not say which platform
	/// finished.
	/// </summary>
	private SocialManager.SharePlatform sharePlatform = SocialManager.SharePlatform.Other;

	#region Init

	protected override void Awake () {
		base.Awake();
		fontSizeLivesDescription = notificationLives.labelDescription.fontSize;
		notificationsPositions = new List<Vector2>();
		// Insertion order here defines slot 0, 1 and 2 for UpdateListCo.
		notificationsPositions.Add(notificationFacebook.rectTransform.anchoredPosition);
		notificationsPositions.Add(notificationTwitter.rectTransform.anchoredPosition);
		notificationsPositions.Add(notificationRewardedAd.rectTransform.anchoredPosition);
	}
	
	private void OnEnable () {
		if (Globals.appState == AppState.init || Globals.appState == AppState.unknown) {
			return;
		}

		if (UserInterface.GetInstance().buttonNotifications.hasBadge) {
			CustomAnalytics.LogUIEvent("Menu", "Notifications - Badge");
		} else {
			CustomAnalytics.LogUIEvent("Menu", "Notifications - No Badge");
		}

		Economy.RefreshActiveNotifications();
		UpdateControls();
		UpdateList(0f);

		UserInterface.GetInstance().buttonNotifications.RefreshBadge();

		// Subscribed only while enabled, so callbacks never reach a hidden dialog; OnDisable
		// removes the same three handlers.
		Economy.SharingFinishedEvent += OnSharingFinishedEvent;
		Economy.FinishedWatchingRewardedAdEvent += OnRewardedAdFinished;
		Economy.ActiveNotificationsChangedEvent += OnActiveNotificationsChanged;

		GenericDialog.FireDialogEnabledEvent();
	}
	
	private void OnDisable () {
		if (Globals.appState == AppState.init || Globals.appState == AppState.unknown) {
			return;
		}

		Economy.SharingFinishedEvent -= OnSharingFinishedEvent;
		Economy.FinishedWatchingRewardedAdEvent -= OnRewardedAdFinished;
		Economy.ActiveNotificationsChangedEvent -= OnActiveNotificationsChanged;
	}

	private void Update () {
		if (updateLivesTime) {
			// Once the cooldown ends, the badge is refreshed and polling stops. The final
			// UpdateNotificationLives call in this frame then shows the collectable state.
			if (Economy.IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward)) {
				UserInterface.GetInstance().buttonNotifications.RefreshBadge();
				updateLivesTime = false;
			}

			UpdateNotificationLives();
		}
	}

	private void UpdateControls () {
		notificationLives.UpdateQuantity();
		notificationFacebook.UpdateQuantity();
		notificationTwitter.UpdateQuantity();
		notificationRewardedAd.UpdateQuantity();

        UpdateNotificationLives();
        // While the gift is not ready, the countdown polling starts and the OS badge icon is
        // reset.
        if (!Economy.IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward)) {
	        updateLivesTime = true;
	        Economy.ResetOSNotificationBadgeIcon();
        }
	}

	private void UpdateNotificationLives() {
		if (Economy.IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward)) {
			notificationLives.buttonSelf.interactable = true;
			notificationLives.iconMain.sprite = SpriteManager.GetInstance().spriteGiftEnabled;
			notificationLives.iconQuantity.color = Color.white;
			notificationLives.labelQuantity.color = Color.white;
			notificationLives.labelDescription.text = LocalizationManager.GetLocalizedValue("game", "reward_daily_collect");
			notificationLives.labelDescription.font = LocalizationManager.GetLocalizedFont(notificationLives.labelDescription.font);
			// Scale is applied to the unscaled base captured in Awake.
			notificationLives.labelDescription.fontSize = Mathf.RoundToInt(fontSizeLivesDescription * LocalizationManager.GetLocalizedFontScale(notificationLives.labelDescription.font));

			// Existing tweens are killed before restarting the endless alpha yoyo, so repeated
			// calls do not stack pulses.
			notificationLives.labelDescription.DOKill();
			notificationLives.labelDescription.color = notificationLives.labelDescription.color.SetAlpha(1f);
			notificationLives.labelDescription.DOColor(notificationLives.labelDescription.color.SetAlpha(0.2f), 0.5f)
				.SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);
		} else {
			notificationLives.buttonSelf.interactable = false;
			notificationLives.iconMain.sprite = SpriteManager.GetInstance().spriteGiftDisabled;
			notificationLives.iconQuantity.color = new Color(0.5f, 0.5f, 0.5f);
			notificationLives.labelQuantity.color = new Color(0.5f, 0.5f, 0.5f);
			int seconds = Economy.GetNotificationRemainingSeconds(NotificationsManager.NotificationName.DailyReward);
			// Splits the remaining seconds into h:m:s. For example, 3725 seconds gives 1 hour,
			// then (3725-3600)/60 = 2 minutes, then 5 seconds, shown as "01:02:05".
			int hours = seconds / 3600;
			int minutes = (seconds - hours*3600)/60;
			int secs = (seconds - hours*3600 - minutes*60)%60;
			notificationLives.labelDescription.text = hours.ToString("00") + ":" + minutes.ToString("00") + ":" + secs.ToString("00");
			notificationLives.labelDescription.DOKill();
			notificationLives.labelDescription.color = notificationLives.labelDescription.color.SetAlpha(1f);
			// The countdown digits use the English font at base size instead of the localized font
			// and scale.
			notificationLives.labelDescription.font = LocalizationManager.GetFontForLanguage(notificationLives.labelDescription.font, Languages.english);
			notificationLives.labelDescription.fontSize = fontSizeLivesDescription;
		}
	}

	private void OnActiveNotificationsChanged() {
		UpdateControls();
		UpdateList(0f);
	}

	/// <summary>
	/// Platforms other than Facebook and Twitter reach neither success branch. In every case the
	/// loading spinner hides and the pending platform resets to Other.
	/// </summary>
	private void OnSharingFinishedEvent(bool succes) {
		if (succes) {
			if (sharePlatform == SocialManager.SharePlatform.Facebook) {
				// Handler is attached before the reward is granted so it runs when the dialog's
				// update finishes. Each After* handler detaches itself, so it fires once.
				DialogFinishedUpdatingEvent += AfterRewardNotificationFacebook;
				UserInterface.GetInstance().SyncDisplays(false);
				Economy.CompleteNotification(NotificationsManager.NotificationName.Facebook);
				// Lives fly from the item's quantity icon into the lives display.
				UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.GetNotificationReward(NotificationsManager.NotificationName.Facebook), notificationFacebook.iconQuantity.rectTransform, 80f, true);
			} else if (sharePlatform == SocialManager.SharePlatform.Twitter) {
				DialogFinishedUpdatingEvent += AfterRewardNotificationTwitter;
				UserInterface.GetInstance().SyncDisplays(false);
				Economy.CompleteNotification(NotificationsManager.NotificationName.Twitter);
				UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.GetNotificationReward(NotificationsManager.NotificationName.Twitter), notificationTwitter.iconQuantity.rectTransform, 80f, true);
			}
		} else {
			// On failure only the busy lock is released, so the item stays available to retry.
			isBusy = false;
			UserInterface.GetInstance().SyncDisplays(true);
		}

		UserInterface.GetInstance().HideLoading(0.2f);
		sharePlatform = SocialManager.SharePlatform.Other;
	}

	private void OnRewardedAdFinished(bool success) {
		UserInterface.GetInstance().HideLoading(0.2f);
		UserInterface.GetInstance().SyncDisplays(false);

		if (success) {
			DialogFinishedUpdatingEvent += AfterRewardNotificationVideo;
			Economy.CompleteNotification(NotificationsManager.NotificationName.RewardedAd);
			UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.GetNotificationReward(NotificationsManager.NotificationName.RewardedAd), notificationRewardedAd.iconQuantity.rectTransform, 80f, true);
		} else {
			// A failed ad refreshes the notification list and unlocks input without rewarding.
			Economy.RefreshActiveNotifications();
			isBusy = false;
		}
	}
	
	#endregion //Init

	#region Controls

	public void OnNotification(NotificationItem notificationItem) {
		// Ignores taps while a share, ad or list update is still pending.
		if (isBusy) {
			return;
		}

		Audio.PlaySoundButton();

		if (notificationItem.notificationName == NotificationsManager.NotificationName.DailyReward) {
			DialogFinishedUpdatingEvent += AfterRewardNotificationLives;
			// The gift button is disabled and its label hidden at once, so it cannot be collected
			// twice before the reward animation ends.
			notificationLives.buttonSelf.interactable = false;
			notificationLives.labelDescription.DOKill();
			notificationLives.labelDescription.color = notificationLives.labelDescription.color.SetAlpha(0f);
			UserInterface.GetInstance().SyncDisplays(false);
			Economy.CompleteNotification(NotificationsManager.NotificationName.DailyReward);
			UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.GetNotificationReward(NotificationsManager.NotificationName.DailyReward), notificationLives.iconQuantity.rectTransform, 80f, true);
		} else if (notificationItem.notificationName == NotificationsManager.NotificationName.Facebook) {
			// If sharing is unavailable, the error dialog opens and the item stays untouched, with
			// no busy lock set.
			if (!Economy.isFacebookAvailable) {
				dialogNotificationsError.labelTitle.text = "cannot post on facebook!";
				dialogNotificationsError.labelDescription.text = "Please make sure you are connected\nto the internet and Facebook is\nconfigured on your device.";
				UserInterface.GetInstance().OpenModalDialog(dialogNotificationsError, true);
			} else {
				// Loading and busy stay on until OnSharingFinishedEvent arrives.
				UserInterface.GetInstance().ShowLoading(0f);
				isBusy = true;
				sharePlatform = SocialManager.SharePlatform.Facebook;
				Economy.Share(SocialManager.SharePlatform.Facebook, true, string.Empty);
			}
		} else if (notificationItem.notificationName == NotificationsManager.NotificationName.Twitter) {
			if (!Economy.isTwitterAvailable) {
				dialogNotificationsError.labelTitle.text = "cannot post on twitter!";
				dialogNotificationsError.labelDescription.text = "Please make sure you are connected\nto the internet and Twitter is\nconfigured on your device.";
				UserInterface.GetInstance().OpenModalDialog(dialogNotificationsError, true);
			} else {
				UserInterface.GetInstance().ShowLoading(0f);
				isBusy = true;
				sharePlatform = SocialManager.SharePlatform.Twitter;
				Economy.Share(SocialManager.SharePlatform.Twitter, true, string.Empty);
			}
		} else if (notificationItem.notificationName == NotificationsManager.NotificationName.RewardedAd) {
			if (!Economy.isRewardedAdAvailable) {
				dialogNotificationsError.labelTitle.text = LocalizationManager.GetLocalizedValue("game", "error_video_title");
				dialogNotificationsError.labelDescription.text = LocalizationManager.GetLocalizedValue("game", "error_video_description");
				UserInterface.GetInstance().OpenModalDialog(dialogNotificationsError, true);
			} else {
				UserInterface.GetInstance().ShowLoading(0f);
				isBusy = true;
				// Music fades over 2 seconds before the ad. The result comes back through
				// OnRewardedAdFinished.
				Audio.StopMusic(2f);
				Economy.ShowRewardedAd();
			}
		}
	}

	private void AfterRewardNotificationLives() {
		DialogFinishedUpdatingEvent -= AfterRewardNotificationLives;
		UpdateNotificationLives();
		// Collecting the gift normally starts a new cooldown, so countdown polling is switched
		// back on.
		if (!Economy.IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward)) {
			updateLivesTime = true;
		}
		UserInterface.GetInstance().buttonNotifications.RefreshBadge();
		// An OS notification is scheduled for when the gift becomes ready again, and input is
		// unlocked.
		Economy.ScheduleOSNotificationForDailyReward();
		isBusy = false;
	}

	private void AfterRewardNotificationFacebook() {
		DialogFinishedUpdatingEvent -= AfterRewardNotificationFacebook;
		// The used item fades over 0.1 s. The 0.2 s list delay lets the fade finish before the
		// remaining items move up.
		notificationFacebook.FadeOut(false, 0.1f);
		UpdateList(0.2f);
		UserInterface.GetInstance().buttonNotifications.RefreshBadge();
	}

	private void AfterRewardNotificationTwitter() {
		DialogFinishedUpdatingEvent -= AfterRewardNotificationTwitter;
		notificationTwitter.FadeOut(false, 0.1f);
		UpdateList(0.2f);
		UserInterface.GetInstance().buttonNotifications.RefreshBadge();
	}

	private void AfterRewardNotificationVideo() {
		DialogFinishedUpdatingEvent -= AfterRewardNotificationVideo;
		notificationRewardedAd.FadeOut(false, 0.1f);
		UpdateList(0.2f);
		UserInterface.GetInstance().buttonNotifications.RefreshBadge();
	}

	public void OnNotificationClose(NotificationItem notificationItem) {
		Audio.PlaySoundButton();
		// Dismissing removes the item from the active list without granting a reward.
		Economy.DismissNotification(notificationItem.notificationName);
		notificationItem.FadeOut(false, 0.1f);
		UpdateList(0.2f);
		UserInterface.GetInstance().buttonNotifications.RefreshBadge();
	}

	private void UpdateList(float delay = 0f) {
		StartCoroutine(UpdateListCo(delay));
	}

	private IEnumerator UpdateListCo(float delay) {
		// A delay of 0 still yields one frame before relayout.
		yield return new WaitForSeconds(delay);

		// All optional items are hidden first; only those still active are shown again below.
		notificationFacebook.Hide();
		notificationTwitter.Hide();
		notificationRewardedAd.Hide();

		List<NotificationsManager.NotificationName> activeNotifications = Economy.GetActiveNotifications();

		// The no-notifications text reflects only the optional list; the daily gift item is not
		// affected.
		if (activeNotifications.Count == 0) {
			textNoNotifications.gameObject.SetActive(true);
		} else {
			textNoNotifications.gameObject.SetActive(false);

			for (int i = 0; i < activeNotifications.Count; i++) {
				NotificationsManager.NotificationName notificationName = activeNotifications[i];
				NotificationItem notificationItem = null;

				// Names other than the three optional ones leave notificationItem null and are
				// skipped, but they still use up an index i and so a slot.
				switch (notificationName) {
				case NotificationsManager.NotificationName.Facebook:
					notificationItem = notificationFacebook;
					break;
				case NotificationsManager.NotificationName.Twitter:
					notificationItem = notificationTwitter;
					break;
				case NotificationsManager.NotificationName.RewardedAd:
					notificationItem = notificationRewardedAd;
					break;
				}

				if (notificationItem != null) {
					notificationItem.Show();
					// An immediate update snaps items into place; a delayed one animates them. For
					// example, with only Twitter and RewardedAd active, Twitter moves to slot 0
					// (Facebook's spot) and RewardedAd to slot 1.
					if (delay == 0f) {
						notificationItem.rectTransform.anchoredPosition = notificationsPositions[i];
					} else {
						notificationItem.MoveToPosition(notificationsPositions[i], 0f);
					}
				}
			}
		}

		// Every list refresh ends by releasing the busy lock.
		isBusy = false;
	}

	#endregion //Controls
}
