using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Level 1's area of level objects ("Level.01 Objects", off the route), played as the player does: boot, level 1,
// Play, a first swipe. The pieces' PrepareForGame has turned them into their runtime parts; each test puts the
// ball where an object acts and checks the object's job (positions are local to the area, floor top at y 0).
public class LevelObjectsTests : GameTest, IDisposable
{
	readonly List<string> exceptions = new List<string>();
	readonly Transform area;
	readonly Rigidbody ball;

	public LevelObjectsTests()
	{
		Application.logMessageReceived += OnLog;
		MenuDriver.Boot(dataPath);
		MenuDriver.PlayLevel1();
		area = GameObject.Find("Level.01 Objects").transform;
		ball = BallBehaviour.GetInstance().rigidbody;
	}

	void OnLog(string text, string stack, LogType type) { if (type == LogType.Exception) exceptions.Add(text + "\n" + stack); }

	void IDisposable.Dispose()
	{
		Application.logMessageReceived -= OnLog;
		Dispose();
	}

	Transform Part(string name) { return area.Find(name); }

	void Put(float x, float y, float z, float speedZ = 0f)
	{
		ball.position = area.TransformPoint(new Vector3(x, y, z));
		ball.velocity = new Vector3(0f, 0f, speedZ);
		ball.angularVelocity = Vector3.zero;
	}

	Vector3 BallAt { get { return area.InverseTransformPoint(ball.position); } }

	static float Turned(Quaternion from, Transform t) { return Quaternion.Angle(from, t.rotation); }

