/*
 * Runs the game's single UI canvas. It switches between the level-select menu and the in-game
 * display, and runs the coroutines that fade to black to load or unload a level. It also reacts to
 * static Game and Economy events such as death, respawn, finish, ads and purchases. Menu dialogs
 * form a stack in currentModalDialogs, with one shared outside-tap closer moved behind the top
 * one. Input goes through the static touchActive flag, which is cleared around fades, ads and
 * purchases. Snapshots taken at level start are compared on exit to choose the point and
 * arena-unlock animations and whether an ad may follow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;

/// <summary>
/// Found through GetInstance. Start subscribes the event handlers and OnDestroy removes them; the
/// remaining public methods are entry points for other components.
/// </summary>
public class UserInterface : MonoBehaviour {

    /// <summary>
    /// Filled lazily, and only by GetInstance. The touchActive setter reads this field directly, so
    /// until GetInstance has run once, setting touchActive stores the flag without touching the
    /// EventSystem.
    /// </summary>
    private static UserInterface instance = null;
    private static GameObject parentObject;
    /// <summary>
    /// Set by TouchCatch and cleared by FinishRespawn once a respawn completes.
    /// </summary>
    public static bool touchCatched = false;     

    public new Camera camera;               // local reference to scene camera
    public UnityEngine.EventSystems.EventSystem eventSystem;

    public ScrollLevels scrollLevels;

    /// <summary>
    /// Used as a stack: the last entry is the dialog on top. Escape, the outside closer and
    /// CloseModalDialog always remove from the end.
    /// </summary>
    private List<GenericDialog> currentModalDialogs;

    public Image topLine; 
    public Image background; 
    public Image blackScreen; 
    public Image loadingImage;
    public Image dialogsTouchCatcher; 
    public Button outsideCloserDialogs;
    public Button outsideCloserInGame;

    public Button buttonSound; 
    public Button buttonMusic; 
    public Button buttonMenu; 
    public Button buttonPause; 
    public Button buttonReset; 
    public Button buttonShop; 
    public Button buttonRestorePurchases;
    public ButtonNotifications buttonNotifications;
    public DialogNotifications dialogNotifications;    
    public Button buttonHelp;
    public DialogHelp dialogHelp;
    public DialogCrossPromo dialogCrossPromo;
    public DisplayAllWildcards displayAllWildcards;
    public DisplayAllLives displayAllLives;
    public DisplayAllPoints displayAllPoints;
    public DisplayGameBestTime displayGameBestTime;
    public DisplayGameTime displayGameTime;
    public DisplayGamePoints displayGamePoints;
    public DisplayWildcardGame displayWildcardGame;
    public DialogPause dialogPause;
    public DialogNoLives dialogNoLives;
    public DialogNoLivesWildcard dialogNoLivesWildcard;
    public DialogLowLives dialogLowLives;
    public BubbleWildcards bubbleWildcards;
    public BubbleLives bubbleLives; 
    public BubblePoints bubblePoints; 
    public DialogLockedArena dialogLockedArena;
    public DialogLockedLevel dialogLockedLevel;
    public DialogPlayPoints dialogPlayPoints;
    public DialogPlayRecord dialogPlayRecord;
    public GenericDialog dialogNoWildcards;
    public GenericDialog dialogGameAlreadyWildcard;
    public DialogPlayWildcardActivate dialogPlayWildcardActivate;
    public DialogFinish dialogFinish;
    public DialogFinish5Points dialogFinish5Points;
    public DialogShop dialogShop;
    public DialogDataUpdated dialogDataUpdated;
    public DialogWildcardAwarded dialogWildcardAwarded;
    public Text labelCheckpoint;

    /// <summary>
    /// Counts entries into GameState.ReadyToStart (see OnGameStateChanged). StartLevelCO resets it
    /// to 0 for each new level.
    /// </summary>
    private int gameStartsCount;
    /// <summary>
    /// Remembers the product passed to DoPurchase so OnPurchaseFinished can tell an Unlock purchase
    /// apart. DoAfterPurchase resets it to None.
    /// </summary>
    private IAPManager.ProductIds purchaseProductType;

    private Tweener tweenFadeTopMenu = null;
    private Tweener tweenFadeBlackScreen = null;
    /// <summary>
    /// Current top-menu alpha, written by SetTopMenuAlpha on every tween step. FadeTopMenu reads it
    /// to size the next fade from where the last one stopped.
    /// </summary>
    private float alphaTopMenu = 1f;    

    /// <summary>
    /// Static, so the flag survives between calls. The public touchActive property also mirrors it
    /// into the EventSystem.
    /// </summary>
    private static bool m_touchActive = true;    
    /// <summary>
    /// Zeroed in StartLevelCO and incremented by each OnRestartGame, so it counts restarts of the
    /// current level.
    /// </summary>
    private int levelRestartCount;    
    /// <summary>
    /// Set when ExitCo shows the low-lives dialog and cleared by OnLivesChanged once lives rise
    /// above the threshold. The dialog therefore appears once per drop into low lives.
    /// </summary>
    private bool shownLowLivesDialog;

    public static new UserInterface GetInstance()
    {
        // Unity's overloaded bool test treats a destroyed component as missing, so the lookup runs
        // again after the UI object is destroyed. The result is null when no "UI" object or no
        // UserInterface on it exists.
        if (!instance) 
        {
            parentObject = GameObject.Find("UI");    // find parent in scene
            if (parentObject != null)
                instance = parentObject.GetComponent<UserInterface>();
        }                
        return instance;
    }

    /// <summary>
    /// Toggling the EventSystem blocks or restores all UI input at once. The static flag keeps its
    /// value even while no instance is known.
    /// </summary>
    public static bool touchActive
    { 
	    get 
	    {
		    return m_touchActive;
	    } 
	    set 
	    {
		    m_touchActive = value;
            // Skipped while the instance has not been looked up yet; the flag alone is stored.
            if (instance)
                instance.eventSystem.enabled = value;
	    }
    }

    /// <summary>
    /// Every subscription here is matched by a removal in OnDestroy. This keeps the static events
    /// from holding this destroyed component and calling into it.
    /// </summary>
    private void Start()
    {        
        currentModalDialogs = new List<GenericDialog>();
        Game.WillDieEvent += OnWillDie;
        Game.WillRespawnEvent += OnWillRespawn;
        Game.GameWillFinishEvent += OnGameWillFinish;
        Game.GameFinishEvent += OnGameFinish;
        Game.GameStateChangedEvent += OnGameStateChanged;
        Economy.FinishedWatchingAdEvent += OnAdFinished;
        Economy.FinishedWatchingRewardedAdEvent += OnRewardedAdFinished;
        Economy.RestorePurchasesFinishedEvent += OnRestorePurchaseFinished;
        Economy.PurchaseFinishedEvent += OnPurchaseFinished;
        Economy.LivesChangedEvent += OnLivesChanged;
        Game.CheckpointActivatedEvent += OnCheckpointActivated;

        // Scroll events
        ScrollRectController.ScrollArrivedEvent += OnScrollingFinish;
        // Drag end and arrival both route to the same handler.
        ScrollRectController.ScrollDragEndEvent += OnScrollingFinish;
    }

    /// <summary>
    /// Mirrors the list in Start; any event added there must also be removed here.
    /// </summary>
    void OnDestroy()
    {
        Game.WillDieEvent -= OnWillDie;
        Game.WillRespawnEvent -= OnWillRespawn;
        Game.GameWillFinishEvent -= OnGameWillFinish;
        Game.GameFinishEvent -= OnGameFinish;
        Game.GameStateChangedEvent -= OnGameStateChanged;
        Economy.FinishedWatchingAdEvent -= OnAdFinished;
        Economy.FinishedWatchingRewardedAdEvent -= OnRewardedAdFinished;
        Economy.RestorePurchasesFinishedEvent -= OnRestorePurchaseFinished;
        Economy.PurchaseFinishedEvent -= OnPurchaseFinished;
        Economy.LivesChangedEvent -= OnLivesChanged;
        Game.CheckpointActivatedEvent -= OnCheckpointActivated;
        ScrollRectController.ScrollArrivedEvent -= OnScrollingFinish;
        ScrollRectController.ScrollDragEndEvent -= OnScrollingFinish;
    }

    void Update()
    {
        // Escape is also what Unity reports for the Android back key. The action depends on app
        // state, and nothing happens while appState is loading.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            //check if we have any pop up windows that we can close first
            if (Globals.appState == AppState.menu)
            {
                // In the menu, the back key first pops the top modal dialog. It quits only when
                // the stack is empty.
                if (currentModalDialogs.Count > 0)
                {
                    // Returns without closing if the top dialog reports isBusy, so the key press
                    // is ignored in that case.
                    CloseModalDialog();
                }
                else
                {
                    Application.Quit();
                }
            }
            else if (Globals.appState == AppState.game)
            {
                // During play or either ready state, the back key pauses the game; when already
                // paused, it closes the pause dialog. Other states such as dying or finished
                // ignore it.
                if (Game.gameState == GameState.Playing || Game.gameState == GameState.ReadyToStart || Game.gameState == GameState.ReadyToContinue)
                {
                    OnButtonPause();
                }
                else if (Game.gameState == GameState.Paused)
                {
                    dialogPause.CloseDialog();
                }
            }
        }
    }
        

    /// <summary>
    /// Puts the UI into menu layout: it shows the top-bar displays and buttons, hides the in-game
    /// time and points, refreshes the audio icons and lets the counters follow Economy.
    /// </summary>
    public void Init()
    {
        displayAllPoints.gameObject.SetActive(true);
        displayAllLives.gameObject.SetActive(true);
        displayAllWildcards.gameObject.SetActive(true);
        buttonShop.gameObject.SetActive(true);
        buttonRestorePurchases.gameObject.SetActive(true);
        displayGameTime.Hide();
        displayGameBestTime.Hide();
        displayGamePoints.Hide();
        buttonHelp.gameObject.SetActive(true);
        buttonSound.gameObject.SetActive(true);
        buttonMusic.gameObject.SetActive(true);
        UpdateImageButtonMusic(buttonMusic);
        UpdateImageButtonSound(buttonSound);  
        SyncDisplays(true);

        // Scroll to current level
        int arena = 0;
        int level = 0;
        // GetHighlightLevel reports -1 for either value when there is no level to highlight. In
        // that case the scroll position is left alone.
        scrollLevels.GetHighlightLevel(out arena, out level);
        if (arena != -1 && level != -1)
        {
            // Arena indices come straight from GetHighlightLevel, so the arena holding the
            // highlighted level is brought into view.
            scrollLevels.scrollController.ScrollHorizontalToChild(scrollLevels.arenas[arena].rectTransform, false);
        }
    }

    /// <summary>
    /// Runs once loading has finished. Only one modal dialog should appear first, so the
    /// data-updated dialog takes priority over the level highlight and the help dialog.
    /// </summary>
    public void DoAfterLoadingFinished()
    {
        // may open a data updated modal dialog if the event was triggered
        bool openedDialog = false;
        if (Economy.gameDataUpdated)
        {
            // Bonus points need the dialog to tell the player. Without any, the new settings are
            // applied and saved silently.
            if (Economy.totalBonusPoints > 0)
            {
                openedDialog = true;
                OpenModalDialog(dialogDataUpdated);
            }
            else
            {
                Economy.ApplyNewSettings();
                Economy.Save();
            }
        }

        // start highlight only if no modal dialog opened
        if (!openedDialog)
        {
            // OpenModalDialog stops the highlight again, so when help is shown right after this,
            // the highlight stays stopped until that dialog closes.
            scrollLevels.StartHighlightNextLevel();

            // open dialog help if it hasn't been seen
            if (!DialogHelp.WasViewed())
                OpenModalDialog(dialogHelp);
        }

        
        Economy.RefreshActiveNotifications();
        buttonNotifications.RefreshBadge(); 
    }

    public void OnGameStateChanged()
    {
        // Each respawn that reaches ReadyToStart adds one, so after a level start and two deaths
        // the count is 3.
        if (Game.gameState == GameState.ReadyToStart)
        {
            gameStartsCount++;
        }
    }

    // called from Game.cs
    public void OnWillDie()
    {        
        // Input stays off through the fade to black. FinishRespawn or the no-lives branch of
        // OnWillRespawn turns it back on.
        touchActive = false;
        FadeBlackScreen(1f, 0.5f);
        // The 0.5 passed here equals the fade length above, so the respawn request and the fade
        // share one timing.
        Game.Respawn(false, 0.5f);
    }

    /// <summary>
    /// Called after an interstitial ad. When a level is still loaded, OnWillRespawn runs again to
    /// continue the canceled respawn or to show the no-lives dialog.
    /// </summary>
    private void OnAdFinished()
    {
        if (Game.gameState != GameState.NoGame)
            OnWillRespawn();

        touchActive = true;
        Audio.StartMusic(MusicMode.unknown, 2f);
    }

    /// <summary>
    /// The success flag is not used; only input and music are restored.
    /// </summary>
    private void OnRewardedAdFinished(bool succes)
    {
        touchActive = true;
        Audio.StartMusic(MusicMode.unknown, 2f);
    }

    private void OnLivesChanged(int deltaLives)
    {
        // Re-arms the low-lives dialog in ExitCo once lives climb back above
        // EconomySettings.lowLivesAmount.
        if (shownLowLivesDialog && Economy.lives > EconomySettings.lowLivesAmount)
        {
            shownLowLivesDialog = false;
        }
    }

    /// <summary>
    /// The product type must be stored before PurchaseProduct is called, because OnPurchaseFinished
    /// reads it to decide whether to close the unlock dialog.
    /// </summary>
    public void DoPurchase(IAPManager.ProductIds productType)
    {
        DoBeforePurchase();
        purchaseProductType = productType;
        Economy.PurchaseProduct(purchaseProductType);
    }

    /// <summary>
    /// Same preparation as DoBeforePurchase: the counters are frozen, input is off and the loading
    /// overlay is shown until OnRestorePurchaseFinished runs.
    /// </summary>
    public void DoPurchaseRestore()
    {
        SyncDisplays(false);
        touchActive = false;
        ShowLoading(0f);
        Economy.RestorePurchases();
    }
    
    /// <summary>
    /// The success flag is not checked; the UI winds down the same way after success or failure.
    /// </summary>
    private void OnPurchaseFinished(bool succes)
    {
        // An Unlock purchase is made from a modal dialog, which is popped here before any
        // animation.
        if (purchaseProductType == IAPManager.ProductIds.Unlock)
            CloseModalDialog(true);

        // Unlock animations are only played in the menu and only if none are already running.
        // Otherwise the purchase wraps up at once through DoAfterPurchase.
        if (Globals.appState == AppState.menu && HavePurchaseFinishAnimations() && !isAnimating)
        {
            StartCoroutine(PurchaseFinishAnimations());
        }
        else
        {
            DoAfterPurchase();
        }
    }

    private void OnRestorePurchaseFinished(bool succes)
    {        
        DoAfterPurchase();
    }

    /// <summary>
    /// True when arenas were bought but at least one arena from index 1 on still shows its locked
    /// look. Index 0 is skipped because numbered arenas start at 1; ExitCo uses slot 0 for levels
    /// outside Normal modes.
    /// </summary>
    private bool HavePurchaseFinishAnimations()
    {
        if (Economy.arenasPurchased)
        {
            for (int i = 1; i < scrollLevels.arenas.Length; i++)
            {
                if (scrollLevels.arenas[i].lockedAspect)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// HideLoading runs first so the unlock animation is visible. ResetMenuAnimationsData clears
    /// animatePointsLevelNumber, so only arena unlocks are played.
    /// </summary>
    private IEnumerator PurchaseFinishAnimations()
    {
        HideLoading(0.2f);
        ResetMenuAnimationsData();

        if (Economy.arenasPurchased)
        {
            for (int i = 1; i < scrollLevels.arenas.Length; i++)
            {
                if (scrollLevels.arenas[i].lockedAspect)
                    animateUnlockArenas.Add(i);
            }
        }
        // MenuAnimations sets isAnimating before its first yield, so the wait loop below already
        // sees true. If the list is empty, DoMenuAnimations returns and the loop exits at once.
        DoMenuAnimations();

        yield return null;
        while (isAnimating)
        {
            yield return null;
        }
        yield return null;
        // Runs only after every unlock has finished, so the arenas take their final look before
        // input is restored.
        scrollLevels.UpdateAspect();
        DoAfterPurchase();
    }
    

    /// <summary>
    /// Counters stop following Economy so they don't jump mid-purchase. Input goes off and the
    /// overlay appears at once with a zero-length fade.
    /// </summary>
    private void DoBeforePurchase()
    {        
        SyncDisplays(false);
        touchActive = false;
        ShowLoading(0f);
    }

    /// <summary>
    /// Undoes DoBeforePurchase: it fades the overlay out over 0.2 s, resumes counter syncing,
    /// clears the stored product and restores input.
    /// </summary>
    private void DoAfterPurchase()
    {        
        HideLoading(0.2f);
        SyncDisplays(true);
        purchaseProductType = IAPManager.ProductIds.None;
        touchActive = true;
    }

    // called from Game.cs
    public void OnWillRespawn()
    {
        if (Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
        {
            if (Economy.lives > 0)
            {
                // Reset deaths and level restarts map to separate ad locations. Each branch needs
                // lives left and permission from Economy.CanShowAd.
                if (Game.gameState == GameState.SpawningForReset && Economy.CanShowAd(AdManager.AdLocationName.PlayerDeath))              
                {
                    Debug.Log("Respawn Canceled - showing PlayerDeath ad");
                    touchActive = false;
                    // The loading image covers the wait for the ad. FinishRespawn hides it again
                    // when the spawn was canceled.
                    loadingImage.gameObject.SetActive(true);
                    // CancelRespawn is skipped when the spawn is already canceled, so a second
                    // pass after an ad does not cancel twice.
                    if (Game.gameState != GameState.CanceledSpawn)
                        Game.CancelRespawn();            
                    Audio.StopMusic(2f);
                    Economy.ShowAd(AdManager.AdLocationName.PlayerDeath);
                    return;
                }
                else if (Game.gameState == GameState.SpawningForRestart && Economy.CanShowAd(AdManager.AdLocationName.LevelReset))                
                {
                    Debug.Log("Respawn Canceled - showing LevelReset ad");
                    touchActive = false;
                    loadingImage.gameObject.SetActive(true);
                    if (Game.gameState != GameState.CanceledSpawn)
                        Game.CancelRespawn();            
                    Audio.StopMusic(2f);
                    Economy.ShowAd(AdManager.AdLocationName.LevelReset);
                    return;
                }
            }
        }

        // Only plain Normal mode stops at zero lives; NormalWildcard continues to FinishRespawn
        // even with no lives.
        if (Economy.lives == 0 && Game.currentGameMode == GameMode.Normal)
        {            
            Debug.Log("Respawn Canceled - showing no lives dialog");

            // Input comes back so the player can use the no-lives dialog. The black screen fades
            // away to reveal it.
            touchActive = true;
            loadingImage.gameObject.SetActive(false);
            FadeBlackScreenDelayed(0f, 0.3f);
            if (Game.gameState != GameState.CanceledSpawn)
                Game.CancelRespawn();

            // Offers the wildcard variant of the dialog only when the player has wildcards to
            // spend.
            if (Economy.wildcards > 0)
                dialogNoLivesWildcard.FadeIn(true);
            else
                dialogNoLives.FadeIn(true);
        }
        else
        {            
            FinishRespawn();
        }
    }

    /// <summary>
    /// Completes a respawn that OnWillRespawn let through or that a dialog resumes. It clears any
    /// leftover touch catch and fades the black screen out after a frame.
    /// </summary>
    public void FinishRespawn()
    {
        // Only a canceled spawn had the loading image turned on, by the ad branch of
        // OnWillRespawn.
        if (Game.gameState == GameState.CanceledSpawn)
            loadingImage.gameObject.SetActive(false);

        Game.ContinueRespawn();
        touchActive = true;

        if (touchCatched)
            touchCatched = false;

        FadeBlackScreenDelayed(0f, 0.3f);
    }

    // called from Game.cs
    private void OnGameWillFinish()
    {
        // Freezes input and the counters before the finish dialog, so rewards can be shown before
        // the totals update.
        touchActive = false;
        SyncDisplays(false);
    }

    private void OnGameFinish()
    {
        // Tutorial and other modes get no finish dialog here.
        if (Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
            dialogFinish.FadeIn(true);
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and false when it returns.
    /// The game is paused, the reason is logged for analytics, and the menu highlight is stopped,
    /// then restarted on return.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // open pause dialog
            if (Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
            {
                // ReadyToStart is left out here, unlike the Escape handler. A game that is dying
                // is also left alone.
                if (Game.gameState == GameState.Playing || Game.gameState == GameState.ReadyToContinue)
                {
                    if (!Game.dying)
                    {
                        Game.Pause();
                        // Show is used instead of FadeIn, so the dialog is already up when the app
                        // returns.
                        dialogPause.Show();
                    }
                }
            }

            // log analytics data regarding the current level or the reason in the menu
            if (Globals.appBackgroundReason == AppBackgroundReason.FromApp || Globals.appBackgroundReason == AppBackgroundReason.Ad)
            {
                string quitSituation = string.Empty;
                if (Globals.appState == AppState.game)
                {
                    // Builds strings such as "level 007:on air" or "menu:locked arena". The level
                    // number is padded to three digits.
                    quitSituation = "level " + Game.currentLevelNumber.ToString("000") + ":";                     
                    if (Globals.appBackgroundReason == AppBackgroundReason.Ad)
                    {
                        quitSituation += "ad";
                    } 
                    else if (Game.gameState == GameState.ReadyToStart)
                    {
                        quitSituation += "start";
                    }
                    else if (Game.gameState == GameState.Finished)
                    {
                        quitSituation += "finish";
                    }
                    else if (Game.ballAirborne)
                    {
                        quitSituation += "on air";
                    }
                    else
                    {
                        quitSituation += "on floor";
                    }
                }
                else // menu
                {
                    quitSituation = "menu:";

                    if (Globals.appBackgroundReason == AppBackgroundReason.Ad)
                    {
                        quitSituation += "ad";
                    } 
                    else if (bubbleLives.alpha > 0.1f)
                    {
                        quitSituation += "lives";
                    }
                    else if (dialogLockedArena.alpha > 0.1f)
                    {
                        quitSituation += "locked arena";
                    }
                    else
                    {
                        quitSituation += "normal";
                    }
                }

                CustomAnalytics.LogUIEvent("Quit from", quitSituation);
            }

            // stop scroll highlight
            if (Globals.appState == AppState.menu && currentModalDialogs.Count == 0 && highlightSequence != null)
                scrollLevels.StopHighlightNextLevel();
        }
		
		// On return to the menu with no dialog open, the badge is refreshed and the highlight
		// restarts, unless a highlight sequence is still running.
		if (!paused && Globals.appState == AppState.menu && currentModalDialogs.Count == 0)
		{
			buttonNotifications.RefreshBadge(0.3f);
			
            if (highlightSequence == null)
                scrollLevels.StartHighlightNextLevel();
        }
    }

    public void OnButtonSound(Button button)
    {
        // The toggle happens before the click is played, so the click follows the new sound
        // setting.
        Audio.ToggleSound();
        UpdateImageButtonSound(button);
        Audio.PlaySoundButton();
    }

    public void OnButtonMusic(Button button)
    {
        // Here the click plays before the toggle, the reverse of OnButtonSound.
        Audio.PlaySoundButton();
        Audio.ToggleMusic();
        UpdateImageButtonMusic(button);        
    }

    public void OnButtonPause()
    {
        // Ignored while Game.dying is set, for example during OnResetGame's fade.
        if (!Game.dying)
        {
            Audio.PlaySoundButton();
            Game.Pause();
            dialogPause.FadeIn(true);            
        }
    }

    public void OnButtonMenu()
    {
        Audio.PlaySoundButton();
        ExitLevel();        
    }

    /// <summary>
    /// Ignored while dying so a second tap can't start another reset during the fade.
    /// </summary>
    public void OnButtonReset()
    {
        if (!Game.dying)
        {
            Audio.PlaySoundButton();
            CustomAnalytics.LogUIEvent("Game", "Respawn");
            OnResetGame();
        }
    }

    /// <summary>
    /// Pops only the top dialog and restarts the level highlight if the stack becomes empty.
    /// </summary>
    public void OnButtonDialogsOutsideCloser()
    {
        CloseModalDialog(true);
    }

    public void OnButtonRestorePurchases()
    {
        Audio.PlaySoundButton();
        CustomAnalytics.LogUIEvent("Menu", "Restore Purchases");
        DoPurchaseRestore();
    }

    public void OnButtonShop()
    {
        Audio.PlaySoundButton();
        OpenModalDialog(dialogShop);
    }

    public void OnDisplayWildcards()
    {
        Audio.PlaySoundButton();
        OpenModalDialog(bubbleWildcards);
    }

    public void OnDisplayLives()
    {
        Audio.PlaySoundButton();
        OpenModalDialog(bubbleLives);
    }

    public void OnDisplayPoints()
    {
        Audio.PlaySoundButton();
        OpenModalDialog(bubblePoints);
    }

    /// <summary>
    /// Opens the dialog that fits a tapped level. Checks run in order: arena locked by points, then
    /// level locked by progress, then record or points play dialog. Only Normal mode is handled,
    /// and the click is played even for invalid taps.
    /// </summary>
    public void OnLevelTap(int levelNumber, GameMode gameMode)
    {
        Audio.PlaySoundButton();

        if (levelNumber <= 0)
            return;

        if (gameMode == GameMode.Normal)
        {
            // Six levels per arena, numbered from 1: level 6 gives (5/6)+1 = 1, and level 7 gives
            // (6/6)+1 = 2.
            int arena = (levelNumber - 1) / 6 + 1;
            bool lockedArena = Economy.totalPoints < EconomySettings.GetUnlockPointsForArena(arena);
            // Buying arenas overrides the point threshold, and it also skips the per-level lock
            // below.
            if (Economy.arenasPurchased)
                lockedArena = false;
            if (lockedArena)
            {
                dialogLockedArena.arenaNumber = arena;
                OpenModalDialog(dialogLockedArena);
            }
            else
            {
                bool lockedLevel = false;
                // Level 1 is never locked. With highest finished level 4, level 5 opens (5 ≤ 4+1)
                // but level 6 shows the locked-level dialog.
                if (levelNumber > 1 && !Economy.arenasPurchased)
                {
                    if (levelNumber > Economy.GetHighestFinishedLevel(false) + 1)
                        lockedLevel = true;
                }

                if (lockedLevel)
                {
                    dialogLockedLevel.levelNumber = levelNumber;
                    OpenModalDialog(dialogLockedLevel);
                }
                else
                {
                    Economy.LevelData levelData = Economy.GetLevelData(levelNumber);
                    // A level already at maximum points offers a record run; any other score
                    // offers a points run.
                    if (levelData.currentPoints == EconomySettings.MAX_POINTS)
                    {
                        dialogPlayRecord.levelNumber = levelNumber;
                        OpenModalDialog(dialogPlayRecord);
                    }
                    else
                    {
                        dialogPlayPoints.levelNumber = levelNumber;
                        OpenModalDialog(dialogPlayPoints);
                    }                    
                }
            }
        }
    }

    public void OnButtonNotifications()
    {
        OpenModalDialog(dialogNotifications);
    }

    public void OnButtonHelp()
    {
        CustomAnalytics.LogUIEvent("Help", "Help Button");
        OpenModalDialog(dialogHelp);
    }

    private void OnScrollingFinish()
    {
    }

    /// <summary>
    /// Shows the in-game dim layer at the given alpha. With a callback the layer becomes a
    /// clickable button; without one it only dims and listeners are cleared. Listeners added here
    /// stay until HideInGameDarken or a call without a callback. ExitCo later reads this alpha to
    /// start its black screen from the same darkness.
    /// </summary>
    public void ShowInGameDarken(UnityEngine.Events.UnityAction call = null, float alpha = 0.5f)
    {
        outsideCloserInGame.gameObject.SetActive(true);
        outsideCloserInGame.image.color = outsideCloserInGame.image.color.SetAlpha(alpha);

        if (call != null)
        {
            outsideCloserInGame.enabled = true;
            outsideCloserInGame.onClick.AddListener(call);
        }
        else
        {
            outsideCloserInGame.enabled = false;
            outsideCloserInGame.onClick.RemoveAllListeners();
        }
    }

    public void HideInGameDarken()
    {
        outsideCloserInGame.enabled = false;
        outsideCloserInGame.onClick.RemoveAllListeners();
        outsideCloserInGame.gameObject.SetActive(false);
    }

    /// <summary>
    /// false freezes the three totals so they can be animated or kept steady; true makes them
    /// follow Economy again.
    /// </summary>
    public void SyncDisplays(bool state = true)
    {
        displayAllPoints.SetSyncWithEconomy(state);
        displayAllLives.SetSyncWithEconomy(state);
        displayAllWildcards.SetSyncWithEconomy(state);
    }

    /// <summary>
    /// Refreshes the three totals from Economy once, without changing their sync mode.
    /// </summary>
    public void SyncDisplaysOnce()
    {
        displayAllPoints.SyncWithEconomyOnce();
        displayAllLives.SyncWithEconomyOnce();
        displayAllWildcards.SyncWithEconomyOnce();
    }

    public void UpdateImageButtonSound(Button button)
    {
        // The icon is the button's first child. When that child has no Image, the sprite stays as
        // it is.
        Image image = button.transform.GetChild(0).GetComponent<Image>();
        if (image != null)
        {
            if (Audio.isEnabledSound)           
                image.sprite = SpriteManager.GetInstance().spriteSoundOn;            
            else
                image.sprite = SpriteManager.GetInstance().spriteSoundOff;            
        }
    }

    public void UpdateImageButtonMusic(Button button)
    {
        Image image = button.transform.GetChild(0).GetComponent<Image>();
        if (image != null)
        {
            if (Audio.isEnabledMusic)
                image.sprite = SpriteManager.GetInstance().spriteMusicOn;
            else
                image.sprite = SpriteManager.GetInstance().spriteMusicOff;
        }
    }

    private void FadeInTopMenu()
    {
        SetTopMenuInteractable(true);
        FadeTopMenu(1f, 5f);                
    }

    private void FadeOutTopMenu()
    {
        SetTopMenuInteractable(false);
        FadeTopMenu(0f, 5f);
    }

    /// <summary>
    /// The duration comes from distance and speed: with speed 5, a fade from 1 to 0 takes 0.2 s and
    /// one from 0.4 to 0 takes 0.08 s. With zero distance the alpha is set directly.
    /// </summary>
    private void FadeTopMenu(float alpha, float speed = 1f)
    {
        float duration = Mathf.Abs(alpha - alphaTopMenu) / speed;
        if (duration == 0f)
        {
            SetTopMenuAlpha(alpha);
        }
        else
        {
            StopFadeTopMenu();
            // The running fade is killed first so two tweens never write the alpha at once. The
            // OnComplete sets the exact target at the end.
            tweenFadeTopMenu = DOTween.To(SetTopMenuAlpha, alphaTopMenu, alpha, duration).SetEase(Ease.Linear).OnComplete(() =>
            {
                SetTopMenuAlpha(alpha);
            });
        }
    }

    private void StopFadeTopMenu()
    {
        if (tweenFadeTopMenu != null)
        {
            tweenFadeTopMenu.Kill(false);
            tweenFadeTopMenu = null;
        }
    }

    /// <summary>
    /// Called on every tween step. It stores the alpha in alphaTopMenu, clears scaleWithAlpha on
    /// the three displays and notifications, then applies the alpha; each button fades through its
    /// CanvasGroup.
    /// </summary>
    private void SetTopMenuAlpha(float alpha)
    {
        alphaTopMenu = alpha;

        displayAllPoints.scaleWithAlpha = false;
        displayAllLives.scaleWithAlpha = false;
        displayAllWildcards.scaleWithAlpha = false;
        buttonNotifications.scaleWithAlpha = false;

        displayAllPoints.SetAlpha(alpha);
        displayAllLives.SetAlpha(alpha);
        displayAllWildcards.SetAlpha(alpha);
        buttonMusic.GetComponent<CanvasGroup>().alpha = alpha;
        buttonSound.GetComponent<CanvasGroup>().alpha = alpha;
        buttonShop.GetComponent<CanvasGroup>().alpha = alpha;
        buttonRestorePurchases.GetComponent<CanvasGroup>().alpha = alpha;
        buttonHelp.GetComponent<CanvasGroup>().alpha = alpha;
        buttonNotifications.SetAlpha(alpha);
    }

    /// <summary>
    /// Paired with the fade helpers so the top menu can't be tapped while it is faded out.
    /// </summary>
    private void SetTopMenuInteractable(bool interactable)
    {
        displayAllPoints.button.interactable = interactable;
        displayAllLives.button.interactable = interactable;
        displayAllWildcards.button.interactable = interactable;
        buttonMusic.interactable = interactable;
        buttonSound.interactable = interactable;
        buttonShop.interactable = interactable;
        buttonRestorePurchases.interactable = interactable;
        buttonHelp.interactable = interactable;
        buttonNotifications.button.interactable = interactable;
    }

    /// <summary>
    /// With zero duration the alpha applies at once. Otherwise it tweens linearly from the current
    /// color. Either way the image is disabled when the target alpha is 0, so a clear black screen
    /// does not draw or catch taps.
    /// </summary>
    public void FadeBlackScreen(float alpha, float duration)
    {
        if (duration == 0f)
        {
            StopFadeBlackScreen();
            Color color = blackScreen.color;
            color.a = alpha;
            blackScreen.color = color;
            blackScreen.enabled = alpha == 0f ? false : true;
            return;
        }

        // Kill(false) drops the old tween without completing it, so its OnComplete does not
        // disable the image midway through this new fade.
        StopFadeBlackScreen();
        // Enabled before tweening so a fade in from clear is visible from its first frame.
        blackScreen.enabled = true;
        Color colorEnd = blackScreen.color;
        colorEnd.a = alpha;
        tweenFadeBlackScreen = blackScreen.DOColor(colorEnd, duration).SetRelative(false).SetEase(Ease.Linear).OnComplete(() => {
            blackScreen.enabled = alpha == 0f ? false : true;
        });
    }

    private void FadeBlackScreenDelayed(float alpha, float duration, float delay = 0f)
    {
        StartCoroutine(FadeBlackScreenDelayedCo(alpha, duration, delay));
    }

    /// <summary>
    /// Waits the optional delay, then one frame, then the end of the next frame before fading.
    /// Callers use it right after respawn calls, so the fade begins after that frame has been
    /// drawn.
    /// </summary>
    private IEnumerator FadeBlackScreenDelayedCo(float alpha, float duration, float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        yield return null;
        yield return new WaitForEndOfFrame();
        FadeBlackScreen(alpha, duration);
    }

    public void StopFadeBlackScreen()
    {
        if (tweenFadeBlackScreen != null)
        {
            tweenFadeBlackScreen.Kill(false);
            tweenFadeBlackScreen = null;
        }
    }

    /// <summary>
    /// 0.8 alpha dims the screen behind the loading image without fully hiding it.
    /// </summary>
    public void ShowLoading(float fadeDuration = 0f)
    {
        FadeBlackScreen(0.8f, fadeDuration);
        loadingImage.gameObject.SetActive(true);
    }

    public void HideLoading(float fadeDuration = 0.2f)
    {
        FadeBlackScreen(0f, fadeDuration);
        loadingImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pops the top dialog unless it reports isBusy, then moves the shared outside closer to the
    /// next dialog or hides it. startHighlight resumes the level highlight only when the stack is
    /// left empty.
    /// </summary>
    public void CloseModalDialog(bool startHighlight = true)
    {        
        if (currentModalDialogs.Count > 0)
        {
            GenericDialog dialog = currentModalDialogs[currentModalDialogs.Count - 1];
            if (dialog.isBusy)
                return;

            dialog.FadeOut(true, 0.05f);
            currentModalDialogs.RemoveAt(currentModalDialogs.Count - 1);            
            if (currentModalDialogs.Count > 0)
            {
                dialog = currentModalDialogs[currentModalDialogs.Count - 1];
                // SetParent places the closer under the new top dialog's parent. Taking that
                // dialog's sibling index keeps the closer next to it, so a tap outside closes this
                // one next.
                outsideCloserDialogs.transform.SetParent(dialog.transform.parent);
                outsideCloserDialogs.transform.SetSiblingIndex(dialog.transform.GetSiblingIndex());
            }
            else
            {
                outsideCloserDialogs.gameObject.SetActive(false);
                if (startHighlight)
                {
                    scrollLevels.StartHighlightNextLevel();
                }
            }
        }
    }

    /// <summary>
    /// Pushes a dialog and seats the closer directly behind it. overCurrentDialog is not read.
    /// </summary>
    public void OpenModalDialog(GenericDialog dialog, bool overCurrentDialog = false)
    {
        // stop scroll highlight
        scrollLevels.StopHighlightNextLevel();

        currentModalDialogs.Add(dialog);
        outsideCloserDialogs.gameObject.SetActive(true);
        outsideCloserDialogs.transform.SetParent(dialog.transform.parent);
        // The closer first goes to index 0 so it sits before the dialog. Moving it to
        // dialogIndex-1 then puts it just under the dialog: siblings [C,a,D] become [a,C,D], and D
        // stays drawn on top.
        outsideCloserDialogs.transform.SetSiblingIndex(0);
        outsideCloserDialogs.transform.SetSiblingIndex(dialog.transform.GetSiblingIndex() - 1);

        dialog.FadeIn(true);
    }

    /// <summary>
    /// Game.dying is set here, so OnButtonPause, OnButtonReset and the app-pause handler ignore
    /// input while it stays true. The 0.25 s fade matches the value passed to Game.Respawn.
    /// </summary>
    public void OnResetGame()
    {
        touchActive = false;
        Game.touchActive = false;
        Game.dying = true;
        FadeBlackScreen(1f, 0.25f);
        Game.Respawn(false, 0.25f);
    }

    /// <summary>
    /// Restarts the current level. In Normal modes it re-snapshots level data as
    /// levelDataOnLevelStart and resets the time, points and best-time displays to match the
    /// level's state.
    /// </summary>
    public void OnRestartGame()
    {
        if (Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
        {
            Economy.LevelData levelData = Economy.GetLevelData(Game.currentLevelNumber);
            levelDataOnLevelStart = levelData.Copy();

            displayGameTime.Reset();
            displayGamePoints.Reset();
            displayGameBestTime.Reset();
            // At maximum points the best time is shown in place of points, the same choice
            // StartLevelCO makes.
            if (levelData.currentPoints == EconomySettings.MAX_POINTS)
            {
                displayGamePoints.Hide();
                displayGameBestTime.Show();
                displayGameBestTime.SetTime(levelData.record);
            }
            else
            {
                displayGameBestTime.Hide();
                displayGamePoints.Show();
            }
            displayWildcardGame.gameObject.SetActive(Game.currentGameMode == GameMode.NormalWildcard);
        }



        touchActive = false;
        SyncDisplays();

        FadeBlackScreen(1f, 0.25f);
        // The game is unpaused and the ball stopped before the respawn, since a restart can come
        // from the pause dialog.
        Game.Unpause();
        Game.StopBall();
        Game.Respawn(true, 0.25f);

        levelRestartCount++;
    }

    public void TouchCatch(bool catched)
    {
        touchCatched = catched;
    }

    /// <summary>
    /// Menu animation inputs. ExitCo and PurchaseFinishAnimations fill them, and MenuAnimations
    /// consumes them.
    /// </summary>
    [HideInInspector]
    public List<int> animateUnlockArenas;
    [HideInInspector]
    public int onLevelStartTotalPoints;
    [HideInInspector]
    public Economy.LevelData levelDataOnGameStart;
    [HideInInspector]
    public Economy.LevelData levelDataOnLevelStart;
    [HideInInspector]
    public Economy.TutorialLevelData tutorialDataOnGameStart;
    [HideInInspector]
    public Economy.TutorialLevelData tutorialDataOnLevelStart;
    [HideInInspector]
    public int animatePointsLevelNumber;
    [HideInInspector]
    public int animatePointsFrom;
    [HideInInspector]
    public int animatePointsTo;

    /// <summary>
    /// True while MenuAnimations runs. Purchase and exit coroutines poll it, and OnPurchaseFinished
    /// will not start a second run.
    /// </summary>
    public bool isAnimating = false;

    private Sequence highlightSequence = null;
    private RectTransform highlightRect;

    /// <summary>
    /// Clears the list and sets the points level to 0, which DoMenuAnimations reads as no points
    /// animation.
    /// </summary>
    private void ResetMenuAnimationsData()
    {
        animateUnlockArenas = new List<int>();
        animatePointsLevelNumber = 0;
    }

    public void DoMenuAnimations()
    {
        // Nothing to play, so isAnimating stays false and any waiting loop ends at once.
        if (animateUnlockArenas.Count == 0 && animatePointsLevelNumber == 0)
            return;

        StartCoroutine(MenuAnimations());
    }

    /// <summary>
    /// Plays points first, then arena unlocks in sequence. Each step polls scrollLevels until it is
    /// idle, and isAnimating wraps the whole run.
    /// </summary>
    private IEnumerator MenuAnimations()
    {
        isAnimating = true;

        // animate points
        if (animatePointsLevelNumber != 0)
        {
            scrollLevels.ShowLevelPoints(animatePointsLevelNumber, animatePointsFrom, animatePointsTo);
        }

        yield return null;
        while (scrollLevels.isAnimating)
        {
            yield return null;
        }

        // animate unlock
        if (animateUnlockArenas.Count > 0)
        {
            yield return new WaitForSeconds(0.3f);
            for (int i = 0; i < animateUnlockArenas.Count; i++)
            {
                // Only the first unlock gets true for both flags. Each unlock waits for the scroll
                // to settle before the next one starts.
                scrollLevels.ShowUnlockArena(animateUnlockArenas[i], i == 0, i == 0);
                yield return null;
                
                while (scrollLevels.scrollController.isScrolling)
                {
                    yield return null;
                }                
            }
            yield return null;

            while (scrollLevels.isAnimating)
            {
                yield return null;
            }
            yield return null;

            // show awarded wildcards dialog for unlock
            if (Economy.GetWildcardsForArenaUnlock() > 0)
                OpenModalDialog(dialogWildcardAwarded);
        }        

        isAnimating = false;        
    }

    /// <summary>
    /// Builds an endless loop: hold at scaleInit for 1 s, jump to scaleInit*scaleTo, then ease back
    /// over 0.5 s with OutCubic. With scaleInit 1 and scaleTo 1.2, the target pulses from 1.2 back
    /// to 1 every 1.5 s.
    /// </summary>
    public void StartHighlighting(RectTransform targetRect, float scaleTo, float scaleInit = 1f)
    {
        // Stopping first means only one target pulses at a time. The previous target is reset to
        // this call's scaleInit.
        StopHighlighting(scaleInit);

        highlightRect = targetRect;

        float stayShort = 0.5f;
        float stayLong = 1f;
        highlightRect.localScale = Vector3.one * scaleInit;
        highlightSequence = DOTween.Sequence();
        highlightSequence.AppendCallback(() => {
            highlightRect.localScale = Vector3.one * scaleInit;
        });
        highlightSequence.AppendInterval(stayLong);
        highlightSequence.AppendCallback(() =>
        {
            highlightRect.localScale = Vector3.one * scaleInit * scaleTo;
        });
        highlightSequence.Append(DOTween.To(SetHightlightScale, scaleInit * scaleTo, scaleInit, stayShort).SetEase(Ease.OutCubic));
        highlightSequence.AppendCallback(() =>
        {
            highlightRect.localScale = Vector3.one * scaleInit;
        });
        // -1 loops forever; only StopHighlighting ends it.
        highlightSequence.SetLoops(-1);
        highlightSequence.Play();
    }

    private void SetHightlightScale(float scale)
    {
        highlightRect.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// Kills the loop without completing it, then puts the last target back at scaleInit so it
    /// doesn't freeze mid-pulse.
    /// </summary>
    public void StopHighlighting(float scaleInit = 1f)
    {
        if (highlightSequence != null)
        {
            highlightSequence.Kill(false);            
            highlightSequence = null;
        }

        if (highlightRect != null)
        {
            highlightRect.localScale = Vector3.one * scaleInit;
            highlightRect = null;
        }
    }

    public bool IsHighlighting()
    {
        if (highlightSequence != null)
        {
            return true;
        }
        return false;
    }

    private void OnCheckpointActivated(int checkpointNumber)
    {
        ShowCheckpointLabel();
    }

    /// <summary>
    /// Runs three tweens in parallel. Scale grows 0.25 to 1 over 0.6 s, then the label is disabled.
    /// Alpha holds 0.3 s and fades out by 0.55 s. Position moves from y 300 to 400 over 0.6 s.
    /// </summary>
    public void ShowCheckpointLabel()
    {
        labelCheckpoint.gameObject.SetActive(true);
        labelCheckpoint.enabled = true;        
        labelCheckpoint.rectTransform.anchoredPosition = Vector2.up * 300f;
        labelCheckpoint.rectTransform.localScale = Vector3.one * 0.25f;        
        labelCheckpoint.color = labelCheckpoint.color.SetAlpha(1f);

        Sequence sequenceScale = DOTween.Sequence();
        Sequence sequenceAlpha = DOTween.Sequence();
        Sequence sequencePosition = DOTween.Sequence();         
        sequenceScale.Append(labelCheckpoint.rectTransform.DOScale(Vector3.one * 1f, 0.6f).SetEase(Ease.OutSine).OnComplete(()=>{
            labelCheckpoint.enabled = false;
        }));
        sequenceAlpha.AppendInterval(0.3f);
        sequenceAlpha.Append(labelCheckpoint.DOColor(labelCheckpoint.color.SetAlpha(0f), 0.25f).SetEase(Ease.OutSine));
        sequencePosition.Append(labelCheckpoint.rectTransform.DOAnchorPos(Vector2.up * 400f, 0.6f).SetEase(Ease.Linear));
        sequenceScale.SetAutoKill(true);
        sequenceAlpha.SetAutoKill(true);
        sequencePosition.SetAutoKill(true);
        sequenceScale.Play();
        sequenceAlpha.Play();
        sequencePosition.Play();
    }

    public void HideCheckpointLabel()
    {
    }

    #region Load level

    public void StartLevel(int levelNumber, GameMode gameMode)
    {
        StartCoroutine(StartLevelCO(levelNumber, gameMode));
    }

    public void ExitLevel(float delay = 0f, GenericDialog openAfter = null)
    {
        StartCoroutine(ExitCo(delay, openAfter));
    }

    /// <summary>
    /// Order matters: input off, fade to black, hide menu, take snapshots, load the prefab, show
    /// game displays, then respawn. Input comes back only after appState becomes game.
    /// </summary>
    private IEnumerator StartLevelCO(int levelNumber, GameMode gameMode)
    {
        touchActive = false;
        levelRestartCount = 0;

        buttonNotifications.SlideOut();

        // wait for possible tweens to end since they may slide the scroll back
        yield return null;
        yield return null;
        yield return new WaitForSeconds(0.06f);
        yield return null;

        displayAllPoints.button.enabled = false;
        displayAllLives.button.enabled = false;
        displayAllWildcards.button.enabled = false;
        Audio.StopMusic(2f);
        FadeBlackScreen(1f, 0.3f);
        scrollLevels.FadeOut(0.25f);
        // Menu items are hidden only once the screen is fully black, so nothing is seen
        // disappearing.
        while (blackScreen.color.a < 0.99f)
        {
            yield return null;
        }
        yield return null;
        topLine.gameObject.SetActive(false);
        background.gameObject.SetActive(false);
        buttonShop.gameObject.SetActive(false);
        buttonSound.gameObject.SetActive(false);
        buttonMusic.gameObject.SetActive(false);
        buttonHelp.gameObject.SetActive(false);
        buttonRestorePurchases.gameObject.SetActive(false);

        gameStartsCount = 0;
        onLevelStartTotalPoints = Economy.totalPoints;
        levelDataOnGameStart = null;
        levelDataOnLevelStart = null;
        tutorialDataOnGameStart = null;
        tutorialDataOnLevelStart = null;
        if (gameMode == GameMode.Normal || gameMode == GameMode.NormalWildcard)
        {
            // Two separate copies: the game-start one stays for ExitCo's comparison, while
            // OnRestartGame replaces the level-start one.
            levelDataOnGameStart = Economy.GetLevelData(levelNumber).Copy();
            levelDataOnLevelStart = Economy.GetLevelData(levelNumber).Copy();
        }

        ResetMenuAnimationsData();

        Globals.appState = AppState.loading;
        yield return null;

        string levelPrefabPath = "LevelPrefabs";
        string levelPrefabName = string.Empty;        
        if (gameMode == GameMode.Normal || gameMode == GameMode.NormalWildcard)
        {
            // "00" pads to at least two digits: Normal level 3 gives
            // "LevelPrefabs/Level.03/Level.03", and Tutorial 1 gives
            // "LevelPrefabs/Tutorial.01/Tutorial.01".
            levelPrefabName = "Level." + levelNumber.ToString("00");
        }
        else
        {
            levelPrefabName = "Tutorial." + levelNumber.ToString("00");
        }

        string prefabPath = levelPrefabPath + "/" + levelPrefabName + "/" + levelPrefabName;
        
        Game.currentGameMode = gameMode;
        Game.LoadLevel(prefabPath, levelNumber);

        while (Game.IsLevelLoading())
        {
            yield return null;
        }
        
        yield return null;
        yield return null;

        // The points display moves right during play; ExitCo returns it to x 145 in the menu.
        displayAllPoints.rectTransform.anchoredPosition = new Vector2(360f, -80f);

        buttonPause.gameObject.SetActive(true);
        buttonReset.gameObject.SetActive(true);

        // Initializes the points and timer at the game start.
        if (gameMode == GameMode.Normal || gameMode == GameMode.NormalWildcard)
        {
            Economy.LevelData levelData = Economy.GetLevelData(levelNumber);
            displayGameTime.Show();
            if (levelData.currentPoints == EconomySettings.MAX_POINTS)
            {
                displayGameBestTime.Show();
                displayGameBestTime.SetTime(levelData.record);
            }
            else
            {
                displayGamePoints.Show();
            }
            displayWildcardGame.gameObject.SetActive(Game.currentGameMode == GameMode.NormalWildcard);
        }

        Audio.StartMusic(MusicMode.game, 2f);

        yield return null;
        yield return null;
        yield return null;

        // Respawn is requested while the screen is still black from the fade above. appState
        // becomes game only after that request.
        Game.Respawn(false);
        Globals.appState = AppState.game;

        touchActive = true;	
    }

    /// <summary>
    /// Returns to the menu. It works out which animations and follow-ups are earned, fades to
    /// black, unloads the level and rebuilds the menu. Then it plays animations, saves, and picks
    /// at most one of: a given dialog, the low-lives dialog, or an ad.
    /// </summary>
    private IEnumerator ExitCo(float delay = 0f, GenericDialog openAfter = null)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        bool canAskForReview = false;
        bool canShowAd = true;
        touchActive = false;        
        Globals.appState = AppState.loading;

        Economy.RefreshHighestFinishedLevel();
        int exitLevelNumber = Game.currentLevelNumber;
        GameMode exitGameMode = Game.currentGameMode;
        int exitArena = 0;
        // Modes other than Normal leave exitArena at 0, so the menu scrolls to the first arena
        // slot.
        if (exitGameMode == GameMode.Normal || exitGameMode == GameMode.NormalWildcard)
            exitArena = (exitLevelNumber - 1) / 6 + 1;

        if (onLevelStartTotalPoints < Economy.totalPoints)
        {
            canAskForReview = true;

            animatePointsLevelNumber = exitLevelNumber;
            Economy.LevelData levelData = Economy.GetLevelData(exitLevelNumber);
            animatePointsTo = levelData.currentPoints;
            // Points animate from the score at game start, not level start, so restarts within one
            // visit count as one gain.
            animatePointsFrom = levelDataOnGameStart.currentPoints;

            if (!Economy.arenasPurchased)
            {
                for (int i = 1; i <= Globals.arenaCount; i++)
                {
                    int arenaUnlockPoints = EconomySettings.GetUnlockPointsForArena(i);
                    // An arena unlocks when its threshold lies in (start, now]: starting at 40 and
                    // ending at 46, a threshold of 45 triggers an unlock and rules out the ad.
                    if (arenaUnlockPoints > onLevelStartTotalPoints && arenaUnlockPoints <= Economy.totalPoints)
                    {
                        canShowAd = false;
                        animateUnlockArenas.Add(i);                        
                    }
                }
            }
        }

        HideInGameDarken();
        blackScreen.enabled = true;        
        // The black screen starts at the in-game darken's alpha, so exiting from a dimmed pause
        // screen does not flash brighter.
        blackScreen.color = blackScreen.color.SetAlpha(outsideCloserInGame.image.color.a);

        FadeBlackScreen(1f, 0.2f);        
        Audio.StopMusic(2f);
        SyncDisplays(false);
        while (blackScreen.color.a < 0.99f)
        {
            yield return null;
        }
        yield return null;
        // Unpause runs before UnloadLevel, since exits often come from the pause dialog.
        Game.Unpause();
        Game.UnloadLevel();
        yield return null;

        Globals.appState = AppState.menu;

        buttonPause.gameObject.SetActive(false);
        buttonReset.gameObject.SetActive(false);
        buttonMenu.gameObject.SetActive(false);
        displayGameTime.Hide();
        displayGamePoints.Hide();
        displayGameBestTime.Hide();
        displayWildcardGame.gameObject.SetActive(false);
        buttonSound.gameObject.SetActive(true);
        buttonMusic.gameObject.SetActive(true);
        UpdateImageButtonSound(buttonSound);
        UpdateImageButtonMusic(buttonMusic);
        buttonHelp.gameObject.SetActive(true);
        topLine.gameObject.SetActive(true);
        background.gameObject.SetActive(true);
        buttonShop.gameObject.SetActive(true);
        buttonRestorePurchases.gameObject.SetActive(true);
        displayAllLives.gameObject.SetActive(true);
        displayAllWildcards.gameObject.SetActive(true);
        displayAllPoints.gameObject.SetActive(true);
        displayAllPoints.button.enabled = true;
        displayAllLives.button.enabled = true;
        displayAllWildcards.button.enabled = true;
        displayAllPoints.rectTransform.anchoredPosition = new Vector2(145f, -80f);

        scrollLevels.scrollController.ScrollHorizontalToChild(scrollLevels.arenas[exitArena].rectTransform, false);
        if (exitGameMode == GameMode.Normal || exitGameMode == GameMode.NormalWildcard)
        {
            Economy.LevelData levelData = Economy.GetLevelData(exitLevelNumber);
            if (levelData.record > 0)
            {
                int arena = (exitLevelNumber - 1) / 6 + 1;
                Arena ar = scrollLevels.arenas[arena];
                // Slot within the arena: level 8 is in arena 2 at slot 8-1-6 = 1. A recorded level
                // gets its title back at its stored position.
                ar.levelsTitle[exitLevelNumber - 1 - (arena - 1) * 6].rectTransform.anchoredPosition = ar.levelsTitleInitialPositions[exitLevelNumber - 1 - (arena - 1) * 6];
                // A record of 0 at game start means this visit is the first completion, so the
                // points object is switched on now.
                if (levelDataOnGameStart.record == 0f)
                    ar.levelsPoints[exitLevelNumber - 1 - (arena - 1) * 6].gameObject.SetActive(true);
            }
        }

        displayAllLives.StopMinusOne();

        FadeBlackScreen(0f, 0.25f);
        scrollLevels.FadeIn(0.4f);
        Audio.StartMusic(MusicMode.menu, 2f);
        // Waits for the level list to fade fully in before any animation starts.
        while (scrollLevels.alpha < 0.99f)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);
        
        DoMenuAnimations();

        yield return null;
        while (isAnimating)
        {
            yield return null;
        }
        scrollLevels.UpdateAspect();

        SyncDisplays(true);

        // The save is timed and the time written to the log.
        float time = Time.realtimeSinceStartup;
        Economy.Save();
        Debug.Log("Economy.Save took:" + (Time.realtimeSinceStartup-time).ToString("f5"));
        scrollLevels.StartHighlightNextLevel();
        
        Economy.RefreshActiveNotifications();
        buttonNotifications.HideBadge();
        buttonNotifications.SlideIn();

        // override default behaviour to open given dialog
        if (openAfter != null)
        {
            canShowAd = false;
            canAskForReview = false;
            OpenModalDialog(openAfter);
        }
        else if (!shownLowLivesDialog && currentModalDialogs.Count == 0 && Economy.lives <= EconomySettings.lowLivesAmount && Economy.lives > 0)
        {
            canShowAd = false;
            canAskForReview = false;
            shownLowLivesDialog = true;
            yield return new WaitForSeconds(0.2f);
            OpenModalDialog(dialogLowLives);
        }

        // An ad is considered only if no unlock or dialog took its place, more than 5 total points
        // exist, and the exit came from a Normal mode.
        if (canShowAd && Economy.totalPoints > 5)
        {
            if (exitGameMode == GameMode.Normal || exitGameMode == GameMode.NormalWildcard)
            {
                if (Economy.CanShowAd(AdManager.AdLocationName.BackToMenu))
                {
                    canAskForReview = false;
                    yield return new WaitForSeconds(0.5f);
                    Audio.StopMusic(2f);
                    Economy.ShowAd(AdManager.AdLocationName.BackToMenu);
                }
            }
        }

        Game.UnloadResources();
        yield return null;
        
        // Input returns only after any dialog or ad request and the resource unload have been
        // issued.
        touchActive = true;
    }

    #endregion
}
