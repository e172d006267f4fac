/*
 * Places edit-mode pieces from Assets/Prefabs, resizes and moves their remotes, and checks the
 * scales and part positions each piece derives. It also checks that the checkpoint's spawn marker
 * follows it, and that a copied conveyor slope takes the original's speed. The last test does not
 * enter edit mode: it places prefabs under a new LevelController, starts it, and checks which
 * pieces became game components and which were destroyed. Exceptions from the log are collected
 * per test and must be none. The constructor does not touch the mode flags, so each edit-mode test
 * calls EditMode first.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Xunit;

// The level editor's pieces (Assets/Prefabs): in edit mode each one gets a remote and builds itself from
// the remote's scale; in a level at play time PrepareForGame turns it into game objects.
public class PiecesTests : GameTest
{
	readonly List<string> exceptions = new List<string>();

	public PiecesTests()
	{
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text + "\n" + stack); };
	}

	/// <summary>
	/// Places a copy of the prefab at a full position with an optional parent; the last test passes
	/// the level, so its pieces belong to the level being started.
	/// </summary>
	static GameObject Place(string piece, Vector3 position, Transform parent = null)
	{
		GameObject go = Object.Instantiate(AssetDatabase.LoadAssetAtPath<GameObject>("Assets/Prefabs/" + piece + ".prefab"), parent);
		go.name = piece;
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// Editor on and playing off, the state in which the pieces get remotes and build from them.
	/// </summary>
	static void EditMode() { Application.isEditor = true; Application.isPlaying = false; }

	static Transform Remote(GameObject piece) => piece.GetComponent<ControllerGeneric>().remoteControl.transform;

	static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);

	[Fact]
	public void PiecesFollowTheirRemoteAndBuildFromItsClampedScale()
	{
		EditMode();
		// piece, the remote's scale after asking for (2, 3, 12), the part sized from it and its scale
		var pieces = new (string, Vector3, string, Vector3)[] {
			("Conveyor", new Vector3(2, 0.5f, 12), "Conveyor", new Vector3(2, 2, 12)),
			("Decoration", new Vector3(2, 3, 12), "Decoration", new Vector3(2, 12, 12)),
			("CameraView", new Vector3(2, 3, 12), "Cube", new Vector3(2, 3, 12)),
			("Pipe", new Vector3(2, 2, 12), "PipeMiddle", new Vector3(2, 12, 2)),
			("CheckPoint", new Vector3(2, 3, 12), null, new Vector3(2, 3, 12)),
			("LevelStart", new Vector3(3, 0.125f, 3), null, Vector3.one),
			("LevelEnd", new Vector3(3, 0.125f, 3), null, Vector3.one),
			("LevelFinishActivator", new Vector3(2, 0.15f, 2), null, Vector3.one),
			("CheckpointInstant", new Vector3(2, 0.15f, 2), null, Vector3.one),
			("BallSpawnPoint", Vector3.one, null, Vector3.one),
			("BulletBallSpawner", Vector3.one, null, Vector3.one),
			("FixedSize", new Vector3(3, 1, 4), null, Vector3.one),
			("BulletBallSpawner2", new Vector3(1, 1, 12), null, Vector3.one),
		};
		var placed = new List<GameObject>();
		// Each table piece starts at the origin; the loop below moves the remotes to (1, 2, 3) and
		// expects the pieces to follow.
		foreach (var p in pieces) placed.Add(Place(p.Item1, Vector3.zero));
		// The two slopes are placed apart from the table, because their length locks are turned
		// off before they are resized.
		GameObject floorSlope = Place("FloorSlope", Vector3.zero), conveyorSlope = Place("ConveyorSlope", Vector3.zero);
		Engine.RunFrames(2);
		// Every table piece's remote gets the scale (2, 3, 12) and the position (1, 2, 3) in the
		// same frame.
		foreach (GameObject go in placed) { Remote(go).localScale = new Vector3(2, 3, 12); Remote(go).position = new Vector3(1, 2, 3); }
		// slopes with both locks off take any size and solve the angle
		floorSlope.GetComponent<ControllerFloorSlope>().remoteControl.GetComponent<PresetsFloorSlope>().lockLenght = false;
		conveyorSlope.GetComponent<ControllerConveyorSlope>().remoteControl.GetComponent<PresetsConveyorSlope>().lockLenght = false;
		Remote(floorSlope).localScale = Remote(conveyorSlope).localScale = new Vector3(2, 3, 12);
		Engine.RunFrames(2);

		for (int i = 0; i < pieces.Length; i++)
		{
			(string name, Vector3 remoteScale, string part, Vector3 partScale) = pieces[i];
			GameObject go = placed[i];
			// After the frames each piece sits under LEVEL, and its remote under Remotes with a
			// name starting with rc.
			Assert.Equal("LEVEL", go.transform.parent.name);
			Assert.StartsWith("Remotes/rc", Remote(go).parent.name + "/" + Remote(go).name);
			AssertNear(new Vector3(1, 2, 3), go.transform.position);
			AssertNear(remoteScale, Remote(go).localScale);
			// A null part means the piece's own transform is checked. For example, CameraView's
			// Cube child matches the remote's (2, 3, 12), while LevelStart's own transform stays
			// (1, 1, 1).
			AssertNear(partScale, (part == null ? go.transform : go.transform.Find(part)).localScale);
		}
		// The last table entry is BulletBallSpawner2, whose remote became (1, 1, 12); its spawner
		// and receiver sit 5.5 on each side of the centre on z.
		var lane = placed[pieces.Length - 1].GetComponent<ControllerBulletBallSpawner2>();
		AssertNear(new Vector3(0, 0, -5.5f), lane.spawner.transform.localPosition);
		AssertNear(new Vector3(0, 0, 5.5f), lane.receiver.transform.localPosition);
		foreach (GameObject slope in new[] { floorSlope, conveyorSlope })
		{
			AssertNear(new Vector3(2, 3, 12), Remote(slope).localScale);
			// Both slopes are checked with the FloorSlopePrism names, so the conveyor slope's
			// prisms carry the same names.
			Transform slab = slope.transform.GetChild(0);
			Assert.Equal(8f, slab.localScale.x, 3); // width / .25
			AssertNear(new Vector3(0, -1.5f, -6), slope.transform.Find("FloorSlopePrism1").localPosition); // bottom front corner
			AssertNear(new Vector3(0, 1.5f, 6), slope.transform.Find("FloorSlopePrism4").localPosition); // top back corner
		}
		Assert.Empty(exceptions);
	}

	[Fact]
	public void CheckPointMakesItsSpawnMarkerAtTheBottomOfItsBox()
	{
		EditMode();
		// Placed at (0, 1, 5), the checkpoint's box becomes 2 high, and its marker is expected at
		// y 0.5.
		ControllerCheckPoint cp = Place("CheckPoint", new Vector3(0, 1, 5)).GetComponent<ControllerCheckPoint>();
		Engine.RunFrames(2);
		Remote(cp.gameObject).localScale = new Vector3(4, 2, 1);
		Engine.RunFrames(2);

		ControllerCheckPointSpawn spawn = cp.spawnPoint.GetComponent<ControllerCheckPointSpawn>();
		Assert.Equal("CheckPointSpawn", spawn.name);
		// The marker is tied to the checkpoint's remote both as platformRC and as the parent its
		// own remote is placed by.
		Assert.Same(cp.remoteControl, spawn.platformRC);
		Assert.Same(cp.remoteControl, spawn.remoteControl.placementParent);
		AssertNear(new Vector3(0, 0.5f, 5), spawn.transform.position);
		// The move from (0, 1, 5) to (3, 4, 5) shifts the marker by the same (3, 3, 0), from (0,
		// 0.5, 5) to (3, 3.5, 5).
		cp.remoteControl.SetPosition(new Vector3(3, 4, 5)); // the marker follows its checkpoint
		Engine.RunFrames(2);
		AssertNear(new Vector3(3, 3.5f, 5), spawn.transform.position);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void CopiedConveyorSlopeKeepsTheOriginalsSpeed()
	{
		EditMode();
		ControllerConveyorSlope original = Place("ConveyorSlope", Vector3.zero).GetComponent<ControllerConveyorSlope>();
		Engine.RunFrames(2);
		// The speed is set on the original remote's presets, and one frame runs before the copy is
		// placed.
		original.remoteControl.GetComponent<PresetsConveyorSlope>().speed = 5;
		Engine.RunFrames(1);
		ControllerConveyorSlope copy = Place("ConveyorSlope", Vector3.zero).GetComponent<ControllerConveyorSlope>();
		// The copy is given the original's remote; after two frames its speed is the original's 5.
		copy.CopyFromRemoteControl(original.remoteControl);
		Engine.RunFrames(2);
		Assert.Equal(5f, copy.speed);
		Assert.Empty(exceptions);
	}

	// As Game.LoadLevel does: the level (saved without the remotes) is instantiated and started.
	[Fact]
	public void PrepareForGameTurnsThePiecesIntoGameObjects()
	{
		// The level is a new object with only a LevelController, and EditMode is not called in
		// this test.
		var level = new GameObject("LEVEL Test").AddComponent<LevelController>();
		string[] names = { "BallSpawnPoint", "BulletBallSpawner", "BulletBallSpawner2", "CameraView", "CheckPoint", "CheckPointSpawn",
			"CheckpointInstant", "Conveyor", "ConveyorSlope", "Decoration", "FixedSize", "FloorSlope", "LevelEnd",
			"LevelFinishActivator", "LevelStart", "Pipe" };
		var pieces = new Dictionary<string, GameObject>();
		// The pieces are placed 20 units apart on x under the level and keyed by prefab name for
		// the checks.
		for (int i = 0; i < names.Length; i++) pieces[names[i]] = Place(names[i], new Vector3(20 * i, 0, 0), level.transform);
		// The CheckPoint is linked by hand to the separately placed CheckPointSpawn before the
		// level starts.
		pieces["CheckPoint"].GetComponent<ControllerCheckPoint>().spawnPoint = pieces["CheckPointSpawn"];
		level.StartLevel();
		Engine.RunFrames(2);

		Assert.Empty(exceptions);
		Transform root = level.transform;
		// After StartLevel the runtime objects are looked up by names that differ from the prefab
		// names, such as CameraViewSwitch and ButtonActivator.
		Assert.Equal(1f, root.Find("Conveyor").GetComponent<Conveyor>().speed);
		Assert.NotNull(root.Find("ConveyorSlope").GetComponent<Conveyor>());
		Assert.NotNull(root.Find("CameraViewSwitch").GetComponent<CameraViewTrigger>());
		Assert.NotNull(root.Find("Checkpoint").GetComponent<CheckPointOnContact>());
		Assert.NotNull(root.Find("Checkpoint Trigger").GetComponent<CheckpointInstant>());
		Assert.NotNull(root.Find("ButtonActivator").GetComponent<LevelFinishActivator>());
		Assert.NotNull(root.Find("Decoration"));
		Assert.NotNull(root.Find("Capsule Colliders Combined/PipeMiddle"));
		Assert.NotNull(root.Find("Box Colliders Combined/FloorSlopePrism1"));
		var lane = pieces["BulletBallSpawner2"].GetComponent<BulletBallSpawner2>();
		AssertNear(new Vector3(0, 0, -4.5f), lane.bulletStartLocal);
		Assert.NotNull(pieces["BulletBallSpawner2"].transform.Find("StartPortal"));
		// BulletBallSpawner2 and LevelStart keep their objects but lose their edit-mode
		// controllers.
		Assert.Null(pieces["BulletBallSpawner2"].GetComponent<ControllerBulletBallSpawner2>());
		Assert.NotNull(pieces["LevelStart"].GetComponent<LevelStart>());
		Assert.Null(pieces["LevelStart"].GetComponent<ControllerLevelStart>());
		Assert.NotNull(pieces["LevelEnd"].GetComponent<LevelEnd>());
		// Unity's overloaded == is true for a destroyed object, so each of these pieces must have
		// been destroyed; Assert.Null would not see that.
		foreach (string gone in new[] { "CameraView", "CheckPoint", "CheckPointSpawn", "CheckpointInstant", "Conveyor", "ConveyorSlope",
			"Decoration", "FloorSlope", "LevelFinishActivator", "Pipe" })
			Assert.True(pieces[gone] == null, gone + " was not removed");
	}
}
