using System.IO;
using UnityEngine;

// What the device and the first scene give the game: data folder, screen, edit or play mode, and the
// boot scene's objects (the ResoucesLoader with its splash sprites and announcements canvas).
// Shared by the console player and the boot test.
public static class PlayerHost
{
	// A landscape phone: the arena list scrolls sideways and RectTransformAspectScaler scales 4:3 → 16:9.
	public const int screenWidth = 1920;
	public const int screenHeight = 1080;
	// Simulated seconds the boot may take before the player gives up waiting for the menu.
	public const float bootTimeout = 30f;

	public static void SetUp(string dataFolder, bool editor)
	{
		Directory.CreateDirectory(dataFolder);
		Application.persistentDataPath = Path.GetFullPath(dataFolder);
		Application.isEditor = editor;
		Application.isPlaying = !editor;
		Screen.width = screenWidth;
		Screen.height = screenHeight;
	}

	// The boot scene as the first scene holds it. Its children go with the loader when it destroys itself.
	// Awake runs inside AddComponent (it reads no field); Start runs on the next frame, after the fields are set.
	public static ResoucesLoader CreateBootScene()
	{
		GameObject root = new GameObject("ResourcesLoader");

		Camera camera = Child(root, "LoadCamera").AddComponent<Camera>();
		camera.orthographic = true;
		camera.transform.position = new Vector3(0f, 0f, -10f);

		SpriteRenderer splashGreyLeft = Child(root, "SplashGreyLeft").AddComponent<SpriteRenderer>();
		SpriteRenderer splashGreyRight = Child(root, "SplashGreyRight").AddComponent<SpriteRenderer>();
		SpriteRenderer splash = Child(root, "Splash").AddComponent<SpriteRenderer>();
		SpriteRenderer loadingBG = Child(root, "LoadingBG").AddComponent<SpriteRenderer>();
		SpriteRenderer loading = Child(root, "Loading").AddComponent<SpriteRenderer>();
		Canvas announcements = Child(root, "CanvasAnouncements").AddComponent<Canvas>();

		ResoucesLoader loader = root.AddComponent<ResoucesLoader>();
		loader.loadCamera = camera;
		loader.splash = splash;
		loader.splashGreyLeft = splashGreyLeft;
		loader.splashGreyRight = splashGreyRight;
		loader.loading = loading;
		loader.loadingBG = loadingBG;
		loader.canvasAnouncements = announcements;
		return loader;
	}

	// Runs frames until the loader has destroyed itself (the end of its Load coroutine: the menu is up)
	// or the timeout passed. True when the boot finished.
	public static bool Boot(ResoucesLoader loader, out int frames)
	{
		int maxFrames = Mathf.CeilToInt(bootTimeout / Engine.frameStep);
		for (frames = 0; frames < maxFrames && loader != null && !Engine.quitRequested; frames++)
			Engine.Step();
		return loader == null;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}
}
