using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;

// The level editor in edit mode: a piece dragged in from Assets/Prefabs gets its remote, the designer sizes and
// aligns the remotes, the Presets panels solve the slopes, BumpySurface lays its bumps.
public class EditorTests : GameTest
{
	readonly List<string> exceptions = new List<string>();

	public EditorTests()
	{
		Application.isEditor = true;
		Application.isPlaying = false;
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text + "\n" + stack); };
	}

	// As the editor drops a prefab into the scene, then the editor's frames.
	static T Place<T>(string prefab, Vector3 position) where T : ControllerGeneric
	{
		GameObject go = Object.Instantiate(AssetDatabase.LoadAssetAtPath<GameObject>("Assets/Prefabs/" + prefab + ".prefab"));
		go.name = prefab;
		go.transform.position = position;
		Engine.RunFrames(2);
		return go.GetComponent<T>();
	}

	static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);

	[Fact]
	public void APlacedFloorGetsItsRemoteAndIsSizedByIt()
	{
		ControllerFloor floor = Place<ControllerFloor>("Floor", new Vector3(1, 2, 3));
		Transform remote = floor.remoteControl.transform;
		Assert.Equal("Remotes", remote.parent.name);
		Assert.Equal("rc" + (ControllerGeneric.remotesCount - 1).ToString("0000") + " Floor", remote.name);
		Assert.Equal("LEVEL", floor.transform.parent.name);

		remote.position = new Vector3(5, 0, 0);
		remote.localScale = new Vector3(6, 3, 10);
		Engine.RunFrames(2);

		Near(new Vector3(5, 0, 0), floor.transform.position);
		Near(new Vector3(6, 0.5f, 10), remote.localScale); // the floor's height is fixed
		Near(new Vector3(6, 2, 10), floor.cub.transform.localScale);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void ARemoteAlignedRightOutOnXSitsAgainstItsParentAndFollowsIt()
	{
		RemoteControl parent = Place<ControllerFloor>("Floor", Vector3.zero).remoteControl;
		ControllerFloor child = Place<ControllerFloor>("Floor", new Vector3(20, 0, 7));
		child.remoteControl.transform.localScale = new Vector3(2, 1, 2);
		child.remoteControl.SetPlacementParent(parent);
		child.remoteControl.alignX = BoxAlignment.RightOut;
		child.remoteControl.alignXOffset = 0.5f;
		Engine.RunFrames(2);
		Near(new Vector3(2 + 1 + 0.5f, 0, 7), child.remoteControl.transform.position); // parent's +x face, plus the offset

		parent.transform.position = new Vector3(0, 1, -4);
		parent.transform.localScale = new Vector3(8, 1, 4);
		Engine.RunFrames(2);
		Near(new Vector3(4 + 1 + 0.5f, 1, 3), child.remoteControl.transform.position); // kept displacement, new face
		Near(child.remoteControl.transform.position, child.transform.position);

		// +x turns to -z: the child, turned about the parent's centre, hangs off the parent's back (its offset turned too)
		parent.RotateWithChildren(new Vector3(0, 90, 0));
		Engine.RunFrames(2);
		Assert.Equal(BoxAlignment.LeftOut, child.remoteControl.alignZ);
		Assert.Equal(BoxAlignment.None, child.remoteControl.alignX);
		Near(new Vector3(7, 1, -4 - 4 - 1 - 0.5f), child.remoteControl.transform.position);

		// a copy of the parent lists the child, which stays the original's: detaching the copy lets it go
		RemoteControl copy = Object.Instantiate(parent.gameObject).GetComponent<RemoteControl>();
		Assert.True(System.Threading.Tasks.Task.Run(copy.DetachPlacementChildren).Wait(5000), "detaching does not end");
		Assert.Same(parent, child.remoteControl.placementParent);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void CheckpointsAreNumberedLineByLineEachFromTheLastOfTheLineBefore()
	{
		Place<ControllerLevelStart>("LevelStart", Vector3.zero);
		RemoteControl floor = Place<ControllerFloor>("Floor", new Vector3(0, 0, 50)).remoteControl;
		var checks = new[] { 100, 10, 120 }.Select(z => Place<ControllerCheckpointInstant>("CheckpointInstant", new Vector3(0, 0, z))).ToArray();
		checks[1].remoteControl.SetPlacementParent(floor); // the second line: the remotes placed against another
		checks[2].remoteControl.SetPlacementParent(floor);
		Engine.RunFrames(2);
		GameObject.Find("LEVEL").GetComponent<LevelController>().OrderCheckpoints();
		Assert.Equal(new[] { 1, 3, 2 }, checks.Select(c => c.checkPointNumber));
		Assert.Empty(exceptions);
	}

	[Fact]
	public void TheSlopePanelSolvesTheAngleForTheLockedSide()
	{
		ControllerFloorSlope slope = Place<ControllerFloorSlope>("FloorSlope", Vector3.zero);
		PresetsFloorSlope panel = slope.remoteControl.GetComponent<PresetsFloorSlope>();
		Transform remote = slope.remoteControl.transform;

		panel.angle = 30; // length locked (the default): the height follows
		Engine.RunFrames(2);
		Assert.Equal(10f, remote.localScale.z, 3);
		Assert.Equal(30f, panel.GetAngle(), 2);
		Assert.Equal(30f, slope.unghiRampa);
		Assert.Equal(-30f, slope.cub.transform.localEulerAngles.x - 360f, 2); // the slab is tilted to the angle

		panel.lockHeight = true;
		panel.lockLenght = false;
		Engine.RunFrames(1);
		float height = remote.localScale.y;
		panel.angle = 200; // clamped to 89
		Engine.RunFrames(2);
		Assert.Equal(89f, panel.angle);
		Assert.Equal(height, remote.localScale.y);
		Assert.Equal(89f, panel.GetAngle(), 1);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void ABumpySurfaceLaysAStaggeredGridOnTheTopFaceAndKeepsItFrozenInTheLevel()
	{
		ControllerFloor floor = Place<ControllerFloor>("FloorBumpy", Vector3.zero);
		floor.remoteControl.transform.localScale = new Vector3(5, 1, 4);
		Engine.RunFrames(2);
		Transform bumps = GameObject.Find("FloorBlock - BUMPS").transform;
		Transform[] all = bumps.Cast<Transform>().ToArray();
		Assert.Equal(23, all.Length); // rows at z 0, ±.866, ±1.732 holding 5, 4, 5 bumps of size .5
		Assert.All(all, b => Assert.Equal(0f, b.position.y, 3)); // on the floor's top face
		Assert.Equal(8, all.Count(b => Mathf.Abs(Mathf.Abs(b.localPosition.z) - 0.866f) < 0.01f));

		floor.PrepareForGame(); // as when the level is in place: the bumps stay as they are
		floor.cub.transform.localScale = Vector3.one;
		Engine.RunFrames(2);
		Assert.Equal(23, bumps.childCount);
		Assert.Empty(exceptions);
	}
}
