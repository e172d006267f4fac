/*
 * Tracks in-game reward notifications, each with a cycle of cooldowns, an optional daily limit and
 * a reward, and decides which are ready to show. LoadSettings supplies the Notification objects.
 * RefreshActiveNotifications and GetActiveNotificationsCount mark ready ones available and
 * maintain activeNotifications, which never lists DailyReward although the count includes it.
 * Complete and Dismiss record the player's response and restart the wait, CheckForCheating resets
 * entries whose last completion lies in the future, and each Notification encodes to and decodes
 * from a semicolon-separated string.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Linq;

public class NotificationsManager {

	/// <summary>
	/// Keys for both dictionaries; None has no default entry.
	/// </summary>
	public enum NotificationName {
		None,
		DailyReward,
		Facebook,
		Twitter,
		RewardedAd,
	}

	//INITIAL DEFAULT SETUP
	public static Dictionary<NotificationName, Notification> defaultNotifications = new Dictionary<NotificationName, Notification>() {
		{ NotificationName.DailyReward, new Notification(
			NotificationName.DailyReward,
			new List<TimeSpan>() { new TimeSpan(24,0,0) },
			-1,
			25)
		},

		{ NotificationName.Facebook, new Notification(
			NotificationName.Facebook,
			new List<TimeSpan>() { new TimeSpan(48,0,0), new TimeSpan(72,0,0), new TimeSpan(168,0,0) },
			-1,
			10)
		},

		{ NotificationName.Twitter, new Notification(
			NotificationName.Twitter,
			new List<TimeSpan>() { new TimeSpan(48,0,0), new TimeSpan(72,0,0), new TimeSpan(168,0,0) },
			-1,
			10)
		},

		{ NotificationName.RewardedAd, new Notification(
			NotificationName.RewardedAd,
			new List<TimeSpan>() { new TimeSpan(0,10,0), new TimeSpan(0,30,0), new TimeSpan(48,0,0) },
			10,
			10)
		},
	};

	/// <summary>
	/// Live entries, null until LoadSettings receives a notifications table; every lookup below
	/// indexes it directly, so it must be loaded first and, for GetActiveNotificationsCount, must
	/// contain DailyReward.
	/// </summary>
	Dictionary<NotificationName, Notification> notifications;

	/// <summary>
	/// Names currently offered to the player, rebuilt by RefreshActiveNotifications and trimmed by
	/// Complete and Dismiss.
	/// </summary>
	public List<NotificationName> activeNotifications;

	public NotificationsManager() {
		activeNotifications = new List<NotificationName>();
	}

	/// <summary>
	/// Static wrappers over PhoneServices.LocalNotifications; they touch no instance state.
	/// </summary>
	static public void ScheduleDailyRewardLocalNotification(DateTime fireDate) {
		PhoneServices.LocalNotifications.Schedule(fireDate, "Daily reward", "Your daily reward is ready!", 1);
	}

	static public void CancelAllLocalNotifications() {
		PhoneServices.LocalNotifications.CancelAll();
	}

	static public void ResetAppBadgeIcon() {
		PhoneServices.LocalNotifications.SetBadge(0);
    }

    static public void RegisterForLocalNotification() {
		PhoneServices.LocalNotifications.Register();
	}

	public void LoadSettings(EconomyVariableSettings settings) {
		// A null settings object or null table leaves the previous dictionary in place; otherwise
		// it is replaced wholesale with the same Notification objects, so later state changes also
		// show in the settings' entries.
		if (settings != null) {
			if (settings.notifications != null) {
				notifications = new Dictionary<NotificationName, Notification>();
				foreach(var entry in settings.notifications) {
					notifications.Add(entry.Key, entry.Value);
				}
			}
		}
	}

	public bool RefreshActiveNotifications() {

        bool shouldRefresh = false;

        // Snapshot of the old list, needed because the live list is cleared before it is rebuilt.
        List<NotificationName> prevActiveNotifications = new List<NotificationName>();
        foreach(var n in activeNotifications) {
            prevActiveNotifications.Add(n);
        }


		activeNotifications.Clear();

		foreach (var entry in notifications) {
			Notification n = entry.Value;
			NotificationName name = entry.Key;
			
			// An entry that is already available is listed again without rechecking readiness;
			// only unavailable entries go through IsReadyAndAvailable.
			if (n.available) {
				if (name != NotificationName.DailyReward) {
					if (!activeNotifications.Contains(name)) {
						activeNotifications.Add(name);

                        if (!prevActiveNotifications.Contains(name)) {
                            shouldRefresh = true;
                        }
                    }					
				}
			} else {
				// A ready entry becomes available here, logging a Count event every time and a
				// User Count event only on its first ever availability.
				if (IsReadyAndAvailable (name)) {
					n.available = true;

					if (name != NotificationName.DailyReward) {
						if (!activeNotifications.Contains(name)) {
							activeNotifications.Add(name);

                            if (!prevActiveNotifications.Contains(name)) {
                                shouldRefresh = true;
                            }
                        }	
					}
					
					CustomAnalytics.LogNotificationsEvent("Count", name + " - " + "Available" );
					if (!n.everAvailable) {
						n.everAvailable = true;
						CustomAnalytics.LogNotificationsEvent("User Count", name + " - " + "Available" );
					}
				}
			}
		}

        // Catches removals that add no new name, e.g. a previous list of one name and an empty new
        // list still returns true because the counts differ.
        if (!shouldRefresh) {
            if (prevActiveNotifications.Count != activeNotifications.Count) {
                shouldRefresh = true;
            }
        } 

		return shouldRefresh;
	}

	public int GetActiveNotificationsCount() {

		int count = activeNotifications.Count;

		// the daily reward does not appear in the list but we do count it
		if (notifications [NotificationName.DailyReward].IsReady ()) {
			// Marking DailyReward available here mirrors what RefreshActiveNotifications does for
			// listed names, with the same analytics events.
			count += 1;
			if (!notifications[NotificationName.DailyReward].available) {
				notifications[NotificationName.DailyReward].available = true;
				CustomAnalytics.LogNotificationsEvent("Count", NotificationName.DailyReward + " - " + "Available" );
				if (!notifications[NotificationName.DailyReward].everAvailable) {
					notifications[NotificationName.DailyReward].everAvailable = true;
					CustomAnalytics.LogNotificationsEvent("User Count", NotificationName.DailyReward + " - " + "Available" );
				}
			}
		}

		return count;
	}

	/// <summary>
	/// This checks notificatons completion date against current universal time. It should never happen. 
	/// If it does, this means the user probably changed his phone time to collect rewards more often.
	/// In any case, reset it and log the incident to analytics. 
	/// </summary>
	public bool CheckForCheating() {
		bool cheating = false;

		foreach(var entry in notifications) {
			Notification n = entry.Value;
			NotificationName name = entry.Key;

			// A negative result means the clock now reads earlier than the last completion;
			// setting lastCompleted to now also restarts that entry's current cooldown from this
			// moment.
			int utcVsCompleted = DateTime.UtcNow.CompareTo(n.lastCompleted);

			if (utcVsCompleted < 0) {
				cheating = true;
				n.available = false;
				n.lastCompleted = DateTime.UtcNow;
				CustomAnalytics.LogNotificationsEvent("Count", name + " - " + "Cheat" );
				if (!n.everCheated) {
					n.everCheated = true;
					CustomAnalytics.LogNotificationsEvent("User Count", name + " - " + "Cheat" );
				}
			}
		}

		return cheating;
	}

	public bool IsReadyAndAvailable(NotificationName notificationName) {

		// Facebook and Twitter are never reported ready from here; RewardedAd also needs Economy's
		// total play time to be at least 600 and an ad to be available. Every other name, and a
		// RewardedAd passing both checks, falls through to the entry's own IsReady.
		switch (notificationName) {
		case NotificationName.Facebook:
			return false;
		case NotificationName.Twitter:
			return false;
		case NotificationName.RewardedAd:
			if (Economy.GetTotalPlayTime() < 600) {
				return false;
			}
			if (!Economy.isRewardedAdAvailable) {
				return false;
			}
			break;
		}

		return notifications [notificationName].IsReady ();
	}

	public void Complete(NotificationName notificationName) {
		// Collecting resets the cooldown cycle to its first step, so RewardedAd with the default
		// steps waits 10 minutes again.
		notifications [notificationName].Complete ();
		activeNotifications.Remove (notificationName);
		CustomAnalytics.LogNotificationsEvent("Count", notificationName + " - " + "Collected" );
		if (!notifications[notificationName].everCollected) {
			notifications[notificationName].everCollected = true;
			CustomAnalytics.LogNotificationsEvent("User Count", notificationName + " - " + "Collected" );
		}
	}

	public void Dismiss(NotificationName notificationName) {

		// Dismissing advances to the next cooldown step and wraps at the end; with RewardedAd's
		// three default steps the index goes 0, 1, 2, then back to 0.
		notifications [notificationName].Dismiss ();
		activeNotifications.Remove (notificationName);

		// The index right after Dismiss tells how many closes in a row there were: 1 after the
		// first, 2 after the second.
		if (notifications[notificationName].currentCooldown == 1) {
			CustomAnalytics.LogNotificationsEvent("Count", notificationName + " - " + "Closed Once" );
			if (!notifications[notificationName].everClosedOnce) {
				notifications[notificationName].everClosedOnce = true;
				CustomAnalytics.LogNotificationsEvent("User Count", notificationName + " - " + "Closed once" );
			}
		}
		if (notifications[notificationName].currentCooldown == 2) {
			CustomAnalytics.LogNotificationsEvent("Count", notificationName + " - " + "Closed Twice" );
			if (!notifications[notificationName].everClosedTwice) {
				notifications[notificationName].everClosedTwice = true;
				CustomAnalytics.LogNotificationsEvent("User Count", notificationName + " - " + "Closed Twice" );
			}
		}
	}

	public Notification GetNotification(NotificationName notificationName) {
		// Unlike the other lookups, which index the dictionary directly and throw on a missing
		// key, this one logs and returns null.
		if (notifications.ContainsKey (notificationName)) {
			return notifications [notificationName];
		}

		Debug.Log("WTF : " + notificationName + " not found for NotificationsManager->GetNotification");

		return null;
	}

	public int GetRemainingSeconds(NotificationName notificationName) {
		return notifications [notificationName].GetRemainingSeconds();
	}

	public int GetReward(NotificationName notificationName) {
		return notifications [notificationName].reward;
	}

	/// <summary>
	/// Holds configuration (name, cooldowns, dailyLimit, reward) together with per-player state;
	/// currentCooldown indexes cooldowns and lastCompleted is the UTC moment the current wait
	/// started.
	/// </summary>
	public class Notification {
		public NotificationName name;
		public List<TimeSpan> cooldowns;
		/// <summary>
		/// Zero or any negative value means no daily limit, since IsReady enforces it only when
		/// positive.
		/// </summary>
		public int dailyLimit = -1;
		public int reward;
		public bool available;
		public int currentCooldown;
		/// <summary>
		/// The default value marks an entry as never completed: CheckForDailyLimitReset then has
		/// nothing to reset, and any cooldown counts as already elapsed.
		/// </summary>
		public DateTime lastCompleted = new DateTime();
		public int dailyCount;

		public bool everAvailable;
		public bool everCollected;
		public bool everClosedOnce;
		public bool everClosedTwice;
		public bool everCheated;

		// separators
		const char valueSeparator = ';';
		const char arraySeperator = '|';

		public Notification() {

		}

		public Notification(NotificationName name_, List<TimeSpan> cooldowns_, int dailyLimit_, int reward_, int currentCooldown_ = 0, int dailyCount_ = 0) {
			this.name = name_;
			this.cooldowns = cooldowns_;
			this.dailyLimit = dailyLimit_;
			this.reward = reward_;
			this.currentCooldown = currentCooldown_;
			this.dailyCount = dailyCount_;
		}

		/// <summary>
		/// Replaces only the configuration; availability, cooldown index, counts, timestamp and
		/// ever-flags are kept, and the cooldowns list is shared, not copied.
		/// </summary>
		public void Overwrite(Notification newNotification) {
			this.name = newNotification.name;
			this.cooldowns = newNotification.cooldowns;
			this.dailyLimit = newNotification.dailyLimit;
			this.reward = newNotification.reward;
		}

		/// <summary>
		/// Writes thirteen fields in a fixed order joined by ';', with the cooldowns joined by '|'
		/// inside their own field; Decode reads them back in the same order. lastCompleted is
		/// written with DateTime.ToString, so its text follows the current culture.
		/// </summary>
		public string Encode() {
			StringBuilder sb = new StringBuilder ();

			sb.Append(name.ToString());
			sb.Append(Notification.valueSeparator);
			sb.Append(Utils.EncodeTimeSpanList(cooldowns,Notification.arraySeperator));
			sb.Append(Notification.valueSeparator);
			sb.Append(dailyLimit.ToString());
			sb.Append(Notification.valueSeparator);
			sb.Append(reward.ToString());
			sb.Append(Notification.valueSeparator);
			sb.Append(available.ToString());
			sb.Append(Notification.valueSeparator);
			sb.Append(currentCooldown.ToString());
			sb.Append(Notification.valueSeparator);
			sb.Append(dailyCount.ToString());
			sb.Append(Notification.valueSeparator);
			sb.Append(lastCompleted.ToString());
			sb.Append(Notification.valueSeparator);
			sb.Append(everAvailable.ToString());
			sb.Append(Notification.valueSeparator);
			sb.Append(everCollected.ToString());
			sb.Append(Notification.valueSeparator);
			sb.Append(everClosedOnce.ToString());
			sb.Append(Notification.valueSeparator);
			sb.Append(everClosedTwice.ToString());
			sb.Append(Notification.valueSeparator);
			sb.Append(everCheated.ToString());

			return sb.ToString();
		}

		/// <summary>
		/// Fills this instance in place and returns false at the first field that fails to parse,
		/// leaving fields already parsed changed. The first four fields are mandatory; any later
		/// field missing from the end keeps its current value, so shorter strings still decode.
		/// </summary>
		public bool Decode(string encoded) {

			if (encoded == null || encoded == "" || encoded == string.Empty || encoded == string.Empty) {
				Debug.Log ("Notification->Decode : encoded is empty");
				return false;
			}

			string[] values = encoded.Split (Notification.valueSeparator);
			if (values == null) {
				Debug.Log ("Notification->Decode : values is null");
				return false;
			}

			int index = 0;

			if (index < values.Length) {
				try {
					// Accepts the names that Encode writes; an unknown name makes Enum.Parse throw
					// ArgumentException, which is caught here.
					name = (NotificationName)Enum.Parse(typeof(NotificationName), values[index]);
				} catch (System.ArgumentException) {
					Debug.Log ("Notification->Decode : could not decode name");
					return false;
				}
			} else {
				Debug.Log ("Notification->Decode : mandatory value not found at index " + index);
				return false;
			}

			index++;
			if (index < values.Length) {
				if (!Utils.DecodeTimeSpanList(values[index], out cooldowns,Notification.arraySeperator)) {
					Debug.Log ("Notification->Decode : could not decode cooldowns");
					return false;
				}
			} else {
				Debug.Log ("Notification->Decode : mandatory value not found at index " + index);
				return false;
			}

			index++;
			if (index < values.Length) {
				if (!int.TryParse (values [index], out dailyLimit)) {
					Debug.Log ("Notification->Decode : could not decode dailyLimit");
					return false;
				}
			} else {
				Debug.Log ("Notification->Decode : mandatory value not found at index " + index);
				return false;
			}

			index++;
			if (index < values.Length) {
				if (!int.TryParse (values [index], out reward)) {
					Debug.Log ("Notification->Decode : could not decode reward");
					return false;
				}
			} else {
				Debug.Log ("Notification->Decode : mandatory value not found at index " + index);
				return false;
			}

			index++;
			if (index < values.Length) {
				if (!bool.TryParse (values [index], out available)) {
					Debug.Log ("Notification->Decode : could not decode available");
					return false;
				}
			}

			index++;
			if (index < values.Length) {
				if (!int.TryParse (values [index], out currentCooldown)) {
					Debug.Log ("Notification->Decode : could not decode currentCooldown");
					return false;
				}
			}

			index++;
			if (index < values.Length) {
				if (!int.TryParse (values [index], out dailyCount)) {
					Debug.Log ("Notification->Decode : could not decode dailyCount");
					return false;
				}
			}

			index++;
			if (index < values.Length) {
				if (!DateTime.TryParse (values [index], out lastCompleted)) {
					Debug.Log ("Notification->Decode : could not decode lastCompleted");
					return false;
				}
			}

			index++;
			if (index < values.Length) {
				if (!bool.TryParse (values [index], out everAvailable)) {
					Debug.Log ("Notification->Decode : could not decode everAvailable");
					return false;
				}
			}

			index++;
			if (index < values.Length) {
				if (!bool.TryParse (values [index], out everCollected)) {
					Debug.Log ("Notification->Decode : could not decode everCollected");
					return false;
				}
			}

			index++;
			if (index < values.Length) {
				if (!bool.TryParse (values [index], out everClosedOnce)) {
					Debug.Log ("Notification->Decode : could not decode everClosedOnce");
					return false;
				}
			}

			index++;
			if (index < values.Length) {
				if (!bool.TryParse (values [index], out everClosedTwice)) {
					Debug.Log ("Notification->Decode : could not decode everClosedTwice");
					return false;
				}
			}

			index++;
			if (index < values.Length) {
				if (!bool.TryParse (values [index], out everCheated)) {
					Debug.Log ("Notification->Decode : could not decode everCheated");
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Debug dump of every field; the trailing comma and space after the last cooldown are
		/// trimmed.
		/// </summary>
		public override string ToString() {
			string s = "\n    Notification:";
			s += "\n\t name: " + name;
			s += "\n\t cooldowns:";
			if (cooldowns != null) {
				foreach(var cooldown in cooldowns) {
					s += cooldown.ToString() + ", ";
				}
			} else {
				s += "NULL";
			}
			char[] toTrim = new char[]{',',' '};
			s = s.TrimEnd(toTrim);
			s += "\n\t dailyLimit: " + dailyLimit;
			s += "\n\t reward: " + reward;
			s += "\n\t\t USER DATA:";
			s += "\n\t\t available: " + available;
			s += "\n\t\t currentCooldown: " + currentCooldown;
			s += "\n\t\t dailyCount: " + dailyCount;
			s += "\n\t\t lastCompleted: " + lastCompleted.ToString();

			s += "\n\t\t everAvailable: " + everAvailable.ToString();
			s += "\n\t\t everCollected: " + everCollected.ToString();
			s += "\n\t\t everClosedOnce: " + everClosedOnce.ToString();
			s += "\n\t\t everClosedTwice: " + everClosedTwice.ToString();
			s += "\n\t\t everCheated: " + everCheated.ToString();

			s += "\n ";

			return s;
		}

		/// <summary>
		/// A DailyReward never collected waits 15 minutes instead of its configured step;
		/// everything else reads cooldowns at currentCooldown, which must then be a valid index.
		/// </summary>
		public TimeSpan GetCooldown() {
			if (!everCollected) {
				if (name == NotificationName.DailyReward) {
					return TimeSpan.FromMinutes(15f);
				}
			}

			return cooldowns [currentCooldown];
		}

		public bool IsReady() {
			//test daily count
			CheckForDailyLimitReset();
			if (dailyLimit > 0) {
				if (dailyCount >= dailyLimit) {
					return false;
				} 
			}

			// prevent index out of bound
			if (currentCooldown >= cooldowns.Count) {
				// An index left over from a longer cooldowns list, e.g. after Overwrite or Decode,
				// restarts at the first step.
				currentCooldown = 0;
			}

			//test time
			if (this.cooldowns.Count > 0) {

				// Ready once now reaches lastCompleted plus the cooldown, e.g. completed at 10:00
				// UTC with a 24-hour step means ready at 10:00 the next day. An empty cooldowns
				// list skips this check, so readiness then depends only on the daily limit.
				int utcVsCompleted = DateTime.UtcNow.CompareTo(lastCompleted.Add(GetCooldown()));

				if (utcVsCompleted < 0) {
					return false;
				}
			}

			return true;
		}

		public void Complete() {
			available = false;
			// The reset runs before the increment, so the first completion on a new UTC day counts
			// as 1, not as yesterday's total plus one.
			CheckForDailyLimitReset();
			dailyCount += 1;
			lastCompleted = DateTime.UtcNow;
			currentCooldown = 0;
		}

		public void Dismiss() {
			available = false;
			currentCooldown += 1;
			if(currentCooldown >= cooldowns.Count) {
				currentCooldown = 0;
			}
			// The next step is measured from the dismissal, not from the last collection.
			lastCompleted = DateTime.UtcNow;
		}

		public int GetRemainingSeconds() {

			if (this.cooldowns.Count > 0) {
				// Whole seconds until ready, floored: 90.7 s left gives 90, and 0.3 s past due
				// gives -1, so callers see negative values once the wait is over.
				return Mathf.FloorToInt((float)(lastCompleted.Add(GetCooldown()) - DateTime.UtcNow).TotalSeconds);
			} else {
				return 0;
			}

		}

		/// <summary>
		/// Zeroes dailyCount when the last completion fell on an earlier UTC date; a completion
		/// dated after today, as after a clock change, leaves the count as it is.
		/// </summary>
		public void CheckForDailyLimitReset() {
			if (dailyCount == 0) {
				return;
			}

			if (lastCompleted == new DateTime()) {
				return;
			}

			DateTime today = DateTime.UtcNow.Date;

			if (lastCompleted.Date != today) {
				if (lastCompleted.Date.CompareTo(today) < 0) {
					dailyCount = 0;
				}
			}
		}
	}
}