	[Fact]
	public void MoversRunFromLevelReadyAndGoBackOnARestart()
	{
		Transform platform = Part("Platform Mobile"), hub = Part("Propeller Hub"), roller = Part("Roller"), balance = Part("Platform Balance");
		Material belt = Part("Conveyor").GetComponent<Renderer>().materials[1];
		var platformZ = new List<float>();
		float tilt = 0f;
		for (int i = 0; i < 90; i++)
		{
			Engine.RunSeconds(0.1f);
			platformZ.Add(platform.localPosition.z);
			tilt = Mathf.Max(tilt, Turned(Quaternion.Euler(-90f, 0f, 0f), balance));
		}
		Assert.Equal(-2f, platformZ.Min(), 2); // back and forth between its start and finish pads
		Assert.Equal(5f, platformZ.Max(), 2);
		Assert.InRange(tilt, 14f, 15.01f); // the seesaw rocks to its limit
		Quaternion hub0 = hub.rotation, roller0 = roller.rotation;
		Vector2 belt0 = belt.GetTextureOffset("_MainTex");
		Engine.RunSeconds(1f);
		Assert.Equal(90f, Turned(hub0, hub), 0); // the propeller about the vertical, 90°/s
		Assert.Equal(60f, Turned(roller0, roller), 0); // the roller about its length, 60°/s
		Assert.NotEqual(belt0, belt.GetTextureOffset("_MainTex")); // the belt's texture scrolls

		Game.Respawn(true, 0f);
		Assert.Equal(new Vector3(-6f, 0.25f, 0f), platform.localPosition);
		Assert.Equal(0f, Turned(Quaternion.identity, hub), 0);
		Assert.Equal(0f, Turned(Quaternion.Euler(90f, 0f, 0f), roller), 0);
		Assert.Equal(0f, Turned(Quaternion.Euler(-90f, 0f, 0f), balance), 0);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void ConveyorRollerAndPropellerMoveTheBall()
	{
		Put(6f, 1.1f, 20f); // on the belt, which runs towards +z
		Engine.RunSeconds(2f);
		Assert.InRange(BallAt.z, 20.6f, 22f);
		Assert.Equal(6f, BallAt.x, 1);
		Put(0f, 2.6f, 22f); // on top of the roller, whose top moves towards +x
		Engine.RunSeconds(1f);
		Assert.InRange(BallAt.x, 0.2f, 1.5f);
		Put(-6f, 0.5f, 24.5f); // in the propeller's sweep
		Engine.RunSeconds(2f);
		Assert.True(ball.velocity.magnitude > 2f && Vector3.Distance(BallAt, new Vector3(-6f, 0.5f, 24.5f)) > 1f, "not hit: " + BallAt);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void TemporaryPlatformFadesAwayUnderTheBallAndComesBackOnARestart()
	{
		Transform board = Part("Platform Temporary");
		Put(0f, 1.1f, 0f);
		Engine.RunSeconds(1f); // fading (fadeTime 1.5 s), still holding the ball
		Assert.Equal(1f, BallAt.y, 1);
		Assert.InRange(board.GetComponent<Renderer>().materials[0].GetFloat("_Saturation"), 0.3f, 0.9f);
		Engine.RunSeconds(1f);
		Assert.False(board.GetComponent<Collider>().enabled || board.GetComponent<Renderer>().enabled);
		Assert.Equal(0.5f, BallAt.y, 1); // dropped to the floor
		Game.Respawn(true, 0f);
		Assert.True(board.GetComponent<Collider>().enabled && board.GetComponent<Renderer>().enabled);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void HingedFlapStandsUntilTheBallPushesItOver()
	{
		Transform flap = Part("Platform Hinge");
		Engine.RunSeconds(2f);
		Assert.Equal(0f, Turned(Quaternion.identity, flap), 1);
		Put(0f, 0.5f, 10f, 4f);
		Engine.RunSeconds(2f);
		Assert.InRange(Turned(Quaternion.identity, flap), 80f, 90.01f); // lies flat, away from the ball
		Assert.True(flap.localPosition.z > 12.5f);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void TrampolineThrowsTheBallUpWithItsSound()
	{
		Put(6f, 2f, 0f);
		Engine.RunSeconds(0.6f);
		Assert.InRange(ball.velocity.y, 8f, 12f); // force 12, less the climb since
		Assert.True(Part("TrampolineTrigger").GetComponent<AudioSource>().isPlaying);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void BallPushesTheCrateAndTheBallWithTheirHitSoundsAndARestartPutsThemBack()
	{
		Transform crate = Part("Crate push"), pushBall = Part("Ball push");
		Assert.Equal(3f, crate.GetComponent<Rigidbody>().mass); // 1 x 1 x 1 at density 3
		Put(6f, 0.5f, 9f, 3f);
		Engine.RunSeconds(1f);
		Assert.True(crate.localPosition.z > 11.05f);
		Assert.True(crate.GetComponent<AudioSource>().isPlaying); // Obstacle
		Put(6f, 0.5f, 13f, 3f);
		Engine.RunSeconds(1f);
		Assert.True(pushBall.localPosition.z > 15.05f);
		Assert.True(pushBall.GetComponent<AudioSource>().isPlaying); // CollisionSoundEmitter, while playing
		Game.Respawn(true, 0f);
		Assert.Equal(new Vector3(6f, 0.5f, 11f), crate.localPosition);
		Assert.Equal(new Vector3(6f, 0.5f, 15f), pushBall.localPosition);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void CameraViewTriggerTellsTheBallComingAndGoing()
	{
		var seen = new List<string>();
		CameraViewTrigger.CameraViewTriggerEnterEvent += (mode, trigger) => seen.Add("enter " + mode + " " + trigger.name);
		CameraViewTrigger.CameraViewTriggerExitEvent += (mode, trigger) => seen.Add("exit " + mode + " " + trigger.name);
		Put(0f, 0.5f, 3f, 4f);
		Engine.RunSeconds(2.5f);
		Assert.Equal(new[] { "enter fix CameraViewSwitch", "exit fix CameraViewSwitch" }, seen);
		Assert.Null(Part("CameraViewSwitch").GetComponent<MeshRenderer>());
		Assert.Empty(exceptions);
	}

	[Fact]
	public void SpawnersShootRollingBallsAndBulletsUntilTheWorldResets()
	{
		RollingBall first = null;
		bool rolled = false, hiddenInCannon = false, shownOut = false, betweenPortals = false;
		for (int i = 0; i < 80; i++)
		{
			Engine.RunSeconds(0.1f);
			foreach (RollingBall b in UnityEngine.Object.FindObjectsOfType<RollingBall>())
			{
				first = first ?? b;
				Rigidbody body = b.GetComponent<Rigidbody>();
				AudioSource roll = b.GetComponents<AudioSource>()[1]; // SoundEmitter's roll sound
				rolled |= !body.isKinematic && body.velocity.x < -1f && roll.isPlaying && roll.volume > 0f;
			}
			foreach (BulletBall b in UnityEngine.Object.FindObjectsOfType<BulletBall>())
			{
				Vector3 p = area.InverseTransformPoint(b.transform.position);
				bool shown = b.GetComponent<Renderer>().enabled;
				if (b.transform.parent.name == "Bullet Ball Spawner")
				{
					Assert.InRange(p.z, 30f, 36f); // 6 along +z, then gone
					hiddenInCannon |= !shown && p.z < 30.6f;
					shownOut |= shown && p.z > 31f;
				}
				else
				{
					Assert.InRange(p.x, 3.5f, 8.5f); // portal to portal
					betweenPortals |= p.x > 5f;
				}
			}
		}
		Assert.True(rolled && hiddenInCannon && shownOut && betweenPortals, rolled + " " + hiddenInCannon + " " + shownOut + " " + betweenPortals);
		Assert.True(first == null); // rolled off the floor and gone after a 20 m fall
		Game.Respawn(true, 0f);
		Engine.Step();
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<RollingBall>());
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<BulletBall>());
		Assert.Empty(exceptions);
	}
}
