/*
 * Checks the notification rewards. Each test writes records into UserPrefs with Store before boot,
 * boots the menu, and reads the badge, button states, Economy counters and
 * LocalNotifications.scheduled. The constructor resets LocalNotifications for each test, so the
 * scheduled list starts empty.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PhoneServices;
using UnityEngine;
using Xunit;
using Name = NotificationsManager.NotificationName;

// The rewards under the top bar's Rewards button (DialogNotifications). Their cooldowns run on the
// device's clock, so a test stores a record as if it was completed earlier.
public class NotificationsTests : GameTest
{
	public NotificationsTests() { LocalNotifications.Reset(); }

	/// <summary>
	/// Builds a record from the given cooldowns, converted from hours, with the daily limit, the
	/// count and the default reward for the name. It marks the record as completed at lastCompleted
	/// and as collected, and stores its encoded form under kEcSettings_notifications_ plus the
	/// name.
	/// </summary>
	static void Store(Name name, int dailyLimit, int dailyCount, DateTime lastCompleted, params double[] cooldownHours)
	{
		var cooldowns = new List<TimeSpan>();
		foreach (double hours in cooldownHours) cooldowns.Add(TimeSpan.FromHours(hours));
		var record = new NotificationsManager.Notification(name, cooldowns, dailyLimit, NotificationsManager.defaultNotifications[name].reward, 0, dailyCount) { lastCompleted = lastCompleted, everCollected = true };
		UserPrefs.setString("kEcSettings_notifications_" + name, record.Encode());
	}

	[Fact]
	public void TheDailyRewardIsCollectedOnceAndTheNextOneIsScheduledOnThePhone()
	{
		// Completed a day ago with a 24-hour cooldown and a daily limit of -1, the reward is ready
		// again, so the badge shows 1.
		Store(Name.DailyReward, -1, 0, DateTime.UtcNow.AddDays(-1), 24);
		MenuDriver.Boot(dataPath);
		Assert.Equal("1", MenuDriver.Text("Notifications/Badge"));

		MenuDriver.Tap("Top Bar/Notifications");
		MenuDriver.Tap("DialogNotifications/DailyReward");
		Engine.RunSeconds(3f);
		// Collecting raises lives from 100 to 125.
		Assert.Equal(125, Economy.lives);
		Assert.False(MenuDriver.Button("DialogNotifications/DailyReward").IsInteractable());
		// The cooldown has restarted, so just under 24 hours remain, shown from 23:59.
		Assert.StartsWith("23:59:", MenuDriver.Text("DialogNotifications/DailyReward/Description"));
		Assert.False(GameObject.Find("Notifications/Badge"), "the badge still shows");
		Assert.Single(LocalNotifications.scheduled);
		// The one scheduled notification fires between 23.9 and 24 hours from now.
		Assert.InRange((LocalNotifications.scheduled[0].fireDate - DateTime.Now).TotalHours, 23.9, 24);
	}

	[Fact]
	public void AClosedOfferWaitsItsNextCooldownAndTheSharesAreNotOffered()
	{
		// A total play time of 600 is stored before boot; the RewardedAd offer is then shown.
		UserPrefs.setInt("kTotalPlayTime", 600);
		MenuDriver.Boot(dataPath);
		MenuDriver.Tap("Top Bar/Notifications");
		Assert.False(GameObject.Find("DialogNotifications/Facebook") || GameObject.Find("DialogNotifications/Twitter"));

		MenuDriver.Tap("DialogNotifications/RewardedAd/Close");
		Assert.False(GameObject.Find("DialogNotifications/RewardedAd"), "the closed offer still shows");
		// Closing the offer starts a wait of 29 to 30 minutes, counted in seconds, and gives no
		// lives.
		Assert.InRange(Economy.GetNotificationRemainingSeconds(Name.RewardedAd), 29 * 60, 30 * 60);
		Assert.Equal(100, Economy.lives);
	}

	[Fact]
	public void TheVideoOfferComesBackTheDayAfterItsDailyLimit()
	{
		UserPrefs.setInt("kTotalPlayTime", 600);
		// Ten of ten were used a day ago with a half-hour cooldown, so the offer is active again
		// after boot.
		Store(Name.RewardedAd, 10, 10, DateTime.UtcNow.AddDays(-1), 0.5);
		MenuDriver.Boot(dataPath);
		Assert.Contains(Name.RewardedAd, Economy.GetActiveNotifications());
	}

	[Fact]
	public void AClockSetBackIsCaughtOnReturnAndTheDailyRewardRescheduled()
	{
		MenuDriver.Boot(dataPath);
		const BindingFlags field = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		// Economy's instance and its notificationsManager are read by reflection from non-public
		// fields.
		object economy = typeof(Economy).GetField("instance", field).GetValue(null);
		var manager = (NotificationsManager)typeof(Economy).GetField("notificationsManager", field).GetValue(economy);
		// A completion one day in the future matches a device clock that has been set back.
		manager.GetNotification(Name.DailyReward).lastCompleted = DateTime.UtcNow.AddDays(1);

		// A pause and resume is the return that runs the check. Afterwards the completion is no
		// later than now, and exactly one notification is scheduled.
		Engine.ApplicationPause(true);
		Engine.ApplicationPause(false);
		Assert.True(manager.GetNotification(Name.DailyReward).lastCompleted <= DateTime.UtcNow);
		Assert.Single(LocalNotifications.scheduled);
	}
}
