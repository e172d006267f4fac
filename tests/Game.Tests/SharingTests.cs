using System.IO;
using System.Linq;
using PhoneServices;
using UnityEngine;
using Xunit;

// Sharing a result: DialogFinish's share button takes the result shot and hands it to the share sheet;
// the answer comes back through SocialManager to Economy.SharingFinishedEvent.
public class SharingTests : GameTest
{
	[Fact]
	public void TheFinishDialogSharesTheResultShotAndGetsTheAnswerBack()
	{
		ShareSheet.Reset();
		MenuDriver.Boot(dataPath);
		Object.Instantiate(Resources.Load<GameObject>("ScreenshotUI")); // a second one destroys itself
		Engine.RunFrames(1);
		DialogFinish finish = UserInterface.GetInstance().dialogFinish;
		UserInterface.GetInstance().levelDataOnLevelStart = Economy.GetLevelData(1).Copy(); // as StartLevel keeps it
		SettingsTests.FinishLevel(1, 20f);
		Game.FireGameFinishEvent(); // the ball's finish animation is over
		Engine.RunSeconds(3f);
		Assert.True(finish.gameObject.activeInHierarchy);

		bool? answer = null;
		Economy.SharingFinishedEvent += success => answer = success;
		finish.buttonShareTwitter.onClick.Invoke(); // DialogFinish.OnEnable hides the share buttons: pressed through its listener
		Engine.RunFrames(5);

		string shot = Path.Combine(dataPath, "share_screenshot.png");
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, File.ReadAllBytes(shot).Take(8));
		Assert.Equal("twitter", ShareSheet.lastShare.service);
		Assert.Equal(shot, ShareSheet.lastShare.imagePath);
		Assert.True(answer);
		Assert.Equal(AppBackgroundReason.Unknown, Globals.appBackgroundReason);
	}
}
