using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

// The tutorial replay in level 1: TutorialInterface (UI's "Tutorial Canvas") turns on its swipe view and record
// panel; REC records the ball and the swipes into the data folder, PLAY plays the file back; the tutorial's
// recording plays from Resources with its swipes drawn on the touch view.
public class ReplayTests : GameTest, IDisposable
{
	readonly List<string> exceptions = new List<string>();
	readonly CultureInfo culture = CultureInfo.CurrentCulture;

	// on a phone set to a language that writes decimals with a comma
	public ReplayTests() { CultureInfo.CurrentCulture = new CultureInfo("de-DE"); }

	void IDisposable.Dispose() { CultureInfo.CurrentCulture = culture; Dispose(); }

	void Play(bool showControls)
	{
		Application.logMessageReceived += OnLog;
		MenuDriver.Boot(dataPath);
		MenuDriver.PlayLevel1();
		TutorialInterface.SetActive(true, showControls, true);
	}

	void OnLog(string text, string stack, LogType type) { if (type == LogType.Exception) exceptions.Add(text + "\n" + stack); }

	void AssertNoExceptions()
	{
		Application.logMessageReceived -= OnLog;
		Assert.Empty(exceptions);
	}

	static Vector3 Ball { get { return BallBehaviour.GetInstance().transform.position; } }

	static TutorialTouchView View { get { return TutorialInterface.GetInstance().touchView; } }

	static Vector3 Pos(XmlNode n) { return Utils.StringToVector3(n.Attributes["pos"].Value); }

	[Fact]
	public void RecordsARunAndPlaysItBackFromTheFile()
	{
		Play(true);
		MenuDriver.Tap("Record Control/ButtonRec");
		Assert.Equal("REC", MenuDriver.Text("Record Control/Status"));
		Vector2 from = new Vector2(960f, 300f), to = new Vector2(960f, 700f);
		Input.SetTouch(0, from, TouchPhase.Began);
		Engine.Step();
		for (int i = 1; i <= 18; i++) { Input.SetTouch(0, Vector2.Lerp(from, to, i / 18f), TouchPhase.Moved); Engine.Step(); }
		Input.SetTouch(0, to, TouchPhase.Ended);
		Engine.RunSeconds(1f);
		MenuDriver.Tap("Record Control/ButtonRec");

		var xml = new XmlDocument();
		xml.Load(Path.Combine(dataPath, "GameRecording_Level01.xml"));
		XmlNodeList balls = xml.SelectNodes("/GameRecord/BallData/b"), swipes = xml.SelectNodes("/GameRecord/TouchData/t");
		Assert.InRange(balls.Count, 90, 110); // a pose per physics step (0.02 s) for 2 s
		Assert.Equal(1, swipes.Count);
		Assert.Equal(new Vector3(0.5f, 700f / 1080f, 0f), Utils.StringToVector3(swipes[0].Attributes["posE"].Value));
		Vector3 end = Pos(balls[balls.Count - 1]);
		Assert.True(Vector3.Distance(Pos(balls[0]), end) > 1f, "the ball did not roll");

		MenuDriver.Tap("Record Control/ButtonPlay"); // the level restarts and the ball follows the record
		Assert.Equal("PLAY", MenuDriver.Text("Record Control/Status"));
		Assert.True(BallBehaviour.GetInstance().rigidbody.isKinematic);
		GameRecorderPlayer player = GameObject.Find("Record Control").GetComponent<GameRecorderPlayer>();
		for (int i = 0; i < 300 && player.isPlaying; i++) Engine.Step();
		Assert.True(Vector3.Distance(end, Ball) < 0.01f, "ended at " + Ball + ", recorded " + end);
		Assert.False(BallBehaviour.GetInstance().rigidbody.isKinematic); // resumed
		Assert.True(Vector2.Distance(new Vector2(960f, 700f), View.GetComponent<RectTransform>().anchoredPosition) < 0.1f); // the swipe was drawn
		Assert.True(MenuDriver.Button("Record Control/ButtonPlay").IsInteractable());
		AssertNoExceptions();
	}

	[Fact]
	public void PlaysTheTutorialRecordingFromResourcesWithItsSwipes()
	{
		Play(false);
		Assert.Null(GameObject.Find("Record Control/ButtonRec")); // controls hidden
		var xml = new XmlDocument();
		xml.LoadXml(Resources.Load<TextAsset>("Recordings/GameRecording_Tutorial01").text);
		XmlNodeList balls = xml.SelectNodes("/GameRecord/BallData/b"), swipes = xml.SelectNodes("/GameRecord/TouchData/t");
		Assert.True(int.Parse(swipes[0].Attributes["f"].Value) < 4); // a swipe in the first frames

		TutorialInterface.Play();
		Engine.RunSeconds(0.1f);
		Assert.Equal(1f, View.trailHead.canvasRenderer.GetAlpha()); // the first swipe shows at once
		Engine.RunSeconds(balls.Count * 0.02f + 0.5f);
		Assert.True(Vector3.Distance(Pos(balls[balls.Count - 1]), Ball) < 0.01f, "ended at " + Ball);
		Assert.True(BallBehaviour.GetInstance().rigidbody.isKinematic); // not resumed after a tutorial replay
		Vector3 lastSwipeEnd = Utils.StringToVector3(swipes[swipes.Count - 1].Attributes["posE"].Value);
		Assert.True(Vector2.Distance(new Vector2(lastSwipeEnd.x * 1920f, lastSwipeEnd.y * 1080f), View.GetComponent<RectTransform>().anchoredPosition) < 0.1f);
		AssertNoExceptions();
	}
}
