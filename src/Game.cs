/*
 * Runs the level lifecycle for one scene component found on the object named "_GAME_". It loads a
 * level prefab asynchronously, unloads and resets it, respawns the ball, pauses, and broadcasts a
 * GameState through static events. Static entry points resolve the instance through GetInstance
 * and forward to private Do methods, doing nothing when no instance exists. Start caches the ball,
 * camera, giro and time keeper singletons and subscribes to ball and level-end events, so the
 * ball's first move starts the run timer and entering the level end stops it. A respawn runs
 * DoRespawn, then DoRespawnInstant, then DoContinueRespawn, either directly or after the user
 * interface calls ContinueRespawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Game : MonoBehaviour 
{
	private static Game instance;
	private static GameObject parentObject;
	private GameTimeKeeper gameTimeKeeper;
	
	public delegate void GameEventHandler();
	public static event GameEventHandler GameStartEvent;
	public static event GameEventHandler GameWillFinishEvent;
	public static event GameEventHandler GameFinishEvent;
	public static event GameEventHandler GameStateChangedEvent;
	public static event GameEventHandler WillDieEvent;
	public static event GameEventHandler WillRespawnEvent;

	public delegate void CheckpointEventHandler(int checkPointNumber);
	public static event CheckpointEventHandler CheckpointActivatedEvent;

	
	
	/// <summary>
	/// gameStatePrevious always holds the state that the most recent SetGameState replaced. Respawn
	/// type selection and DoUnpause both read it.
	/// </summary>
	public static GameState gameState = GameState.NoGame;
	public static GameState gameStatePrevious = GameState.NoGame;


	/// <summary>
	/// A value of -1, an empty name and GameMode.Unknown together mean no level is loaded;
	/// DoUnloadLevel restores them.
	/// </summary>
	public static int currentLevelNumber = -1;
	public static string currentLevelName = string.Empty;
	public static GameMode currentGameMode = GameMode.Unknown;


	[HideInInspector]
	private bool levelLoading = false;

	/// <summary>
	/// Set by the ball's first move and cleared on a total reset or unload. Together with
	/// gameFinished it decides whether pausing and unpausing touch the timer.
	/// </summary>
	private bool gameStarted = false;
	private bool gameFinished = false;

	private GameObject levelCurrent;
	private GameObject levelCurrentStart;
	private GameObject levelCurrentFinish;

	
	private BallBehaviour ball;
	private BallGiro ballGiro;
	private OrbitCamera orbitCamera;
	
	/// <summary>
	/// Unload requests are only flagged here and carried out in LateUpdate.
	/// </summary>
	private static bool unloadResources = false;
	private static bool unloadResourcesLater = false;
	private static int  unloadResourcesFrameCounter = 0;
	
	

	/// <summary>
	/// Uses Unity's overloaded bool test, so a destroyed instance counts as missing and triggers a
	/// fresh lookup by name. Returns null if no "_GAME_" object exists or it has no Game component.
	/// </summary>
	public static Game GetInstance()
	{
		if(!instance)
		{ 
			parentObject = GameObject.Find("_GAME_");
			if(parentObject != null)
				instance = parentObject.GetComponent<Game>();
		}    
		
		return instance;  
	}



	/// <summary>
	/// Each Fire method checks for null because raising an event with no subscribers would throw a
	/// NullReferenceException.
	/// </summary>
	public static void FireGameStartEvent()
	{
		if (GameStartEvent != null)
			GameStartEvent();
	}

	public static void FireGameWillFinishEvent()
	{
		if (GameWillFinishEvent != null)
			GameWillFinishEvent();
	}

	public static void FireGameFinishEvent()
	{
		if (GameFinishEvent != null)
			GameFinishEvent();
	}

	public static void FireGameStateChangedEvent()
	{
		if (GameStateChangedEvent != null)
			GameStateChangedEvent();
	}

	public static void FireWillDieEvent()
	{
		if (WillDieEvent != null)
			WillDieEvent();
	}

	public static void FireWillRespawnEvent()
	{
		if (WillRespawnEvent != null)
			WillRespawnEvent();
	}

	public static void FireCheckpointActivatedEvent(int checkPointNumber)
	{
		if (CheckpointActivatedEvent != null)
			CheckpointActivatedEvent(checkPointNumber);
	}




	/// <summary>
	/// Records the old state before overwriting it, and raises GameStateChangedEvent even when the
	/// new state equals the old one.
	/// </summary>
	public static void SetGameState(GameState state)
	{
		gameStatePrevious = gameState;
		gameState = state;
		FireGameStateChangedEvent();
	}

	/// <summary>
	/// Returns 0 when there is no Game instance or no cached time keeper; otherwise it returns the
	/// run time rounded to 2 decimals.
	/// </summary>
	public static float levelTime
	{
		get
		{
			if (GetInstance() != null)
			{
				if (instance.gameTimeKeeper)
				{
					return instance.gameTimeKeeper.GetTimer(2);
				}
				else
				{
					return 0.0f;
				}
			}
			else
			{
				return 0.0f;
			}
		}
	}





	public static void LoadLevel(int levelNumber)
	{
		if (GetInstance() != null)
		{
			string levelPrefabsFolder = "LevelPrefabs";
			// Builds the Resources path from a zero-padded number, e.g. 3 gives
			// "LevelPrefabs/Level.03/Level.03". PadLeft only pads up to 2 characters, so 123 stays
			// "Level.123".
			string prefabName = "Level." + levelNumber.ToString().PadLeft(2, '0');
			string path = levelPrefabsFolder + "/" + prefabName + "/" + prefabName;
			instance.DoLoadLevel(path, levelNumber);
		}
	}	
	
	public static void LoadLevel(string prefabPath, int levelNumber)
	{
		if (GetInstance() != null)
		{
			instance.DoLoadLevel(prefabPath, levelNumber);
		}
	}
	
	public static void UnloadLevel()
	{
		if (GetInstance() != null)
		{
			instance.DoUnloadLevel();
		}
	}
	
	public static void ResetLevel()
	{
		if (GetInstance() != null)
		{
			instance.DoResetLevel();
		}
	}

	/// <summary>
	/// True from DoLoadLevel until the end of LoadLevelCO, including when the prefab was not found.
	/// </summary>
	public static bool IsLevelLoading()
	{
		if (GetInstance() != null)
		{
			return instance.levelLoading;
		}

		return false;
	}

	public static void Respawn(bool restart = false, float delay = 0.0f)
	{
		if (GetInstance() != null)
		{
			instance.DoRespawn(restart, delay);
		}
	}

	public static void CancelRespawn()
	{
		if (GetInstance() != null)
		{
			instance.DoCancelRespawn();
		}
	}

	/// <summary>
	/// When a UserInterface instance exists, DoRespawnInstant stops after WillRespawnEvent and
	/// waits for this call to make the ball appear.
	/// </summary>
	public static void ContinueRespawn()
	{
		if (GetInstance() != null)
		{
			instance.DoContinueRespawn();
		}
	}

	public static void Pause()
	{
		if (GetInstance() != null)
		{
			instance.DoPause(GameState.Paused);
		}
	}

	public static void Unpause(bool restorePreviousState = true)
	{
		if (GetInstance() != null)
		{
			instance.DoUnpause(restorePreviousState);
		}
	}






	/// <summary>
	/// These properties read instance directly instead of calling GetInstance, so they require the
	/// instance to be cached already and Start to have assigned ball.
	/// </summary>
	public static bool touchActive
	{
		get
		{
			return instance.ball.processTouch;
		}
		set
		{
			instance.ball.processTouch = value;
		}
	}

	public static bool dying
	{
		get
		{
			return instance.ball.dying;
		}
		set
		{
			instance.ball.dying = value;
		}
	}

	public static bool ballActive
	{
		get { return instance.ball.isActive; }
	}
	
	public static bool ballAirborne
	{
		get { return instance.ball.isAirborne; }
	}
	
	public static void StopBall()
	{
		if (GetInstance() != null)
		{
			instance.ball.StopMovement();
		}
	}
	
	public static void UnloadResources()
	{
		unloadResources = true;
	}

	/// <summary>
	/// A request made while one is already pending does not restart the 300-frame countdown.
	/// </summary>
	public static void UnloadResourcesLater()
	{
		if (unloadResourcesLater == false)
		{
			unloadResourcesLater = true;
			unloadResourcesFrameCounter = 0;
		}
	}


	
	
	void Awake()
	{
		Application.targetFrameRate = Globals.targetFramerate;
		// Unity ignores targetFrameRate while vSync is active, so vSync is switched off for the
		// frame rate cap to take effect.
		QualitySettings.vSyncCount = 0;
	}

	void Start()
	{
		gameTimeKeeper = GameTimeKeeper.GetInstance();
		ball = BallBehaviour.GetInstance();
		ballGiro = BallGiro.GetInstance();
		orbitCamera = OrbitCamera.GetInstance();

		BallBehaviour.BallWillDieEvent += OnBallWillDie;
		BallBehaviour.BallFirstMoveEvent += OnGameStart;
		LevelEnd.LevelEndEnterEvent += OnGameFinish;

		// DEBUG
		if (Economy.hasInstance == false)
			Invoke("StartGameForDebug", 0.2f);
	}

	/// <summary>
	/// Starts whatever object named "LEVEL" already sits in the scene, without loading a prefab,
	/// then respawns at once.
	/// </summary>
	void StartGameForDebug()
	{
		Debug.Log("Starting game for debug ... ");
		DoStartLevel();
		DoRespawn();
	}
		
	/// <summary>
	/// Removes the handlers from the static events so they no longer point at this destroyed
	/// component.
	/// </summary>
	void OnDestroy()
	{
		BallBehaviour.BallWillDieEvent -= OnBallWillDie;
		BallBehaviour.BallFirstMoveEvent -= OnGameStart;
        LevelEnd.LevelEndEnterEvent -= OnGameFinish;
	}

	/// <summary>
	/// A delayed request counts LateUpdate calls from 0 and fires on the 301st, when the counter
	/// exceeds 300. It also clears an immediate request from the same frame, so only one unload
	/// coroutine starts.
	/// </summary>
	void LateUpdate()
	{
		if (unloadResourcesLater == true)
		{
			unloadResourcesFrameCounter++;
			
			if (unloadResourcesFrameCounter > 300)
			{
				StartCoroutine(UnloadResourcesCo());
				unloadResourcesLater = false;
				unloadResources = false;
			}
		}

		if (unloadResources == true)
		{			
			StartCoroutine(UnloadResourcesCo());
			unloadResources = false;
		}
	}

	IEnumerator UnloadResourcesCo()
	{
		// The unload happens after the current frame has finished.
		yield return new WaitForEndOfFrame();
		Resources.UnloadUnusedAssets();
	}

	
	
	
	/// <summary>
	/// Lets listeners restore world state in two passes, WorldReset then AfterWorldReset, and then
	/// moves the spawn point back to the level start.
	/// </summary>
	void DoResetLevel()
	{
		EventManager.WorldReset();
		EventManager.AfterWorldReset();

		SetSpawnPointToLevelStart();
	}
	
	/// <summary>
	/// Does nothing when no level is loaded. Otherwise it stops and parks the ball, hides the giro,
	/// disables the camera and resets the timer before destroying the level and returning all level
	/// fields to their no-level values.
	/// </summary>
	void DoUnloadLevel()
	{
		if (levelCurrent == null)
			return;
		
		ball.StopMovement();
		ball.SetToNeutralPosition();
		ballGiro.Hide();
		orbitCamera.Enable(false);
		
		gameTimeKeeper.ResetTimer();
		
		Destroy(levelCurrent);

		SetGameState(GameState.NoGame);

		currentLevelNumber = -1;
		currentLevelName = string.Empty;
		currentGameMode = GameMode.Unknown;

		levelCurrent = null;
		gameStarted = false;
		gameFinished = false;
	}
	
	/// <summary>
	/// The loading flag and state change happen synchronously, so callers see LevelLoading at once;
	/// the actual work runs in LoadLevelCO.
	/// </summary>
	void DoLoadLevel(string prefabPath, int levelNumber = 0)
	{
		levelLoading = true;
		SetGameState(GameState.LevelLoading);


		StartCoroutine(LoadLevelCO(prefabPath, levelNumber));
	}

	/// <summary>
	/// Falls back to a scene object named exactly "LEVEL" when no level was loaded by prefab, and
	/// adds a LevelController if the level has none. It then starts the level and sets LevelReady;
	/// with no level at all it returns without changing state.
	/// </summary>
	void DoStartLevel()
	{
		if (levelCurrent == null)
		{
			Debug.Log("Game -> DoStartLevel : levelCurrent = null, looking for current level ...");
			levelCurrent = GameObject.Find("LEVEL");

			levelCurrentStart = GetStartObject(levelCurrent);
			levelCurrentFinish = GetFinishObject(levelCurrent);
		}
		
		if (levelCurrent == null)
			return;

		LevelController levelController = levelCurrent.GetComponent<LevelController>();

		if (levelController == null)
		{
			Debug.Log("Game -> DoStartLevel : levelController = null, creating LevelController component ...");
			levelController = levelCurrent.AddComponent<LevelController>();
		}

		levelController.StartLevel();
		SetGameState(GameState.LevelReady);
	}
	void CreateCheckpointsList()
	{
	}

    IEnumerator LoadLevelCO(string prefabPath, int levelNumber = 0)
	{
		// Waiting one frame first lets listeners react to the LevelLoading state before the old
		// level is torn down.
		yield return null;

		DoUnloadLevel();



		ResourceRequest request = Resources.LoadAsync(prefabPath);		
		yield return request;
		
		// When the asset is missing, the level fields keep the no-level values set by
		// DoUnloadLevel, and DoStartLevel below searches for a "LEVEL" object instead.
		if (request.asset != null)
		{
			currentLevelNumber = levelNumber;
			currentLevelName = request.asset.name;

			levelCurrent = Instantiate(request.asset as GameObject);
			levelCurrent.name = "LEVEL " + currentLevelName;



			levelCurrentStart = GetStartObject(levelCurrent);
			levelCurrentFinish = GetFinishObject(levelCurrent);

			if (levelCurrentStart != null && levelCurrentFinish != null)
			{
				// Moves the level root to half the vector from the finish object to the start
				// object, e.g. start (10,0,0) and finish (2,0,0) give (4,0,0).
				levelCurrent.transform.position = (levelCurrentStart.transform.position - levelCurrentFinish.transform.position) / 2.0f;
			}

			SetSpawnPointToLevelStart();


		}
        else
        {
			Debug.Log("ERROR : level " + levelNumber + " prefab not found at path: " + prefabPath);
        }
        
        // After one more frame the level is started, the camera turned on and the loading flag
        // cleared, in both the found and not-found cases.
        yield return null;

		DoStartLevel();

		orbitCamera.Enable(true);

		levelLoading = false;
	}
	
	void DoRespawn(bool restart = false, float delay = 0.0f)
	{
		SetGameState(GameState.WillSpawn);		

		// Only an exact 0 takes the instant path; any other delay, including a negative one, goes
		// through the coroutine.
		if (delay == 0.0f)
		{
			DoRespawnInstant(restart);
		}
		else
		{
			StartCoroutine(DoRespawnDelayed(restart, delay));
		}
	}

	/// <summary>
	/// Resets the timer before the wait when restarting. WaitForSeconds runs on scaled time, so a
	/// pause holds the countdown. After the wait, the respawn goes ahead only if nothing has moved
	/// the state off WillSpawn.
	/// </summary>
	IEnumerator DoRespawnDelayed(bool restart = false, float delay = 0.0f)
	{
		if (restart == true)
		{
			gameTimeKeeper.ResetTimer();
		}

		yield return new WaitForSeconds(delay);

		if (gameState == GameState.WillSpawn)
		{
			DoRespawnInstant(restart);
		}
	}

	void DoRespawnInstant(bool restart = false)
	{
		// A respawn at the level start is treated as a full restart even when restart is false.
		bool doTotalReset = restart;
		
		if (doTotalReset == false)
		{
			if (SpawnPoint.isLevelStart == true)
			{
				doTotalReset = true;
			}
		}
		
		if (doTotalReset == true)
		{
			gameStarted = false;
			gameFinished = false;
			gameTimeKeeper.ResetTimer();

			SetSpawnPointToLevelStart();
			DoResetLevel();
		}


		// DoRespawn already set WillSpawn, so gameStatePrevious here is the state before the
		// respawn request. LevelReady or NoGame gives SpawningForStart, as right after loading;
		// otherwise a total reset gives SpawningForRestart and a checkpoint respawn gives
		// SpawningForReset.
		if (gameStatePrevious == GameState.LevelReady || gameStatePrevious == GameState.NoGame)			
			SetGameState(GameState.SpawningForStart);
		else if (doTotalReset == true)
			SetGameState(GameState.SpawningForRestart);
		else
			SetGameState(GameState.SpawningForReset);


		orbitCamera.CustomBehaviourWatchSpawnPoint();
		
		ballGiro.Hide();
		FireWillRespawnEvent();


		// Without a user interface the ball appears at once, unless a WillRespawnEvent handler
		// called CancelRespawn and set CanceledSpawn.
		if (UserInterface.GetInstance() == null  &&  gameState != GameState.CanceledSpawn)
		{
			DoContinueRespawn();
		}
	}
	
	void DoCancelRespawn()
	{
		DoPause(GameState.CanceledSpawn);
	}
	
	/// <summary>
	/// After a cancel, DoPause stored the Spawning state as gameStatePrevious. Unpausing restores
	/// it, so the check below still tells a start or restart from a reset.
	/// </summary>
	void DoContinueRespawn()
	{
		if (gameState == GameState.CanceledSpawn)
			DoUnpause();
		
		// The scale returned by the giro's Appear call is handed to the ball reset.
		float ballDisplayScale = ballGiro.Appear();		
		ball.Reset(ballDisplayScale);

		orbitCamera.CustomBehaviourEndAll();



		if (gameState == GameState.SpawningForStart || gameState == GameState.SpawningForRestart)
			SetGameState(GameState.ReadyToStart);
		else
			SetGameState(GameState.ReadyToContinue);
	}
	
	void DoPause(GameState pauseState = GameState.Paused)
	{
		Time.timeScale = 0;
		// fixedDeltaTime follows timeScale, giving 0 while paused and 0.02 after DoUnpause.
		Time.fixedDeltaTime = Time.timeScale * 0.02f;
	    // The run timer is stopped only while a run is under way, between the first move and the
	    // finish.
	    if (gameStarted && !gameFinished)
	    {
            gameTimeKeeper.StopTimer();
	    }

		EventManager.GameFreeze();
		
		SetGameState(pauseState);
	}
	
	void DoUnpause(bool restorePreviousState = true)
	{
		Time.timeScale = 1;
		Time.fixedDeltaTime = Time.timeScale * 0.02f;
        if (gameStarted && !gameFinished)
        {
			gameTimeKeeper.StartTimer();
        }

		EventManager.GameUnfreeze();
		
		// With restorePreviousState the state returns to what it was before the pause. With false
		// the state is left as is, and only time scale and freeze are undone.
		if (restorePreviousState == true)
			SetGameState(gameStatePrevious);
	}

	/// <summary>
	/// Respawns automatically after a death only when no Economy instance exists; otherwise this
	/// handler only raises WillDieEvent.
	/// </summary>
	private void OnBallWillDie()
	{
		FireWillDieEvent();
		
        if (Economy.hasInstance == false)
            DoRespawn();
	}
	
	/// <summary>
	/// Called on each BallFirstMoveEvent. The timer start and GameStartEvent happen once per run,
	/// while Playing is set every time.
	/// </summary>
	private void OnGameStart()
	{
        if (gameStarted == false)
        {
            gameStarted = true;
            gameTimeKeeper.StartTimer();
			FireGameStartEvent();
        }
		SetGameState(GameState.Playing);
	}

	/// <summary>
	/// Stops the timer and raises GameWillFinishEvent only once per run, then sets Finished on
	/// every call.
	/// </summary>
	private void OnGameFinish(GameObject levelEnd)
	{
        if (gameFinished == false)
        {
            gameFinished = true;
            gameTimeKeeper.StopTimer();
			FireGameWillFinishEvent();
        }
		SetGameState(GameState.Finished);
	}



	GameObject GetStartObject(GameObject level)
	{
		if (level == null)
			return null;

		// Transform.Find with a plain name searches direct children only; a level with neither
		// "Level Start" nor "Level Start Old" yields null.
		Transform startTransform = level.transform.Find("Level Start");

		if (startTransform == null)
		{
			// Transitional
			startTransform = level.transform.Find("Level Start Old");
		}

		if (startTransform != null)
			return startTransform.gameObject;
		else
			return null;
	}

	GameObject GetFinishObject(GameObject level)
	{
		if (level == null)
			return null;

		Transform finishTransform = level.transform.Find("Level Finish");

		if (finishTransform != null)
			return finishTransform.gameObject;
		else
			return null;
	}

	/// <summary>
	/// With no start object the spawn goes to the world origin with no rotation. Otherwise it is
	/// placed above the start object along its own up axis, through its full transform, and takes
	/// its rotation.
	/// </summary>
	void SetSpawnPointToLevelStart()
	{
		if (levelCurrentStart == null)
		{
			SpawnPoint.SetPosition(Vector3.zero, true);
			SpawnPoint.SetRotation(Quaternion.identity);
		}
		else
		{
			SpawnPoint.SetPosition(levelCurrentStart.transform.TransformPoint(Vector3.up * 0.5415f), true);

			// For the "Level Start Old" object, the first position is replaced by one using the
			// larger 0.75 offset.
			if (levelCurrentStart.name == "Level Start Old")
			{
				SpawnPoint.SetPosition(levelCurrentStart.transform.TransformPoint(Vector3.up * 0.75f), true);
			}

			SpawnPoint.SetRotation(levelCurrentStart.transform.rotation);
		}
	}
}
