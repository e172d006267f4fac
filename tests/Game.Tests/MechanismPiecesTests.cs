/*
 * Places mechanism prefabs in edit mode, resizes each one's remote and checks the sizes and
 * positions the pieces derive from it, then plays the level through PlayLevel and checks the
 * runtime components that remain. The constructor sets edit mode and records every logged
 * exception in a per-test list, which each test expects to be empty once play has started. Place
 * spaces the pieces 20 units apart on x. In these tests each scale change is followed by
 * Engine.RunFrames(2) before anything is read. PlayLevel has to come last in a test, because it
 * switches to play mode and destroys the edited LEVEL and the Remotes object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;

// The level editor's mechanism pieces (Assets/Prefabs): placed in edit mode, each builds itself from its
// remote's scale; the edited level is then saved without the remotes and started in play mode, where
// PrepareForGame leaves the game objects with their runtime parts.
public class MechanismPiecesTests : GameTest
{
	/// <summary>
	/// Holds exception messages with their stack traces, filled by the handler added in the
	/// constructor; a test checks it with Assert.Empty after its pieces have been built and played.
	/// </summary>
	readonly List<string> exceptions = new List<string>();

	/// <summary>
	/// Subscribes to every log message but keeps only those of LogType.Exception. It also sets the
	/// flags to editor and not playing, the state in which the pieces build from their remotes.
	/// </summary>
	public MechanismPiecesTests()
	{
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text + "\n" + stack); };
		Application.isEditor = true;
		Application.isPlaying = false;
	}

	/// <summary>
	/// Instantiates Assets/Prefabs/&lt;piece&gt;.prefab with no parent given, names the copy after
	/// the piece and puts it at (x, 0, 0).
	/// </summary>
	static GameObject Place(string piece, float x)
	{
		GameObject go = Object.Instantiate(AssetDatabase.LoadAssetAtPath<GameObject>("Assets/Prefabs/" + piece + ".prefab"));
		go.name = piece;
		go.transform.position = new Vector3(x, 0, 0);
		return go;
	}

	/// <summary>
	/// Reads ControllerGeneric.remoteControl, so it only works on pieces that have a controller and
	/// still have a remote.
	/// </summary>
	static Transform Remote(GameObject piece) => piece.GetComponent<ControllerGeneric>().remoteControl.transform;

	// As the level designer saves it (the pieces under LEVEL, not the remotes) and Game.LoadLevel starts it.
	static Transform PlayLevel()
	{
		// The edited level is looked up by name before the mode switch; it must exist, or
		// Instantiate below gets null.
		GameObject edited = GameObject.Find("LEVEL");
		// The flags change before the copy is made, so everything from the copy onward runs with
		// isPlaying true.
		Application.isEditor = false;
		Application.isPlaying = true;
		GameObject level = Object.Instantiate(edited);
		// Clearing each controller's remote on the copy mimics a level saved without remotes; the
		// edited originals keep theirs until they are destroyed.
		foreach (ControllerGeneric piece in level.GetComponentsInChildren<ControllerGeneric>()) piece.SetRemoteControl(null); // not in the prefab
		// Both the edited level and the remotes are destroyed at once, so only the play-mode copy
		// is left for StartLevel and for the lookups in the tests.
		Object.DestroyImmediate(edited);
		Object.DestroyImmediate(GameObject.Find("Remotes"));
		level.GetComponent<LevelController>().StartLevel();
		Engine.RunFrames(2);
		// The copy's transform is returned, and the tests look up children through it rather than
		// by the copy's name.
		return level.transform;
	}

	/// <summary>
	/// Compares vectors by the length of their difference with a tolerance of 0.001; for example
	/// (2, 3, 12) against (2, 3, 12.0005) passes. A failed check shows both vectors.
	/// </summary>
	static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);

	[Fact]
	public void BoxAndPipePiecesTakeTheRemotesSize()
	{
		// The assertions address pieces by index: 3 is PlatformTemporary, 4 Trampoline, 5
		// PipeCorner and 6 PipeSlope. Piece i sits at x = 20·i.
		string[] names = { "Wall", "PushBox", "Ramp", "PlatformTemporary", "Trampoline", "PipeCorner", "PipeSlope" };
		GameObject[] pieces = names.Select((n, i) => Place(n, 20 * i)).ToArray();
		Engine.RunFrames(2);
		// the pipes' angle from the prefab keeps their default size
		AssertNear(new Vector3(1, 6, 10), Remote(pieces[5]).localScale);
		AssertNear(new Vector3(1, 6, 10), Remote(pieces[6]).localScale);
		// Both pipe locks are turned off before the resize, so the requested length of 12 is not
		// refused; the pipe checks below rely on this.
		Remote(pieces[5]).GetComponent<PresetsPipeCorner>().lockLenght = false;
		Remote(pieces[6]).GetComponent<PresetsPipeSlope>().lockLenght = false;
		// Every remote gets the same request of (2, 3, 12), and each piece then keeps or clamps it
		// in its own way.
		foreach (GameObject go in pieces) Remote(go).localScale = new Vector3(2, 3, 12);
		Engine.RunFrames(2);

		// Wall, PushBox and Ramp copy the remote's scale unchanged onto their own transform.
		foreach (GameObject go in pieces.Take(3)) AssertNear(new Vector3(2, 3, 12), go.transform.localScale);
		// PlatformTemporary's own transform keeps a height of 1, while its remote's height is held
		// at 0.5.
		AssertNear(new Vector3(2, 1, 12), pieces[3].transform.localScale);
		AssertNear(new Vector3(2, 0.5f, 12), Remote(pieces[3]).localScale); // fixed thickness
		AssertNear(new Vector3(2.25f, 0.125f, 2.25f), Remote(pieces[4]).localScale); // fixed size
		AssertNear(new Vector3(2, 4, 12), Remote(pieces[6]).localScale); // a sloped pipe is at least 2 widths high
		// The corner's parts are checked in the piece's local space: with a height of 3 and a
		// length of 12, the end prisms sit at half of each, ±1.5 on y and ±6 on z.
		var corner = pieces[5].GetComponent<ControllerPipeCorner>();
		Assert.Equal(2f, corner.cub.transform.localScale.x, 3);
		AssertNear(new Vector3(0, -1.5f, -6), corner.prisma1.transform.localPosition); // bottom front end
		AssertNear(new Vector3(0, 1.5f, 6), corner.prisma4.transform.localPosition); // top back end
		Remote(pieces[5]).localScale = new Vector3(2, 1, 1); // as short and low as it is wide
		Engine.RunFrames(2);
		AssertNear(new Vector3(0, 0, 1), corner.cub.transform.localPosition);
		// The corner goes back to (2, 3, 12) before play, the size it had before the short test.
		Remote(pieces[5]).localScale = new Vector3(2, 3, 12);
		Engine.RunFrames(2);

		// From here on the pieces are play-mode objects, found by their runtime names under the
		// returned level copy.
		Transform level = PlayLevel();
		Assert.Empty(exceptions);
		// The crate's mass follows the (2, 3, 12) size: 2 × 3 × 12 = 72 units of volume, times 3,
		// gives 216.
		Rigidbody crate = level.Find("Crate push").GetComponent<Rigidbody>();
		Assert.Equal(2 * 3 * 12 * 3f, crate.mass, 3); // volume x density
		Assert.Equal(400f, crate.GetComponent<PushObject>().fallDistance);
		Assert.NotNull(level.Find("Platform Temporary").GetComponent<PlatformTemporary>());
		Assert.Equal(20f, level.Find("TrampolineTrigger").GetComponent<Trampoline>().force);
		// Each of these piece kinds leaves an object named with Combined under the level.
		Assert.NotNull(level.Find("Walls Combined"));
		Assert.NotNull(level.Find("Ramps Flat Combined"));
		Assert.NotNull(level.Find("TrampolineOutside Combined"));
		Assert.Equal(10, level.Find("Capsule Colliders Combined").childCount);
		// No ControllerGeneric remains anywhere under the level.
		Assert.Null(level.GetComponentInChildren<ControllerGeneric>());
	}

	[Fact]
	public void MovingPlatformsMakeTheirPadsAndMoveBetweenThemInGame()
	{
		// PlatformMobile sits at x 0 and PlatformMobileSlope at x 20. Each has start and finish
		// pads that are read below.
		var platform = Place("PlatformMobile", 0).GetComponent<ControllerPlatformMobile>();
		var slope = Place("PlatformMobileSlope", 20).GetComponent<ControllerPlatformMobileSlope>();
		Engine.RunFrames(2);
		AssertNear(new Vector3(1, 6, 10), slope.remoteControl.transform.localScale);
		// Only the flat platform's remote is resized; the slope keeps its default (1, 6, 10).
		platform.remoteControl.transform.localScale = new Vector3(2, 3, 4);
		Engine.RunFrames(2);

		var start = platform.start.GetComponent<ControllerPlatformMobileTarget>();
		var finish = platform.finish.GetComponent<ControllerPlatformMobileTarget>();
		// The pads are tied to the platform's remote. The start pad keeps it as platformRC, and
		// both the platform's remote and the finish pad's remote are placed relative to the start
		// pad's remote.
		Assert.Same(platform.remoteControl, start.platformRC);
		Assert.Same(start.remoteControl, platform.remoteControl.placementParent);
		Assert.Same(start.remoteControl, finish.remoteControl.placementParent);
		// The height request of 3 is held to 0.5 on the remote, while the platform's cube and both
		// pad cubes take (2, 2, 4): the remote's width and length with a height of 2.
		AssertNear(new Vector3(2, 0.5f, 4), platform.remoteControl.transform.localScale);
		foreach (GameObject cube in new[] { platform.cube, start.cub, finish.cub }) AssertNear(new Vector3(2, 2, 4), cube.transform.localScale);
		// the platform just past the start pad, the finish one unit (its length when placed) further
		Assert.Equal(start.transform.position.z + 4, platform.transform.position.z, 3);
		// With a start pad at z 0, the platform is expected at 4 and the finish pad at 5.
		Assert.Equal(platform.transform.position.z + 1, finish.transform.position.z, 3);
		var slopeStart = slope.start.GetComponent<ControllerPlatformMobileSlopeTarget>();
		Assert.Same(slope.remoteControl, slopeStart.platformRC);
		// The slope's start pad matches the slope's prism position and cube scale.
		AssertNear(slope.prisma4.transform.localPosition, slopeStart.prisma4.transform.localPosition);
		AssertNear(slope.cub.transform.localScale, slopeStart.cub.transform.localScale);

		Transform level = PlayLevel();
		Assert.Empty(exceptions);
		PlatformMobile mobile = level.Find("Platform Mobile").GetComponent<PlatformMobile>();
		// In play the pads become offsets from the platform: start 4 back and finish 1 ahead on z,
		// the same spacing as in edit mode.
		AssertNear(new Vector3(0, 0, -4), mobile.startPositionOffset);
		AssertNear(new Vector3(0, 0, 1), mobile.finishPositionOffset);
		// Only the non-null entries are counted, so empty slots in dependencies do not change the
		// expected 4.
		Assert.Equal(4, level.Find("Platform Mobile Slope").GetComponent<PlatformMobile>().dependencies.Count(d => d != null));
		Assert.Null(level.GetComponentInChildren<ControllerGeneric>()); // controllers and pads gone
		// The position is read after PlayLevel's two frames, so the second of play that follows is
		// measured from here.
		float z = mobile.transform.position.z;
		Engine.RunSeconds(1);
		Assert.Equal(z - 1, mobile.transform.position.z, 1); // on its way to the start pad at speed 1
	}

	[Fact]
	public void MechanismsBuildFromTheRemoteAndGetTheirRuntimePartsInGame()
	{
		// By index: 0 Propeller, 1 Roller, 2 PlatformBalance, 3 PlatformHinge, 4
		// RollingBallSpawner.
		string[] names = { "Propeller", "Roller", "PlatformBalance", "PlatformHinge", "RollingBallSpawner" };
		GameObject[] pieces = names.Select((n, i) => Place(n, 20 * i)).ToArray();
		Engine.RunFrames(2);
		// The blade count is set before the resize and the frames that follow, and the check for
		// four blades below depends on this order.
		Remote(pieces[0]).GetComponent<PresetsPropeller>().bladesCount = 4;
		foreach (GameObject go in pieces) Remote(go).localScale = new Vector3(3, 5, 8);
		Engine.RunFrames(2);

		var propeller = pieces[0].GetComponent<ControllerPropeller>();
		AssertNear(new Vector3(3, 3, 8), Remote(pieces[0]).localScale); // round: height = width
		Assert.Equal(4, propeller.propellerBlades.Length);
		// With four blades, the last (index 3) is turned 3 × 360 / 4 = 270 degrees on z.
		Assert.Equal(270f, propeller.propellerBlades[3].transform.localEulerAngles.z, 3);
		// The hub takes the remote's length of 8 on y and 1 on the other axes.
		AssertNear(new Vector3(1, 8, 1), propeller.propellerHub.transform.localScale);
		var roller = pieces[1].GetComponent<ControllerRoller>();
		// The roller is 3 wide on x and z and 8 long on y; its back nut sits at half the length, z
		// = 4.
		AssertNear(new Vector3(3, 8, 3), roller.roller.transform.localScale);
		AssertNear(new Vector3(0, 0, 4), roller.nutBack.transform.localPosition);
		var balance = pieces[2].GetComponent<ControllerPlatformBalance>();
		AssertNear(new Vector3(3, 0.5f, 8), Remote(pieces[2]).localScale);
		// The expected cube width is 3 − 2 × 0.131 = 2.738, on a remote held to a height of 0.5.
		AssertNear(new Vector3(3 - 2 * 0.131f, 7.75f, 0.5f), balance.cub.transform.localScale);
		var hinge = pieces[3].GetComponent<ControllerPlatformHinge>();
		// The hinge's remote keeps only the width of 3; its height and length are held at 0.5.
		AssertNear(new Vector3(3, 0.5f, 0.5f), Remote(pieces[3]).localScale);
		AssertNear(new Vector3(3, 1, 0.25f), hinge.platform.transform.localScale);
		// The spawner's remote ignores the request and stays at (1, 1, 1).
		AssertNear(Vector3.one, Remote(pieces[4]).localScale);

		Transform level = PlayLevel();
		// Running 1.1 s instead of only PlayLevel's two frames gives the spawner time to produce
		// the RollingBall checked at the end.
		Engine.RunSeconds(1.1f);
		Assert.Empty(exceptions);
		Transform hub = level.Find("Propeller Hub");
		Assert.Equal(15f, hub.GetComponent<Propeller>().angleLimit);
		// Blade 3 is the fourth blade, counted from 0.
		Assert.NotNull(hub.Find("Propeller Blade 3"));
		Assert.NotNull(level.Find("Roller").GetComponent<Roller>());
		Assert.NotNull(level.Find("Roller Nuts Combined"));
		Assert.Equal(15f, level.Find("Platform Balance").GetComponent<PlatformBalance>().angleLimit);
		// The hinge's runtime width is the remote's width of 3.
		Assert.Equal(3f, level.Find("Platform Hinge").GetComponent<PlatformHinge>().width);
		// the spawner (saved without its remote) keeps its object, loses the dummy and shoots
		Transform spawner = level.Find("RollingBallSpawner");
		Assert.NotNull(spawner.GetComponent<RollingBallSpawner>());
		Assert.Null(spawner.Find("Ball Dummy"));
		Assert.NotNull(spawner.GetComponentInChildren<RollingBall>());
	}
}
