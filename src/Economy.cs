/*
 * Keeps a single persistent economy object as a static singleton and exposes lives, wildcards,
 * per-level records, points, purchases, ads, sharing and notifications through static members that
 * return fallback values when no instance exists. Start and every app resume run Init, which loads
 * saved values from UserPrefs, starts a download of newer settings, creates the IAP, social, ad,
 * notification and play-time helpers once, and subscribes to game state and checkpoint events.
 * Game state transitions then drive life spending, attempt counting, record and point updates,
 * arena unlock detection and analytics. Pausing, quitting, destruction, purchases and notification
 * rewards write everything back through SaveInfoToPlayerPrefs. Downloaded settings wait in their
 * own prefs slot until ApplyNewSettings promotes them and re-scores the stored records.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Economy : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; every static accessor checks it before touching
    /// instance fields.
    /// </summary>
    private static Economy instance = null;

    /// <summary>
    /// Lets callers tell real values from fallbacks such as lives returning -1.
    /// </summary>
    public static bool hasInstance
    {
        get
        {
            return instance != null;
        }
    }

    /// <summary>
    /// Static cache filled only by RefreshHighestFinishedLevel; LevelFinished does not update it,
    /// so readers pass refresh=true to GetHighestFinishedLevel when they need the current value.
    /// </summary>
    private static int highestFinishedLevel;

    #region Persistent Data

    /// <summary>
    /// Saved app version; LoadInfoFromPlayerPrefs compares it with Globals.applicationVersion and
    /// sets _applicationVersionChanged for this session when they differ.
    /// </summary>
    private string _applicationVersion;
    /// <summary>
    /// UTC date of the first launch, defaulted to today on first load and kept from then on once
    /// saved; PlayTimeChanged turns it into a day count.
    /// </summary>
    private DateTime dateOfFirstLaunch;
    private bool _applicationVersionChanged;
    /// <summary>
    /// Points added to totalPoints on top of level points; on the first load it equals the number
    /// of finished tutorial levels.
    /// </summary>
    int bonusStartPoints;
    /// <summary>
    /// Read only while bonusStartPoints has never been saved.
    /// </summary>
    TutorialLevelData[] userTutorialLevelData;
    /// <summary>
    /// Balances kept between zero and the EconomySettings maximum by AddLives and AddWildcards.
    /// </summary>
    private int _lives;
    private int _wildcards;
    /// <summary>
    /// Purchase flags; this class only ever sets them to true.
    /// </summary>
    private bool _arenasPurchased;
    private bool _adsDisabled;
    /// <summary>
    /// UTC time of the last finished ad, passed to AdManager.CanShowAd; defaults to the load time
    /// when never saved.
    /// </summary>
    private DateTime dateOfLastAdShown;
    /// <summary>
    /// Reset to UtcNow on every Init, that is on start and on each resume, and also passed to
    /// CanShowAd.
    /// </summary>
    private DateTime dateAppReceivedFocus;

    /// <summary>
    /// Lifetime counters reported through analytics and the public total properties; purchased and
    /// rewarded counts add the full granted amount even when AddLives or AddWildcards caps the
    /// balance.
    /// </summary>
    int _totalLivesSpent;
    int _totalLivesPurchased;
    int _totalLivesRewarded;
    int _totalWildcardsSpent;
    int _totalWildcardsPurchased;
    int _totalWildcardsRewarded;
    bool _hasMadeAPurchase;
    /// <summary>
    /// Package counts reported with each play-time trigger.
    /// </summary>
    int livesPackagesPurchased;
    int wildcardsPackagesPurchased;
    /// <summary>
    /// Saved play time used to seed the play-time timer when it is created; while the timer exists,
    /// SaveUserData writes the timer's value instead of this field.
    /// </summary>
    int totalPlayTime;
    /// <summary>
    /// Play-time minutes stored when a rewarded ad is started; GetMinutesSinceLastRewardedVideo
    /// subtracts it from the current minutes.
    /// </summary>
    int playTimeInMinutesAtLastRewardedVideo;
    /// <summary>
    /// Counters for the current play-time interval; PlayTimeChanged logs them and sets both back to
    /// zero.
    /// </summary>
    int livesRewardedPerPlayTime;
    int livesSpentPerPlayTime;
    /// <summary>
    /// Lives spent since the last wildcard use; ConsumeWildcardI logs it and restarts it at zero.
    /// </summary>
    int _livesSpentPerWildcard;

    /// <summary>
    /// One entry per level at index level number minus one, holding the best time (0 means never
    /// finished), current points and attempt counts.
    /// </summary>
    LevelData[] userLevelData;
    /// <summary>
    /// Lifetime record-attempt counters passed to analytics with each start or success.
    /// </summary>
    int _recordAttemptsStarted;
    int _recordAttemptsAchieved;
    
    /// <summary>
    /// Arenas whose unlock threshold the last level finish crossed; null or empty when nothing is
    /// pending, and drained by AddWildcardsForArenaUnlockI.
    /// </summary>
    List<int> arenasUnlockedAtLevelFinish;

    /// <summary>
    /// Settings used for scoring finishes and configuring the ad and notification managers.
    /// </summary>
    EconomyVariableSettings currentSettings;
    /// <summary>
    /// Downloaded settings kept under their own prefix until ApplyNewSettings copies them into
    /// currentSettings; null when none are stored.
    /// </summary>
    EconomyVariableSettings newSettings;

    /// <summary>
    /// UserPrefs keys; changing any of these strings leaves previously saved values unread.
    /// </summary>
    string bonusStartPointsPPKey = "kBonusStartPoints";
    string livesPPKey = "kLives";
    string wildcardsPPKey = "kWildcards";
    string arenasPurchasedPPKey = "kArenasUnlocked";
    string adsDisabledPPKey = "kAdsDisabled";
    string dateOfLastAdShownPPKey = "kdateOfLastAdShown";
    string playTimeInMinutesAtLastRewardedVideoPPKey = "kPlayTimeAtLastRewardedVideo";
    string totalPlayTimePPKey = "kTotalPlayTime";
    string livesRewardedPerPlayTimePPKey = "kLivesRewardedPerPlayTime";
    string livesSpentPerPlayTimePPKey = "kLivesSpentPerPlayTime";
    string livesSpentPerWildcardPPKey = "kLivesSpentPerWildcard";
    /// <summary>
    /// Used directly as the single key for the whole encoded level data, not combined with a level
    /// number.
    /// </summary>
    string levelDataKeyPrefix = "kLevelData_";
    string tutorialLevelDataPPKey = "kTutorialLevelData";
    string totalLivesSpentPPKey = "kTotalLivesSpent";
    string totalLivesPurchasedPPKey = "kTotalLivesPurchased";
    string totalLivesRewardedPPKey = "kTotalLivesRewarded";
    string totalWildcardsSpentPPKey = "kTotalWildcardsSpent";
    string totalWildcardsPurchasedPPKey = "kTotalWildcardsPurchased";
    string totalWildcardsRewardedPPKey = "kTotalWildcardsRewarded";
    string livesPackagesPurchasedPPKey = "kLivesPachakgesPurchased";
    string wildcardsPackagesPurchasedPPKey = "kWildcardsPachakgesPurchased";
    /// <summary>
    /// Distinct prefixes so the current and the downloaded settings objects are constructed with
    /// different names.
    /// </summary>
    string economySettingsPPKeyPrefix = "kEcSettings_";
    string newEconomySettingsPPKeyPrefix = "kEcSettings_new_";
    string arenasUnlockedAtLevelFinishPPKey = "kArenasUnlockedAtLevelFinish";
    string dateOfFirstLaunchPPKey = "kDateOfFirstLaunch";
    string applicationVersionPPKey = "kAppVersion";
    string recordAttemptsStartedPPKey = "kRecordAttemptsStarted";
    string recordAttemptsAchievedPPKey = "kRecordAttemptsAchieved";
    string hasMadeAPurchasePPKey = "kHasMadeAPurchase";

    /// <summary>
    /// Address fetched by RequestNewSettingsCoroutine on every Init; set on the Economy prefab.
    /// </summary>
    public string newLevelTimesURL = "";

    #endregion

    #region Events and addidional data - to be transfered in UI Manager
    /// <summary>
    /// Checkpoint tracking for analytics; LevelStarted resets them to -1 and 0 and
    /// CheckpointReached shifts the current value into the last.
    /// </summary>
    int lastCheckPoint = -1;
    int currentCheckPoint = 0;
    /// <summary>
    /// True from LevelStarted until LevelFinished or a quit to menu; the quit log is only written
    /// while it is set.
    /// </summary>
    bool levelStarted = false;

    /// <summary>
    /// Record-attempt run state: starts counted in the current run, the record time to beat, and
    /// whether a run is open.
    /// </summary>
    int recordAttemptCount = 0;
    float recordAttemptRecord = -1;
    bool recordAttemptInProgress = false;

    #endregion

    #region LivesAndWildcards

    EconomyTimer bonusLivesTimer;

    private int _livesSpentPerCheckPoint;

    /// <summary>
    /// Returns -1 without an instance, so callers can tell a missing economy from zero lives.
    /// </summary>
    public static int lives { get { if (instance == null) return -1; return instance._lives; } }
    /// <summary>
    /// Returns 0 without an instance, unlike lives.
    /// </summary>
    public static int wildcards { get { if (instance == null) return 0; return instance._wildcards; } }

    public delegate void LivesChangedEventHandler(int deltaLives);

    /// <summary>
    /// Raised with the requested change, which can differ from the real change when the total was
    /// capped at zero or the maximum.
    /// </summary>
    public static event LivesChangedEventHandler LivesChangedEvent;

    private static void FireLivesChangedEvent(int deltaLives)
    {
        if (LivesChangedEvent != null)
        {
            LivesChangedEvent(deltaLives);
        }
    }

    #endregion

    #region Updates and downloaded settings

    /// <summary>
    /// Stops RequestNewSettings from starting a second download while one is marked as running.
    /// </summary>
    bool requestRunning = false;

    /// <summary>
    /// True only when downloaded settings exist, carry level times, and their date compares later
    /// than the current settings' date; false without an instance or either settings object.
    /// </summary>
    public static bool gameDataUpdated
    {
        get
        {
            if (instance == null || instance.currentSettings == null || instance.newSettings == null)
            {
                return false;
            }
            // A negative result means the current date sorts before the downloaded one.
            int compare = instance.currentSettings.date.CompareTo(instance.newSettings.date);
            return instance.newSettings.levelTimes != null && compare < 0;
        }
    }

    /// <summary>
    /// Sum of the per-level bonusPoints, or 0 when there is no update or no level data; for example
    /// bonuses of 0, 1, 0 and 2 give 3.
    /// </summary>
    public static int totalBonusPoints
    {
        get
        {
            if (!gameDataUpdated)
            {
                return 0;
            }
            int[] bp = bonusPoints;
            if (bp == null)
            {
                return 0;
            }
            int total = 0;
            for (int i = 0; i < bp.Length; i++)
            {
                total += bp[i];
            }
            return total;
        }
    }

    /// <summary>
    /// Has Globals.levelsCount + 1 slots with slot 0 unused, so slot n belongs to level n; each
    /// slot holds how many more points the stored record would earn under the downloaded times,
    /// never a negative number.
    /// </summary>
    public static int[] bonusPoints
    {
        get
        {
            if (!gameDataUpdated)
            {
                return null;
            }

            if (instance.userLevelData == null)
            {
                return null;
            }
            int[] pointsPerLevel = new int[Globals.levelsCount + 1];

            int earnedPoints = 0;
            for (int i = 1; i < pointsPerLevel.Length; ++i)
            {
                // An unfinished level has record 0, which GetNumberOfPointsForTimeI scores as -1,
                // so it never shows a bonus; a level at 1 point whose record scores 3 under the
                // new times shows 2.
                earnedPoints = instance.GetNumberOfPointsForTimeI(i, instance.userLevelData[i - 1].record, instance.newSettings);

                if (earnedPoints > instance.userLevelData[i - 1].currentPoints)
                {
                    pointsPerLevel[i] = earnedPoints - instance.userLevelData[i - 1].currentPoints;
                }
            }
            return pointsPerLevel;
        }
    }

    /// <summary>
    /// Same calculation as bonusPoints for one 1-based level; the number is used as an index
    /// without a range check, so it must lie within userLevelData.
    /// </summary>
    public static int GetBonusPointsForLevel(int levelNumber)
    {
        if (!gameDataUpdated)
        {
            return 0;
        }
        int earnedPoints = instance.GetNumberOfPointsForTimeI(levelNumber, instance.userLevelData[levelNumber - 1].record, instance.newSettings);
        if (earnedPoints > instance.userLevelData[levelNumber - 1].currentPoints)
        {
            return earnedPoints - instance.userLevelData[levelNumber - 1].currentPoints;
        }
        return 0;
    }

    /// <summary>
    /// Promotes the downloaded settings: copies them into currentSettings, removes the downloaded
    /// copy from prefs and memory, re-scores every stored record, then reloads the ad and
    /// notification managers so they read the new values. Does nothing without an instance.
    /// </summary>
    public static void ApplyNewSettings()
    {
        if (instance != null)
        {
            instance.currentSettings.Overwrite(instance.newSettings);
            if (instance.newSettings != null)
            {
                instance.newSettings.DeleteFromPlayerPrefs();
                instance.newSettings = null;
            }
            // Runs after the overwrite so records are scored with the new times; points can only
            // go up here.
            instance.RecalculatePoints();

            instance.adManager.LoadSettings(instance.currentSettings);
			instance.notificationsManager.LoadSettings(instance.currentSettings);
        }
    }

    #endregion

    #region Lives

    /// <summary>
    /// Adds a signed amount and clamps the result to 0..EconomySettings.maxLives, returning false
    /// only when the sum went below zero. Example: 0 lives and -1 gives -1, which becomes 0 and
    /// returns false, yet the event still fires with -1. Without an instance nothing changes and it
    /// returns true.
    /// </summary>
    private static bool AddLives(int livesToAdd)
    {
        if (instance != null)
        {
            bool success = true;

            instance._lives += livesToAdd;

            if (instance._lives < 0)
            {
                success = false;
                instance._lives = 0;
            }

            if (instance._lives > EconomySettings.maxLives)
            {
                instance._lives = EconomySettings.maxLives;
            }

            // Fires with the requested delta even when the balance was capped.
            FireLivesChangedEvent(livesToAdd);

            return success;
        }
        return true;
    }

    /// <summary>
    /// Returns true without an instance so callers can proceed; otherwise the result of
    /// ConsumeLifeI.
    /// </summary>
    public static bool ConsumeLife()
    {
        if (instance != null)
        {
            return instance.ConsumeLifeI();
        }
        return true;
    }

    #endregion

    #region Wildcards

    public delegate void WildcardsChangedEventHandler(int deltaWildcards);

    public static event WildcardsChangedEventHandler WildcardsChangedEvent;

    private static void FireWildcardsChangedEvent(int deltaWildcards)
    {
        if (WildcardsChangedEvent != null)
        {
            WildcardsChangedEvent(deltaWildcards);
        }
    }

    /// <summary>
    /// Same clamping as AddLives against maxWildcards, except that a zero amount returns false at
    /// once without raising WildcardsChangedEvent.
    /// </summary>
    private static bool AddWildcards(int wildcardsToAdd)
    {
        if (wildcardsToAdd == 0)
        {
            return false;
        }

        if (instance != null)
        {
            bool success = true;

            instance._wildcards += wildcardsToAdd;

            if (instance._wildcards < 0)
            {
                success = false;
                instance._wildcards = 0;
            }

            if (instance._wildcards > EconomySettings.maxWildcards)
            {
                instance._wildcards = EconomySettings.maxWildcards;
            }

            FireWildcardsChangedEvent(wildcardsToAdd);

            return success;
        }
        return true;
    }

    /// <summary>
    /// Returns true without an instance; otherwise false when no wildcard was available.
    /// </summary>
    public static bool ConsumeWildcard()
    {
        if (instance != null)
        {
            return instance.ConsumeWildcardI();
        }
        return true;
    }

    #endregion

    #region Arenas and Ads unlock (IAP purchased fields)

    /// <summary>
    /// Set by the Unlock purchase; LevelFinished skips arena unlock detection once it is true.
    /// </summary>
    public static bool arenasPurchased
    {
        get
        {
            if (instance == null)
            {
                return false;
            }
            return instance._arenasPurchased;
        }
    }

    public delegate void ArenasPurchasedEventHandler();

    public static event ArenasPurchasedEventHandler ArenasPurchasedEvent;

    private static void FireArenasPurchasedEvent()
    {
        if (ArenasPurchasedEvent != null)
        {
            ArenasPurchasedEvent();
        }
    }

    /// <summary>
    /// Set by the RemoveAds purchase or by an Unlock purchase that IAPManager reports as also
    /// removing ads; CanShowAd refuses every location while it is true.
    /// </summary>
    public static bool adsDisabled
    {
        get
        {
            if (instance == null)
            {
                return false;
            }
            return instance._adsDisabled;
        }
    }

    public delegate void AdsDisabledEventHandler();

    public static event AdsDisabledEventHandler AdsDisabledEvent;

    private static void FireAdsDisabledEvent()
    {
        if (AdsDisabledEvent != null)
        {
            AdsDisabledEvent();
        }
    }

    #endregion

    #region LevelData

    /// <summary>
    /// This class stores the data for each level : record time and current points
    /// </summary>
    public class LevelData
    {
        /// <summary>
        /// Separators shared by Encode and Decode: ';' splits the fields of one level and '|'
        /// splits levels, so no encoded value may contain either.
        /// </summary>
        const char valueSeperator = ';';
        const char arraySeperator = '|';

        /// <summary>
        /// Zero-based level index; ToString shows it plus one.
        /// </summary>
        public int id;
        /// <summary>
        /// Best finish time in seconds; 0 means the level has never been finished.
        /// </summary>
        public float record;
        public int currentPoints;
        /// <summary>
        /// While playing, attempts pile up in slot 0 before the first finish and in slot
        /// currentPoints+1 afterwards; when points are earned, LevelFinished moves that count into
        /// the slot of the points reached, so slot k ends up holding the attempts it took to reach
        /// k points. -1 marks an empty slot.
        /// </summary>
        public int[] attemptsPerPoint;
        /// <summary>
        /// Set the first time the level is entered so the first-play event is logged only once.
        /// </summary>
        public bool visited;

        /// <summary>
        /// Used by Decode; attempts start as zeros, not -1, and are replaced only when the stored
        /// list has the expected length.
        /// </summary>
        public LevelData()
        {
            attemptsPerPoint = new int[EconomySettings.timesCountForEachLevel + 1]; // t1 t2 t3 and out of the list
        }

        public LevelData(int i, float recordInSeconds, int points)
        {
            id = i;
            record = recordInSeconds;
            currentPoints = points;
            attemptsPerPoint = new int[EconomySettings.timesCountForEachLevel + 1]; // t1 t2 t3 and out of the list
        }

        /// <summary>
        /// Keeps the passed array itself rather than copying it.
        /// </summary>
        public LevelData(int i, float recordInSeconds, int points, int[] attempts, bool v = false)
        {
            id = i;
            record = recordInSeconds;
            currentPoints = points;
            attemptsPerPoint = attempts;
            visited = v;
        }

        /// <summary>
        /// Deep copy: the attempts array is duplicated so the copy can change independently.
        /// </summary>
        public LevelData(LevelData ld)
        {
            id = ld.id;
            record = ld.record;
            currentPoints = ld.currentPoints;
            attemptsPerPoint = new int[ld.attemptsPerPoint.Length];
            ld.attemptsPerPoint.CopyTo(attemptsPerPoint, 0);
            visited = ld.visited;
        }

        public override string ToString()
        {
            return string.Format("[LevelData] " + (id + 1) + " : " + record + " => " + currentPoints + " visited = " + visited);
        }

        /// <summary>
        /// Produces id;record;points;attempts;visited with attempts joined by commas, for example
        /// "4;37.25;2;-1,0,0,3;True". record is formatted with the current culture, as float.Parse
        /// in Decode reads it.
        /// </summary>
        public string Encode()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            builder.Append(id.ToString());

            builder.Append(valueSeperator);

            builder.Append(record.ToString());

            builder.Append(valueSeperator);

            builder.Append(currentPoints.ToString());

            builder.Append(valueSeperator);

            // With a null or empty attempts array this field and its separator are left out, so
            // visited moves to the fourth position.
            if (attemptsPerPoint != null && attemptsPerPoint.Length > 0)
            {
                for (int i = 0; i < attemptsPerPoint.Length - 1; ++i)
                {
                    builder.Append(attemptsPerPoint[i]);
                    builder.Append(",");
                }
                builder.Append(attemptsPerPoint[attemptsPerPoint.Length - 1]);
                builder.Append(valueSeperator);
            }

            builder.Append(visited.ToString());

            return builder.ToString();
        }

        /// <summary>
        /// Fills fields in order and stops at the first missing one, leaving later fields as they
        /// were. int.Parse, float.Parse and bool.Parse throw on malformed text, so a damaged entry
        /// throws out of loading.
        /// </summary>
        public void Decode(string encoded)
        {
            if (encoded == null || encoded == string.Empty || encoded.Equals(string.Empty))
            {
                return;
            }

            string[] splitEncoded = encoded.Split(valueSeperator);

            if (splitEncoded == null || splitEncoded.Length == 0)
            {
                return;
            }

            id = int.Parse(splitEncoded[0]);

            if (splitEncoded.Length < 2)
            {
                return;
            }

            record = float.Parse(splitEncoded[1]);
            if (splitEncoded.Length < 3)
            {
                return;
            }

            currentPoints = int.Parse(splitEncoded[2]);

            if (splitEncoded.Length < 4)
            {
                return;
            }

            string[] attemptsPerPointArray = splitEncoded[3].Split(',');
            // An attempts list of any other length is ignored and the array from the constructor
            // stays.
            if (attemptsPerPointArray != null && attemptsPerPointArray.Length == EconomySettings.timesCountForEachLevel + 1)
            {
                attemptsPerPoint = new int[EconomySettings.timesCountForEachLevel + 1];
                for (int i = 0; i < attemptsPerPointArray.Length; ++i)
                {
                    attemptsPerPoint[i] = int.Parse(attemptsPerPointArray[i]);
                }
            }

            if (splitEncoded.Length < 5)
            {
                return;
            }

            visited = bool.Parse(splitEncoded[4]);
        }

        public LevelData Copy()
        {
            return new LevelData(this);
        }

        /// <summary>
        /// Joins every level's encoding with '|'; null or empty input gives an empty string, and no
        /// entry may be null.
        /// </summary>
        public static string Encode(LevelData[] ldArray)
        {
            if (ldArray == null || ldArray.Length == 0)
            {
                return string.Empty;
            }

            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            for (int i = 0; i < ldArray.Length - 1; ++i)
            {
                builder.Append(ldArray[i].Encode());
                builder.Append(arraySeperator);
            }
            builder.Append(ldArray[ldArray.Length - 1].Encode());

            return builder.ToString();
        }

        /// <summary>
        /// Splits on '|' and decodes each part into a new LevelData. Returns false for null or
        /// empty text, which LoadUserLevelData_CustomEncoding treats as a fresh start; the array
        /// length follows the stored data, not Globals.levelsCount.
        /// </summary>
        public static bool Decode(string encoded, out LevelData[] ldArray)
        {
            ldArray = null;

            if (encoded == null || encoded == string.Empty || encoded.Equals(string.Empty))
            {
                return false;
            }

            string[] splitEncoded = encoded.Split(arraySeperator);

            if (splitEncoded != null && splitEncoded.Length > 0)
            {
                ldArray = new LevelData[splitEncoded.Length];
                for (int i = 0; i < ldArray.Length; ++i)
                {
                    ldArray[i] = new LevelData();
                    ldArray[i].Decode(splitEncoded[i]);
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// This class stores the progress of each tutorial level
    /// </summary>
    public class TutorialLevelData
    {
        /// <summary>
        /// Same separators as LevelData.
        /// </summary>
        const char valueSeperator = ';';
        const char arraySeperator = '|';

        public int id;
        public bool started;
        public bool finished;
        public bool startedVideo;
        public bool finishedVideo;

        public TutorialLevelData()
        {
        }

        public TutorialLevelData(int i, bool s, bool f, bool sv, bool fv)
        {
            id = i;
            started = s;
            finished = f;
            startedVideo = sv;
            finishedVideo = fv;
        }

        public TutorialLevelData(TutorialLevelData tld)
        {
            id = tld.id;
            started = tld.started;
            finished = tld.finished;
            startedVideo = tld.startedVideo;
            finishedVideo = tld.finishedVideo;
        }

        public override string ToString()
        {
            return string.Format("[TutorialLevelData] " + (id + 1) + " : " + finished);
        }

        /// <summary>
        /// Writes id;started;finished;startedVideo;finishedVideo using bool.ToString, for example
        /// "0;True;True;False;False".
        /// </summary>
        public string Encode()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            builder.Append(id.ToString());

            builder.Append(valueSeperator);

            builder.Append(started.ToString());

            builder.Append(valueSeperator);

            builder.Append(finished.ToString());

            builder.Append(valueSeperator);

            builder.Append(startedVideo.ToString());

            builder.Append(valueSeperator);

            builder.Append(finishedVideo.ToString());

            return builder.ToString();
        }

        /// <summary>
        /// Reads fields in order; missing trailing fields keep their default of false, and
        /// bool.Parse throws on anything other than True or False in any letter case.
        /// </summary>
        public void Decode(string encoded)
        {
            if (encoded == null || encoded == string.Empty || encoded.Equals(string.Empty))
            {
                return;
            }

            string[] splitEncoded = encoded.Split(valueSeperator);

            if (splitEncoded == null || splitEncoded.Length == 0)
            {
                return;
            }

            id = int.Parse(splitEncoded[0]);

            if (splitEncoded.Length < 2)
            {
                return;
            }

            started = bool.Parse(splitEncoded[1]);

            if (splitEncoded.Length < 3)
            {
                return;
            }

            finished = bool.Parse(splitEncoded[2]);

            if (splitEncoded.Length < 4)
            {
                return;
            }

            startedVideo = bool.Parse(splitEncoded[3]);

            if (splitEncoded.Length < 5)
            {
                return;
            }

            finishedVideo = bool.Parse(splitEncoded[4]);
        }

        public TutorialLevelData Copy()
        {
            return new TutorialLevelData(this);
        }

        /// <summary>
        /// Joins entries with '|'; null or empty input gives an empty string.
        /// </summary>
        public static string Encode(TutorialLevelData[] tldArray)
        {
            if (tldArray == null || tldArray.Length == 0)
            {
                return string.Empty;
            }

            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            for (int i = 0; i < tldArray.Length - 1; ++i)
            {
                builder.Append(tldArray[i].Encode());
                builder.Append(arraySeperator);
            }
            builder.Append(tldArray[tldArray.Length - 1].Encode());

            return builder.ToString();
        }

        /// <summary>
        /// Returns false and a null array for empty text, otherwise one decoded entry per '|' part.
        /// </summary>
        public static bool Decode(string encoded, out TutorialLevelData[] tldArray)
        {
            tldArray = null;

            if (encoded == null || encoded == string.Empty || encoded.Equals(string.Empty))
            {
                return false;
            }

            string[] splitEncoded = encoded.Split(arraySeperator);

            if (splitEncoded != null && splitEncoded.Length > 0)
            {
                tldArray = new TutorialLevelData[splitEncoded.Length];
                for (int i = 0; i < tldArray.Length; ++i)
                {
                    tldArray[i] = new TutorialLevelData();
                    tldArray[i].Decode(splitEncoded[i]);
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Takes a 1-based level number and returns null when there is no instance or data or the
    /// number is outside 1..userLevelData.Length. The stored object itself is returned, so changes
    /// made through it change the saved data.
    /// </summary>
    public static LevelData GetLevelData(int levelNumber)
    {
        if (instance != null && instance.userLevelData != null && levelNumber >= 1 && levelNumber <= instance.userLevelData.Length)
        {
            return instance.userLevelData[levelNumber - 1];
        }
        return null;
    }

    #endregion

    #region Points
    /// <summary>
    /// bonusStartPoints plus every level's currentPoints, 0 without an instance; 2 start points and
    /// levels at 3, 1 and 0 give 6. LevelFinished reads it before and after updating a level to
    /// detect arena unlocks.
    /// </summary>
    public static int totalPoints
    {
        get
        {
            int total = 0;

            if (instance != null)
            {
                total += instance.bonusStartPoints;

                if (instance.userLevelData != null && instance.userLevelData.Length != 0)
                {
                    for (int i = 0; i < instance.userLevelData.Length; ++i)
                    {
                        total += instance.userLevelData[i].currentPoints;
                    }
                }
            }
            return total;
        }
    }
    #endregion

    #region Record Attempts

    /// <summary>
    /// Closes any open record-attempt run; called when a level loads and after a record is beaten.
    /// </summary>
    private void ResetRecordAttemptData()
    {
        recordAttemptRecord = -1;
        recordAttemptCount = 0;
        recordAttemptInProgress = false;
    }

    /// <summary>
    /// Each time a attempt to a new record is started, log some analytics
    /// </summary>
    private void CheckRecordAttemptStart(int levelNumber)
    {
        // levelNumber is 1-based and is used as an index without a range check; GameStateChanged
        // has already checked it for the normal modes.
        int levelIndex = levelNumber - 1;
        int levelPoints = userLevelData[levelIndex].currentPoints;
        if (levelPoints < EconomySettings.maxPointsForLevel)
        {
            //only show Record Attempts when maxPoints are already achieved
            return;
        }
        // Only the first start of a run stores the record to beat and logs; later starts in the
        // same run only add to recordAttemptCount. Example: three starts and then a faster finish
        // log the achievement with a count of 3.
        if (!recordAttemptInProgress)
        {
            //attempt to break a record
            recordAttemptInProgress = true;
            recordAttemptRecord = userLevelData[levelIndex].record;
            _recordAttemptsStarted++;
            CustomAnalytics.LogRecordAttemptStarted(levelNumber, lives, _recordAttemptsStarted);
        }
        recordAttemptCount++;
    }

    /// <summary>
    /// Closes the run only when the finish time beats the record stored when the run opened; slower
    /// finishes leave it open so the attempt count keeps growing.
    /// </summary>
    private void CheckRecordAttemptFinish(int levelNumber)
    {
        if (recordAttemptInProgress && Game.levelTime < recordAttemptRecord)
        {
            //achieved record
            _recordAttemptsAchieved++;
            CustomAnalytics.LogRecordAttemptAchieved(levelNumber, recordAttemptCount, _recordAttemptsAchieved);
            ResetRecordAttemptData();
        }
    }
    #endregion

    #region Purchases
    /// <summary>
    /// Created once by InitIAP and kept across resumes.
    /// </summary>
    IAPManager iapManager;
    #endregion

    #region Social
    /// <summary>
    /// Created once by InitSocial and kept across resumes.
    /// </summary>
    SocialManager socialManager;
    #endregion

    #region Notifications
    /// <summary>
    /// Created once by InitNotifications; its settings are refreshed by ApplyNewSettings.
    /// </summary>
    NotificationsManager notificationsManager;
    #endregion

    #region ADS

    /// <summary>
    /// Created once by InitAds; its settings are refreshed by ApplyNewSettings.
    /// </summary>
    AdManager adManager;

    #endregion

    #region PlayTimeTimer

    /// <summary>
    /// Component added to this GameObject by InitPlayTimeTimer.
    /// </summary>
    EconomyPlayTimeTimer playTimeTimer;

    #endregion

    #region UnityEvents

    /// <summary>
    /// Keeps the first instance; any later Economy destroys its whole GameObject.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Init runs here, after every Awake has settled which instance is the singleton.
    /// </summary>
    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Saves state before clearing the static reference; a duplicate destroyed by Awake does neither.
    /// </summary>
    private void OnDestroy()
    {
        if (instance != this)
            return;
        SaveInfoToPlayerPrefs();
        instance = null;
    }

    /// <summary>
    /// On pause it saves first and stops play-time counting, and if a level was paused by the
    /// player (appBackgroundReason FromApp) it logs lives spent since the last checkpoint as an
    /// exit. On resume it runs Init again, restarts play-time counting and, when the notification
    /// manager reports tampering, rebuilds the active notifications.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (instance == null)
        {
            return;
        }

        if (paused)
        {
            SaveInfoToPlayerPrefs();
            PausePlayTimeTimer();

            if (Game.gameState == GameState.Paused && Game.currentLevelNumber != -1 && Globals.appBackgroundReason == AppBackgroundReason.FromApp)
            {
                FromPlayQuitFromApp(Game.currentLevelNumber);
            }
        }
        else
        {
            UnityEngine.Debug.Log("!!!App received FOCUS!!!");

            // Init is written to repeat: managers are only created when null and event handlers
            // are removed before being added.
            Init();
            StartPlayTimeTimer();

            if (notificationsManager.CheckForCheating())
            {
                //Scheduled notifications were tampered with, reschedule
                RefreshActiveNotifications();
                // The daily reward scheduler is only called when that notification is not already
                // ready to collect.
                if (!IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward))
                {
                    ScheduleOSNotificationForDailyReward();
                }
            }
        }
    }

    private void OnApplicationQuit()
    {
        SaveInfoToPlayerPrefs();
    }

    #endregion

    /// <summary>
    /// Order matters: prefs load first so currentSettings exists before the ad and notification
    /// managers read it, the play-time timer is seeded from the loaded totalPlayTime, and
    /// RefreshHighestFinishedLevel needs the loaded level data.
    /// </summary>
    private void Init()
    {
        dateAppReceivedFocus = DateTime.UtcNow;

        LoadInfoFromPlayerPrefs();

        RequestNewSettings();

        InitPlayTimeTimer();

        InitIAP();

        InitSocial();

        InitAds();

        InitNotifications();

        RefreshHighestFinishedLevel();

        // Unsubscribe before subscribing so repeated Init calls never register a handler twice.
        Game.GameStateChangedEvent -= GameStateChanged;
        Game.GameStateChangedEvent += GameStateChanged;
		Game.CheckpointActivatedEvent -= CheckpointReached;
		Game.CheckpointActivatedEvent += CheckpointReached;
    }

    /// <summary>
    /// Spends one life; the counters only advance when a life was available. With 0 lives
    /// AddLives(-1) returns false, lives stay 0 and nothing is counted.
    /// </summary>
    private bool ConsumeLifeI()
    {
        bool success = AddLives(-1);

        if (success)
        {
            _totalLivesSpent++;
            livesSpentPerPlayTime++;
            _livesSpentPerCheckPoint++;
            _livesSpentPerWildcard++;
        }

        return success;
    }

    /// <summary>
    /// Spends one wildcard and, on success, logs how many lives were spent since the previous
    /// wildcard before restarting that count.
    /// </summary>
    private bool ConsumeWildcardI()
    {
        bool success = AddWildcards(-1);
        if (success)
        {
            _totalWildcardsSpent++;

            CustomAnalytics.LogWildcardUse(Game.currentLevelNumber, lives, _livesSpentPerWildcard);
            _livesSpentPerWildcard = 0;
        }

        return success;
    }

    /// <summary>
    /// Starts the download coroutine unless one is marked as running.
    /// </summary>
    private void RequestNewSettings()
    {
        if (!requestRunning)
        {
            StartCoroutine(RequestNewSettingsCoroutine());
        }
    }

    /// <summary>
    /// Downloads settings text, parses it with EconomyVariableSettings.LoadFromJson under the
    /// downloaded prefix and copies a successful result into newSettings, creating it when absent.
    /// Nothing is applied here; gameDataUpdated and ApplyNewSettings handle that later.
    /// </summary>
    IEnumerator RequestNewSettingsCoroutine()
    {
        requestRunning = true;

        WWW www = new WWW(newLevelTimesURL);
        yield return www;

        // Errors and empty responses end the coroutine here and are only logged; the next Init tries again.
        if (www.error != null && !string.Empty.Equals(www.error))
        {
            Debug.Log("Error getting new settings " + www.error);
            www.Dispose();
            requestRunning = false;
            yield break;
        }

        if (www.text == null || string.Empty.Equals(www.text) || www.text.Equals(string.Empty))
        {
            Debug.Log("No text found at adress : " + newLevelTimesURL);
            www.Dispose();
            requestRunning = false;
            yield break;
        }

        Debug.Log("Downloaded new settings from : " + newLevelTimesURL);

        bool showJsonLog = false;

        var tempSettings = EconomyVariableSettings.LoadFromJson(newEconomySettingsPPKeyPrefix, www.text, showJsonLog);
        if (tempSettings != null)
        {
            if (newSettings == null)
            {
                newSettings = new EconomyVariableSettings(newEconomySettingsPPKeyPrefix);
            }
            // Overwrite keeps the same newSettings object, so it stays under the downloaded
            // prefix.
            newSettings.Overwrite(tempSettings);
            Debug.Log("Parsed new settings : " + newSettings.date);
        }
        else
        {
            Debug.Log("Could not parse new settings.");
        }
        
        // Yields once more so disposal happens on a later frame.
        yield return true;
        www.Dispose();

        requestRunning = false;
    }

    /// <summary>
    /// Reads every saved value, using -1 as the never-saved marker where EconomySettings supplies a
    /// default, then loads settings and level data.
    /// </summary>
    private void LoadInfoFromPlayerPrefs()
    {
        // Init runs on every resume and a nonzero _lives is taken to mean the data is already in
        // memory; with zero lives the values are read again from prefs, which hold what the pause
        // just saved.
        if (_lives != 0)
        {
            //init was called again in OnApplicationPause(false) without the game being destroyed
            //no need to call again
            return;
        }

        // A missing key means this save has never stored start points: they are derived from
        // finished tutorial levels, one point each, so two of three finished give 2. From then on
        // the saved value is used.
        bonusStartPoints = UserPrefs.getInt(bonusStartPointsPPKey, -1);
        if (bonusStartPoints == -1)
        {
            bonusStartPoints = 0;
            LoadUserTutorialLevelData();
            if (userTutorialLevelData != null && userTutorialLevelData.Length != 0)
            {
                for (int i = 0; i < userTutorialLevelData.Length; ++i)
                {
                    if (userTutorialLevelData[i].finished)
                    {
                        bonusStartPoints += 1;
                    }
                }
            }
        }

        // -1 means never saved, so the starting amount applies; a saved 0 stays 0.
        _lives = UserPrefs.getInt(livesPPKey, -1);
        if (_lives == -1)
        {
            _lives = EconomySettings.startingLives;
        }

        _wildcards = UserPrefs.getInt(wildcardsPPKey, -1);
        if (_wildcards == -1)
        {
            _wildcards = EconomySettings.startingWildcards;
        }

        // Defaults to today's UTC date; it stays fixed once SaveUserData has written it.
        dateOfFirstLaunch = UserPrefs.getDate(dateOfFirstLaunchPPKey, DateTime.UtcNow.Date);

        // An empty saved version means first run, which does not count as a version change.
        _applicationVersion = UserPrefs.getString(applicationVersionPPKey, string.Empty);
        if (_applicationVersion == string.Empty)
        {
            _applicationVersion = Globals.applicationVersion;
        }
        else
        {
            if (_applicationVersion != Globals.applicationVersion)
            {
                _applicationVersionChanged = true;
                _applicationVersion = Globals.applicationVersion;
            }
        }

        _arenasPurchased = UserPrefs.getBool(arenasPurchasedPPKey, false);
        _adsDisabled = UserPrefs.getBool(adsDisabledPPKey, false);
        // Defaults to the load time, which is what CanShowAd receives until an ad has been
        // watched.
        dateOfLastAdShown = UserPrefs.getDate(dateOfLastAdShownPPKey, DateTime.UtcNow);
        playTimeInMinutesAtLastRewardedVideo = UserPrefs.getInt(playTimeInMinutesAtLastRewardedVideoPPKey, 0);

        _totalLivesSpent = UserPrefs.getInt(totalLivesSpentPPKey, 0);
        _totalLivesPurchased = UserPrefs.getInt(totalLivesPurchasedPPKey, 0);
        _totalLivesRewarded = UserPrefs.getInt(totalLivesRewardedPPKey, 0);
        _totalWildcardsSpent = UserPrefs.getInt(totalWildcardsSpentPPKey, 0);
        _totalWildcardsPurchased = UserPrefs.getInt(totalWildcardsPurchasedPPKey, 0);
        _totalWildcardsRewarded = UserPrefs.getInt(totalWildcardsRewardedPPKey, 0);
        _hasMadeAPurchase = UserPrefs.getBool(hasMadeAPurchasePPKey, false);
        livesPackagesPurchased = UserPrefs.getInt(livesPackagesPurchasedPPKey, 0);
        wildcardsPackagesPurchased = UserPrefs.getInt(wildcardsPackagesPurchasedPPKey, 0);
        totalPlayTime = UserPrefs.getInt(totalPlayTimePPKey, 0);
        livesSpentPerPlayTime = UserPrefs.getInt(livesSpentPerPlayTimePPKey, 0);
        livesRewardedPerPlayTime = UserPrefs.getInt(livesRewardedPerPlayTimePPKey, 0);
        _livesSpentPerWildcard = UserPrefs.getInt(livesSpentPerWildcardPPKey, 0);
        _recordAttemptsStarted = UserPrefs.getInt(recordAttemptsStartedPPKey, 0);
        _recordAttemptsAchieved = UserPrefs.getInt(recordAttemptsAchievedPPKey, 0);

        // Pending arena unlocks are saved as comma-separated numbers such as "2,3"; int.Parse
        // throws on anything else.
        string arenasUnlockedAtLevelFinishString = UserPrefs.getString(arenasUnlockedAtLevelFinishPPKey, string.Empty);
        if (arenasUnlockedAtLevelFinishString != string.Empty)
        {
            string[] splitArenasString = arenasUnlockedAtLevelFinishString.Split(',');
            if (splitArenasString != null && splitArenasString.Length != 0)
            {
                arenasUnlockedAtLevelFinish = new List<int>();
                foreach (string arenaNumberString in splitArenasString)
                {
                    arenasUnlockedAtLevelFinish.Add(int.Parse(arenaNumberString));
                }
            }
        }

        // Settings and level data load last; LoadEconomySettings replaces both settings objects on
        // each call.
        LoadEconomySettings();
        LoadUserData();
    }

    /// <summary>
    /// Save info.
    /// </summary>
    private void SaveInfoToPlayerPrefs()
    {
        // Level data and single values first, then settings, with one UserPrefs.Save after all
        // writes.
        SaveUserData();
        SaveEconomySettings();
        UserPrefs.Save();
    }

    private void LoadUserData()
    {
        LoadUserLevelData_CustomEncoding();
    }

    /// <summary>
    /// Restores level data from one encoded string. Missing or empty data builds a fresh array with
    /// record 0, 0 points and every attempt slot at -1; a shorter stored array is extended with
    /// fresh entries so every level number up to Globals.levelsCount can be indexed.
    /// </summary>
    private void LoadUserLevelData_CustomEncoding()
    {
        string fileKey = levelDataKeyPrefix;
        string encoded = UserPrefs.getString(fileKey, string.Empty);

        bool parsedLevelData = Economy.LevelData.Decode(encoded, out userLevelData);
        if (!parsedLevelData)
        {
            //fresh start
            userLevelData = new Economy.LevelData[Globals.levelsCount]; 
            for (int i = 0; i < userLevelData.Length; ++i)
            {
                int[] attemptsPerPoint = new int[EconomySettings.timesCountForEachLevel + 1];
                for (int ii = 0; ii < attemptsPerPoint.Length; ++ii)
                {
                    attemptsPerPoint[ii] = -1;
                }

                // Ids are zero-based indices, matching LevelData.ToString.
                userLevelData[i] = new LevelData(i, 0, 0, attemptsPerPoint, false);
            }
        }
        else
        {
            // adapt for lev 36
            if (userLevelData.Length < Globals.levelsCount)
            {
                Economy.LevelData[] newUserLevelData = new Economy.LevelData[Globals.levelsCount];

                for (int i = 0; i < userLevelData.Length; ++i)
                {
                    newUserLevelData[i] = userLevelData[i];
                }

                for (int i = userLevelData.Length; i < newUserLevelData.Length; ++i)
                {
                    int[] attemptsPerPoint = new int[EconomySettings.timesCountForEachLevel + 1];
                    for (int ii = 0; ii < attemptsPerPoint.Length; ++ii)
                    {
                        attemptsPerPoint[ii] = -1;
                    }

                    newUserLevelData[i] = new LevelData(i, 0, 0, attemptsPerPoint, false);
                }

                userLevelData = newUserLevelData;
            }
        }
    }

    /// <summary>
    /// Leaves userTutorialLevelData null when nothing is stored.
    /// </summary>
    private void LoadUserTutorialLevelData()
    {
        string fileKey = tutorialLevelDataPPKey;
        string encoded = UserPrefs.getString(fileKey, string.Empty);

        if (encoded != null && encoded != string.Empty && !encoded.Equals(string.Empty))
        {
            Economy.TutorialLevelData.Decode(encoded, out userTutorialLevelData);
        }
    }

    /// <summary>
    /// Writes every persistent field; play time comes from the live timer when it exists, so time
    /// played since the last load is included.
    /// </summary>
    private void SaveUserData()
    {
        UserPrefs.setInt(bonusStartPointsPPKey, bonusStartPoints);
        UserPrefs.setInt(livesPPKey, _lives);
        UserPrefs.setInt(wildcardsPPKey, _wildcards);
        UserPrefs.setBool(arenasPurchasedPPKey, _arenasPurchased);
        UserPrefs.setBool(adsDisabledPPKey, _adsDisabled);
        UserPrefs.setDate(dateOfLastAdShownPPKey, dateOfLastAdShown);
        UserPrefs.setInt(playTimeInMinutesAtLastRewardedVideoPPKey, playTimeInMinutesAtLastRewardedVideo);
        UserPrefs.setDate(dateOfFirstLaunchPPKey, dateOfFirstLaunch);
        UserPrefs.setString(applicationVersionPPKey, _applicationVersion);

        UserPrefs.setInt(totalLivesSpentPPKey, _totalLivesSpent);
        UserPrefs.setInt(totalLivesPurchasedPPKey, _totalLivesPurchased);
        UserPrefs.setInt(totalLivesRewardedPPKey, _totalLivesRewarded);
        UserPrefs.setInt(totalWildcardsSpentPPKey, _totalWildcardsSpent);
        UserPrefs.setInt(totalWildcardsPurchasedPPKey, _totalWildcardsPurchased);
        UserPrefs.setInt(totalWildcardsRewardedPPKey, _totalWildcardsRewarded);
        UserPrefs.setBool(hasMadeAPurchasePPKey, _hasMadeAPurchase);
        UserPrefs.setInt(livesPackagesPurchasedPPKey, livesPackagesPurchased);
        UserPrefs.setInt(wildcardsPackagesPurchasedPPKey, wildcardsPackagesPurchased);
        if (playTimeTimer != null)
        {
            UserPrefs.setInt(totalPlayTimePPKey, playTimeTimer.GetTotalPlayTime());
            UserPrefs.setInt(livesSpentPerPlayTimePPKey, livesSpentPerPlayTime);
            UserPrefs.setInt(livesRewardedPerPlayTimePPKey, livesRewardedPerPlayTime);
        }
        else
        {
            UserPrefs.setInt(totalPlayTimePPKey, totalPlayTime);
            UserPrefs.setInt(livesSpentPerPlayTimePPKey, livesSpentPerPlayTime);
            UserPrefs.setInt(livesRewardedPerPlayTimePPKey, livesRewardedPerPlayTime);
        }
        UserPrefs.setInt(livesSpentPerWildcardPPKey, _livesSpentPerWildcard);

        // A null or empty list is stored as an empty string, so granted arenas are not loaded again.
        if (arenasUnlockedAtLevelFinish != null && arenasUnlockedAtLevelFinish.Count > 0)
        {
            string arenasToStore = string.Empty;
            for (int i = 0; i < arenasUnlockedAtLevelFinish.Count - 1; ++i)
            {
                arenasToStore = arenasToStore + arenasUnlockedAtLevelFinish[i] + ",";
            }
            arenasToStore = arenasToStore + arenasUnlockedAtLevelFinish[arenasUnlockedAtLevelFinish.Count - 1];

            UserPrefs.setString(arenasUnlockedAtLevelFinishPPKey, arenasToStore);
        }
        else
        {
            UserPrefs.setString(arenasUnlockedAtLevelFinishPPKey, string.Empty);
        }

        UserPrefs.setInt(recordAttemptsStartedPPKey, _recordAttemptsStarted);
        UserPrefs.setInt(recordAttemptsAchievedPPKey, _recordAttemptsAchieved);

        SaveUserData_CustomEncoding();
    }

    /// <summary>
    /// Stores all level data under the single levelDataKeyPrefix key in the format LevelData.Encode
    /// produces.
    /// </summary>
    private void SaveUserData_CustomEncoding()
    {
        string fileKey = levelDataKeyPrefix;
        string encoded = Economy.LevelData.Encode(userLevelData);

        UserPrefs.setString(fileKey, encoded);
    }

    /// <summary>
    /// Builds fresh current and downloaded settings objects from prefs; the downloaded one becomes
    /// null when LoadFromPlayerPrefs(false) reports failure.
    /// </summary>
    private void LoadEconomySettings()
    {
        currentSettings = new EconomyVariableSettings(economySettingsPPKeyPrefix);
        currentSettings.LoadFromPlayerPrefs(true);

        newSettings = new EconomyVariableSettings(newEconomySettingsPPKeyPrefix);
        if (!newSettings.LoadFromPlayerPrefs(false))
        {
            newSettings = null;
        }
    }

    /// <summary>
    /// Null settings are skipped, so after ApplyNewSettings only the current ones are written.
    /// </summary>
    private void SaveEconomySettings()
    {
        if (currentSettings != null)
        {
            currentSettings.SaveToPlayerPrefs();
        }
        if (newSettings != null)
        {
            newSettings.SaveToPlayerPrefs();
        }
    }

    /// <summary>
    /// Re-scores each stored record with currentSettings and keeps the higher of old and new
    /// points, so a settings change never takes points away: a record worth 2 before and 3 now
    /// becomes 3, one worth 1 now keeps 2.
    /// </summary>
    private void RecalculatePoints()
    {
        int points = 0;

        for (int i = 0; i < userLevelData.Length; ++i)
        {
            points = GetNumberOfPointsForTimeI(i + 1, userLevelData[i].record, currentSettings);
            if (points > userLevelData[i].currentPoints)
            {
                userLevelData[i].currentPoints = points;
            }
        }
    }

    /// <summary>
    /// Grants the wildcards owed for arenas crossed at the last finish and clears the pending list.
    /// If wildcardsForArenaUnlock were 3, two arenas would add 6 capped by maxWildcards, while the
    /// rewarded total grows by the full 6.
    /// </summary>
    private void AddWildcardsForArenaUnlockI()
    {
        if (arenasUnlockedAtLevelFinish != null)
        {
            UnityEngine.Debug.Log("adding wildcards for unlocking arenas :" + arenasUnlockedAtLevelFinish.Count);
            _totalWildcardsRewarded += EconomySettings.wildcardsForArenaUnlock * arenasUnlockedAtLevelFinish.Count;
            AddWildcards(EconomySettings.wildcardsForArenaUnlock * arenasUnlockedAtLevelFinish.Count);
            arenasUnlockedAtLevelFinish.Clear();
            arenasUnlockedAtLevelFinish = null;
        }
    }

    /// <summary>
    /// Same amount as AddWildcardsForArenaUnlockI without granting it; 0 when nothing is pending.
    /// </summary>
    private int GetWildcardsForArenaUnlockI()
    {
        int returnWild = 0;
        if (arenasUnlockedAtLevelFinish != null)
        {
            returnWild += EconomySettings.wildcardsForArenaUnlock * arenasUnlockedAtLevelFinish.Count;
        }
        return returnWild;
    }

    public void Reset()
    {
    }

    #region purchases

    /// <summary>
    /// Created once; later Init calls return early so handlers are not attached twice.
    /// </summary>
    private void InitIAP()
    {
        if (iapManager != null)
        {
            return;
        }
        // Store-specific IAP implementation; purchase, restore and product-list results arrive
        // through the four events subscribed below.
        iapManager = new IAPManagerXiaomi();
        iapManager.PurchaseSuccessEvent += IAPSuccess;
        iapManager.PurchaseFailedEvent += IAPFailed;
        iapManager.RestorePurchaseFinishedEvent += RestoreFinished;
        iapManager.ProductListReceivedEvent += ProductListReceived;
    }

    private void PurchaseProductI(IAPManager.ProductIds productId)
    {
        if (iapManager == null)
        {
            return;
        }

        iapManager.Purchase(productId);
    }

    /// <summary>
    /// Applies a completed purchase. Life and wildcard packs add the product's quantity; RemoveAds
    /// and Unlock grant their flag and bonus lives and wildcards only the first time. Every success
    /// then marks hasMadeAPurchase, logs analytics, saves immediately rather than waiting for a
    /// pause, and raises PurchaseFinishedEvent.
    /// </summary>
    private void IAPSuccess(IAPManager.ProductIds productId)
    {
        int addedLives = 0;
        int addedWildcards = 0;

        switch (productId)
        {
            case IAPManager.ProductIds.LivesPack1:
            case IAPManager.ProductIds.LivesPack2:
            case IAPManager.ProductIds.LivesPack3:
                // The purchased total counts the full quantity even if AddLives caps the balance;
                // CanPurchase refuses packs that would exceed the cap.
                addedLives = iapManager.GetQuantityForProductId(productId);
                AddLives(addedLives);
                _totalLivesPurchased += addedLives;
                livesPackagesPurchased++; //to be used in playtime analytics
                break;
            case IAPManager.ProductIds.WildcardsPack1:
            case IAPManager.ProductIds.WildcardsPack2:
            case IAPManager.ProductIds.WildcardsPack3:
                addedWildcards = iapManager.GetQuantityForProductId(productId);
                AddWildcards(addedWildcards);
                _totalWildcardsPurchased += addedWildcards;
                wildcardsPackagesPurchased++; //to be used in playtime analytics
                break;
            case IAPManager.ProductIds.RemoveAds:
                if (!_adsDisabled)
                {
                    _adsDisabled = true;
                    AddLives(EconomySettings.livesBonusForRemoveAdPurchase);
                    _totalLivesPurchased += EconomySettings.livesBonusForRemoveAdPurchase;
                    AddWildcards(EconomySettings.wildcardsBonusForRemoveAdPurchase);
                    _totalWildcardsPurchased += EconomySettings.wildcardsBonusForRemoveAdPurchase;
                    FireAdsDisabledEvent();
                }
                break;
            case IAPManager.ProductIds.Unlock:
                if (!_arenasPurchased)
                {
                    _arenasPurchased = true;

                    // Whether Unlock also turns off ads is decided by
                    // IAPManager.DoesPurchaseRemoveAds; AdsDisabledEvent is not raised on this
                    // path.
                    if (IAPManager.DoesPurchaseRemoveAds(productId))
                    {
                        _adsDisabled = true;
                    }

                    AddLives(EconomySettings.livesBonusForUnlockPurchase);
                    _totalLivesPurchased += EconomySettings.livesBonusForUnlockPurchase;
                    AddWildcards(EconomySettings.wildcardsBonusForUnlockPurchase);
                    _totalWildcardsPurchased += EconomySettings.wildcardsBonusForUnlockPurchase;
                    FireArenasPurchasedEvent();
                }
                break;
        }

        // Set for every successful purchase, including a one-time product that was already owned.
        _hasMadeAPurchase = true;

        // Pairs the product with the timer's last play-time trigger.
        CustomAnalytics.LogIAPByPlayTime(productId, playTimeTimer.GetLastTimeTrigger());

        SaveInfoToPlayerPrefs();

        FirePurchaseFinishedEvent(true);
    }

    private void IAPFailed()
    {
        FirePurchaseFinishedEvent(false);
    }

    /// <summary>
    /// Only saves and forwards the result to RestorePurchasesFinishedEvent.
    /// </summary>
    private void RestoreFinished(bool success)
    {
        SaveInfoToPlayerPrefs();
        FireRestorePurchasesFinishedEvent(success);
    }

    private void ProductListReceived()
    {
    }

    public delegate void PurchaseFinishedEventHandler(bool success);

    public static event PurchaseFinishedEventHandler PurchaseFinishedEvent;

    private static void FirePurchaseFinishedEvent(bool success)
    {
        if (PurchaseFinishedEvent != null)
        {
            PurchaseFinishedEvent(success);
        }
    }
    #endregion

    #region Social Sharing

    /// <summary>
    /// Created once and subscribed to share results.
    /// </summary>
    private void InitSocial()
    {
        if (socialManager != null)
        {
            return;
        }

        socialManager = new SocialManager();

        socialManager.ShareResultEvent += SharingResult;
    }

    /// <summary>
    /// Remembers whether this share asked for a reward until SharingResult arrives; returns early
    /// when social is not set up.
    /// </summary>
    private void ShareI(SocialManager.SharePlatform platform, bool withReward, string imagePath = "")
    {
        if (socialManager == null)
        {
            return;
        }

        rewardOnSuccess = withReward;
        socialManager.Share(platform, withReward, imagePath);
    }

    bool rewardOnSuccess = false;

    /// <summary>
    /// Logs the outcome, clears the reward flag and passes only success on; no lives or wildcards
    /// are granted here.
    /// </summary>
    private void SharingResult(SocialManager.SharePlatform platform, bool success)
    {
        Debug.Log(platform + " Sharing result " + success + " with reward = " + rewardOnSuccess);

        rewardOnSuccess = false;

        FireSharingFinishedEvent(success);
    }
    #endregion

    #region Notifications

    /// <summary>
    /// Created once with currentSettings, so LoadEconomySettings must have run first; the tampering
    /// check and notification refresh run right after creation.
    /// </summary>
    void InitNotifications()
    {
        if (notificationsManager == null)
        {
            notificationsManager = new NotificationsManager();
            notificationsManager.LoadSettings(currentSettings);
            notificationsManager.CheckForCheating();
            RefreshActiveNotifications();
        }
    }

    #endregion

    #region Ads

    /// <summary>
    /// Gives callers direct access to the AdManager, or null without an instance.
    /// </summary>
    public static AdManager GetAdManager()
    {
        if (instance != null)
        {
            return instance.adManager;
        }
        return null;
    }

    /// <summary>
    /// Created once with currentSettings; later settings changes reach it through ApplyNewSettings.
    /// </summary>
    private void InitAds()
    {
        if (adManager == null)
        {
            adManager = new AdManager();
            adManager.LoadSettings(currentSettings);

            adManager.RewardedVideoFinishedEvent += FinishedWatchingRewardedVideo;
            adManager.FinishedWatchingAdEvent += FinishedWatchingAd;
        }
    }

    private void FinishedWatchingRewardedVideo(bool success)
    {
        FireFinishedWatchingRewardedAdEvent(success);
    }

    /// <summary>
    /// Stamps the finish time that CanShowAd receives before forwarding the event.
    /// </summary>
    private void FinishedWatchingAd()
    {
        dateOfLastAdShown = DateTime.UtcNow;
        FireFinishedWatchingAdEvent();
    }

    #endregion

    #region PlayTimeTimer

    /// <summary>
    /// Reads the live timer; 0 without an instance or a timer.
    /// </summary>
    public static int GetTotalPlayTime()
    {
        if (instance != null)
        {
            if (instance.playTimeTimer != null)
            {
                return instance.playTimeTimer.GetTotalPlayTime();
            }
            else
            {
                Debug.Log("PlayTimeTimer NOT FOUND !!!");
            }
        }
        return 0;
    }

    /// <summary>
    /// Adds the timer component, seeds it with the saved total, subscribes to its triggers and
    /// starts it; only the first call does this, resumes skip it.
    /// </summary>
    private void InitPlayTimeTimer()
    {
        Debug.Log("init play timer");

        if (playTimeTimer == null)
        {
            playTimeTimer = gameObject.AddComponent<EconomyPlayTimeTimer>();
            playTimeTimer.Init(totalPlayTime);
            playTimeTimer.PlayTimeTriggerEvent += PlayTimeChanged;
            playTimeTimer.StartTimer();
        }
    }

    private void StartPlayTimeTimer()
    {
        if (playTimeTimer != null)
        {
            playTimeTimer.StartTimer();
        }
    }

    private void PausePlayTimeTimer()
    {
        if (playTimeTimer != null)
        {
            playTimeTimer.PauseTimer();
        }
    }

    /// <summary>
    /// Called on each play-time trigger. Logs the interval counters with lifetime totals, purchase
    /// state, points and days since first launch, then clears the interval counters; a first launch
    /// three days ago gives playTimeDays 3.
    /// </summary>
    private void PlayTimeChanged(string newPlayTimeString)
    {
        int playTimeDays = Mathf.RoundToInt((float)DateTime.UtcNow.Date.Subtract(dateOfFirstLaunch).TotalDays);
        CustomAnalytics.LogPlayTimeTrigger(
            newPlayTimeString,
            livesRewardedPerPlayTime,
            livesSpentPerPlayTime,
            totalLivesRewarded,
            totalLivesSpent,
            livesPackagesPurchased,
            wildcardsPackagesPurchased,
            _adsDisabled,
            _arenasPurchased,
            totalPoints,
            playTimeDays);
        livesSpentPerPlayTime = 0;
        livesRewardedPerPlayTime = 0;
    }

    #endregion

    #region Level and Game data callbacks

    /// <summary>
    /// Logs lives spent between the previous and the new checkpoint, ignoring events outside
    /// Playing and Finished and repeats of the current checkpoint. Example: at checkpoint 2 with 3
    /// lives spent, reaching 4 logs level, 2, 4 and 3, then zeroes the count. NormalWildcard runs
    /// skip the log but still reset the count.
    /// </summary>
    private void CheckpointReached(int checkPointNumber)
    {
        if (checkPointNumber == -1)
        {
            UnityEngine.Debug.Log("WTF!!! REACHED CHECKPOINT -1:  lastCheckPoint=" + lastCheckPoint + " currentCheckPoint=" + currentCheckPoint);
        }

        if (Game.gameState != GameState.Playing && Game.gameState != GameState.Finished)
        { //prevents unwanted continues to count as new checkpoints 
            return;
        }

        if (currentCheckPoint == checkPointNumber)
        {
            return;
        }

        lastCheckPoint = currentCheckPoint;
        currentCheckPoint = checkPointNumber;

        if (Game.currentGameMode != GameMode.NormalWildcard)
        {
            CustomAnalytics.LogLivesSpentBetweenCheckpoints(Game.currentLevelNumber, lastCheckPoint, currentCheckPoint, _livesSpentPerCheckPoint);
        }

        _livesSpentPerCheckPoint = 0;
    }

    /// <summary>
    /// Reacts to every game state change by comparing previous and current state. Life spending
    /// comes first, then restart handling, then LevelLoading which stops early; after that the
    /// level number must be valid and, for the two normal modes, inside userLevelData before the
    /// entered, started, finished and quit handlers run.
    /// </summary>
    void GameStateChanged()
    {
        GameState prevState = Game.gameStatePrevious;
        GameState currState = Game.gameState;

        // Only Normal mode spends a life, on entering Playing from ReadyToStart or
        // ReadyToContinue; this runs before the level number checks below.
        if (Game.currentGameMode== GameMode.Normal)
        {
            if (currState == GameState.Playing && 
              (prevState == GameState.ReadyToContinue || prevState == GameState.ReadyToStart))
            {
                //only normal mode decreases lives
                ConsumeLife();
            }
        }

        if (prevState == GameState.SpawningForRestart && currState == GameState.ReadyToStart)
        {
            GeneralLevelRestarted();
        }

        // LevelLoading only resets record-attempt state and returns before the level checks.
        if (currState == GameState.LevelLoading)
        {
            GeneralLevelInit();
            return; //nothing can happen here more
        }

        int levelNumber = Game.currentLevelNumber;
        int arrayIndex = levelNumber - 1;

        // -1 means no current level.
        if (levelNumber == -1)
        {
            Log("ERROR : invalid level number!");
            return;
        }

        // Other modes skip the bounds check; the handlers below only act on the two normal modes.
        if (Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
        {
            if (arrayIndex < 0 || arrayIndex >= userLevelData.Length)
            {
                Log("level id not found in levels array");
                return;
            }
        }

        if (currState == GameState.ReadyToStart)
        {
            GeneralLevelEntered(levelNumber);
        }
        else if (prevState == GameState.ReadyToStart && currState == GameState.Playing)
        {
            GeneralLevelStarted(levelNumber);
        }
        else if (prevState == GameState.Playing && currState == GameState.Finished)
        {
            GeneralLevelFinished(levelNumber);
        }
        else if (prevState == GameState.Paused && currState == GameState.NoGame || 
            prevState == GameState.ReadyToContinue && currState == GameState.NoGame) //leaving the level from pause menu
        {
            // Reached when leaving from Paused or ReadyToContinue to NoGame; && binds tighter than
            // || in the test above, so each pair is a separate transition.
            if (Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
            {
                FromPlayQuitToMenu(levelNumber);
            }
        }
    }

    /// <summary>
    /// Runs on LevelLoading, so a record-attempt run never spans two level loads.
    /// </summary>
    void GeneralLevelInit()
    {
        ResetRecordAttemptData();
    }

    /// <summary>
    /// Only Normal and NormalWildcard levels are tracked.
    /// </summary>
    void GeneralLevelEntered(int levelNumber)
    {
        switch (Game.currentGameMode)
        {
            case GameMode.Normal:
            case GameMode.NormalWildcard:
                LevelEntered(levelNumber);
                break;
        }
    }

    /// <summary>
    /// Only Normal and NormalWildcard levels are tracked.
    /// </summary>
    void GeneralLevelStarted(int levelNumber)
    {
        switch (Game.currentGameMode)
        {
            case GameMode.Normal:
            case GameMode.NormalWildcard:
                LevelStarted(levelNumber);
                break;
        }
    }

    /// <summary>
    /// Only Normal and NormalWildcard levels are tracked.
    /// </summary>
    void GeneralLevelFinished(int levelNumber)
    {
        switch (Game.currentGameMode)
        {
            case GameMode.Normal:
            case GameMode.NormalWildcard:
                LevelFinished(levelNumber);
                break;
        }
    }

    /// <summary>
    /// Only Normal and NormalWildcard levels reset the per-checkpoint count here.
    /// </summary>
    void GeneralLevelRestarted()
    {
        switch (Game.currentGameMode)
        {
            case GameMode.Normal:
            case GameMode.NormalWildcard:
                LevelRestarted();
                break;
        }
    }

    void LevelEntered(int levelNumber)
    {
        LogFirstLevelEntry(levelNumber);
    }

    /// <summary>
    /// Resets checkpoint tracking, counts the attempt, opens or continues a record-attempt run, and
    /// outside NormalWildcard logs lives spent before the start as checkpoint 0 to 0.
    /// </summary>
    void LevelStarted(int levelNumber)
    {
        lastCheckPoint = -1;
        currentCheckPoint = 0;

        IncreaseAttempts(levelNumber);
        CheckRecordAttemptStart(levelNumber);

        if (Game.currentGameMode != GameMode.NormalWildcard)
        {
            CustomAnalytics.LogLivesSpentBetweenCheckpoints(levelNumber, 0, 0, _livesSpentPerCheckPoint);
        }

        levelStarted = true;
    }

    /// <summary>
    /// Records a finish. The time is scored with currentSettings and a result of -1 stops here. A
    /// first finish stores time and points; a faster time replaces the record, grants
    /// livesForRecord when the level was already at maximum points, and raises points when the new
    /// time earns more. Attempt counts move into the slot of the points reached, and unless arenas
    /// were bought, arenas whose threshold this finish crossed are listed.
    /// </summary>
    void LevelFinished(int levelNumber)
    {
        int levelIndex = levelNumber - 1;
        float timeInSeconds = Game.levelTime;

        CustomAnalytics.LogFinishTime(levelNumber, timeInSeconds);

        // The fixed number 99 passes CheckpointReached's checks while the state is Finished, so
        // the stretch from the current checkpoint is logged and the count reset.
        CheckpointReached(99);
        CheckRecordAttemptFinish(levelNumber);

        _livesSpentPerCheckPoint = 0;

        int earnedPoints = GetNumberOfPointsForTimeI(levelNumber, timeInSeconds, currentSettings);
        if (earnedPoints == -1)
        {
            Debug.Log("Could not get points for level " + levelNumber); //should not get here
            return;
        }

        // Read before any change so the arena check can compare totals.
        int oldTotalPoints = totalPoints;

        if (userLevelData[levelIndex].record == 0)
        {
            userLevelData[levelIndex].record = timeInSeconds;
            userLevelData[levelIndex].currentPoints = earnedPoints;

            // First finish: the attempts counted in slot 0 move to the slot of the points earned,
            // and lower slots still at -1 become 0 and are logged with zero attempts. Example: 5
            // attempts and 2 points leave slots 0 and 1 at 0 and slot 2 at 5; with 0 points slot 0
            // ends at 5 again.
            int attemptsForNewRecord = userLevelData[levelIndex].attemptsPerPoint[0];

            userLevelData[levelIndex].attemptsPerPoint[0] = -1;

            for (int i = 0; i < earnedPoints; ++i)
            {
                if (userLevelData[levelIndex].attemptsPerPoint[i] == -1)
                {
                    CustomAnalytics.LogPointsEarnedByAttempts(levelNumber, i, 0);
                    userLevelData[levelIndex].attemptsPerPoint[i] = 0;
                }
            }

            CustomAnalytics.LogPointsEarnedByAttempts(levelNumber, earnedPoints, attemptsForNewRecord);
            userLevelData[levelIndex].attemptsPerPoint[earnedPoints] = attemptsForNewRecord;
        }
        else if (timeInSeconds < userLevelData[levelIndex].record)
        {
            // The reward depends on points before this finish, so a faster time that first lifts
            // the level to maximum gives no lives.
            if (userLevelData[levelIndex].currentPoints == EconomySettings.maxPointsForLevel)
            {
                _totalLivesRewarded += currentSettings.livesForRecord;
                livesRewardedPerPlayTime += currentSettings.livesForRecord;
                AddLives(currentSettings.livesForRecord);
            }

            userLevelData[levelIndex].record = timeInSeconds;

            if (earnedPoints > userLevelData[levelIndex].currentPoints)
            {
                int attemptsForNewRecord = -1;
                // Takes the highest filled slot, the one IncreaseAttempts has been adding to.
                // Example with 1 point and slots 0, 3, 4, -1: 4 comes from slot 2, earning 3
                // points clears slot 2, the loop below sets it to 0, and slot 3 gets 4.
                for (int i = userLevelData[levelIndex].attemptsPerPoint.Length - 1; i >= 0; --i)
                {
                    if (userLevelData[levelIndex].attemptsPerPoint[i] != -1)
                    {
                        attemptsForNewRecord = userLevelData[levelIndex].attemptsPerPoint[i];
                        userLevelData[levelIndex].attemptsPerPoint[i] = -1;
                        break;
                    }
                }

                // When every slot is -1 nothing is logged, but the points are still raised below.
                if (attemptsForNewRecord != -1)
                {
                    for (int i = 0; i < earnedPoints; ++i)
                    {
                        if (userLevelData[levelIndex].attemptsPerPoint[i] == -1)
                        {
                            CustomAnalytics.LogPointsEarnedByAttempts(levelNumber, i, 0);
                            userLevelData[levelIndex].attemptsPerPoint[i] = 0;
                        }
                    }

                    CustomAnalytics.LogPointsEarnedByAttempts(levelNumber, earnedPoints, attemptsForNewRecord);
                    userLevelData[levelIndex].attemptsPerPoint[earnedPoints] = attemptsForNewRecord;
                }
                userLevelData[levelIndex].currentPoints = earnedPoints;
            }
        }

        // Rebuilt on every finish, so only thresholds crossed by this finish are pending
        // afterwards; an arena needing 10 points with totals going from 9 to 11 is added.
        if (!arenasPurchased)
        {
            arenasUnlockedAtLevelFinish = new List<int>();
            int newTotalPoints = totalPoints;
            for (int i = 1; i <= Globals.arenaCount; ++i)
            {
                int pointsNeeded = EconomySettings.GetUnlockPointsForArena(i);
                if (oldTotalPoints < pointsNeeded && newTotalPoints >= pointsNeeded)
                {
                    Debug.Log("need to add wildcards for arena " + i);
                    arenasUnlockedAtLevelFinish.Add(i);
                }
            }
        }

        levelStarted = false;
    }

    void LevelRestarted()
    {
        _livesSpentPerCheckPoint = 0;
    }

    /// <summary>
    /// Logs lives spent from the current checkpoint to leaving, only if the level had started and
    /// not in NormalWildcard, then ends the level.
    /// </summary>
    void FromPlayQuitToMenu(int levelNumber)
    {
        if (levelStarted)
        {
            if (Game.currentGameMode != GameMode.NormalWildcard)
            {
                CustomAnalytics.LogLivesSpentCheckpointToExit(levelNumber, currentCheckPoint, _livesSpentPerCheckPoint);
            }
        }

        _livesSpentPerCheckPoint = 0;
        levelStarted = false;
    }

    /// <summary>
    /// Same log when the app goes to the background from a paused level; unlike FromPlayQuitToMenu
    /// it leaves levelStarted unchanged.
    /// </summary>
    void FromPlayQuitFromApp(int levelNumber)
    {
        if (levelStarted)
        {
            
            if (Game.currentGameMode != GameMode.NormalWildcard)
            {
                CustomAnalytics.LogLivesSpentCheckpointToExit(levelNumber, currentCheckPoint, _livesSpentPerCheckPoint);
            }
        }

        _livesSpentPerCheckPoint = 0;
    }

    /// <summary>
    /// Logs the first play of a level once; visited is saved with the level data, so it holds
    /// across app restarts.
    /// </summary>
    void LogFirstLevelEntry(int levelNumber)
    {
        int levelIndex = levelNumber - 1;
        if (!userLevelData[levelIndex].visited)
        {
            CustomAnalytics.LogFirstLevelPlay(levelIndex + 1);
            userLevelData[levelIndex].visited = true;
        }
    }

    /// <summary>
    /// Counts a start in the slot matching the level's progress: slot 0 before the first finish,
    /// slot currentPoints+1 afterwards, turning -1 into 1 or adding one. Levels at maximum points
    /// are not counted. Example: with 1 point and slot 2 at -1, slot 2 becomes 1.
    /// </summary>
    void IncreaseAttempts(int levelNumber)
    {
        int levelIndex = levelNumber - 1;
        int currentLevelPoints = userLevelData[levelIndex].currentPoints; //0 - levelMaxPoints
        if (currentLevelPoints == EconomySettings.maxPointsForLevel)
        {
            //attempts no longer taken into account if max points are achieved for the current level
            return;
        }

        if (userLevelData[levelIndex].record == 0)
        {
            if (userLevelData[levelIndex].attemptsPerPoint[0] == -1)
            {
                userLevelData[levelIndex].attemptsPerPoint[0] = 1;
            }
            else
            {
                userLevelData[levelIndex].attemptsPerPoint[0]++;
            }
        }
        else
        {
            if (userLevelData[levelIndex].attemptsPerPoint[currentLevelPoints + 1] == -1)
            {
                userLevelData[levelIndex].attemptsPerPoint[currentLevelPoints + 1] = 1;
            }
            else
            {
                userLevelData[levelIndex].attemptsPerPoint[currentLevelPoints + 1]++;
            }
        }
    }

    public delegate void FinishedWatchingRewardedAdEventHandler(bool success);

    public static event FinishedWatchingRewardedAdEventHandler FinishedWatchingRewardedAdEvent;

    private static void FireFinishedWatchingRewardedAdEvent(bool success)
    {
        if (FinishedWatchingRewardedAdEvent != null)
        {
            FinishedWatchingRewardedAdEvent(success);
        }
    }

    #endregion

    #region Logging
    /// <summary>
    /// Empty, so calls to it log nothing.
    /// </summary>
    void Log(string message)
    {
    }
    #endregion

    #region Data Getters

    #region Highest Finished Level

    /// <summary>
    /// Returns the cached value; pass refresh=true after finishes to recompute it first.
    /// </summary>
    public static int GetHighestFinishedLevel(bool refresh = false)
    {
        if (refresh)
        {
            RefreshHighestFinishedLevel();
        }
        return highestFinishedLevel;
    }

    /// <summary>
    /// Finds the highest level number with a nonzero record, not the end of a continuous run:
    /// records on levels 1, 2 and 5 give 5. Without an instance the result is 0.
    /// </summary>
    public static void RefreshHighestFinishedLevel()
    {
        highestFinishedLevel = 0;
        if (instance != null)
        {
            for (int i = 1; i <= Globals.levelsCount; ++i)
            {
                LevelData ld = GetLevelData(i);
                if (ld.record > 0)
                {
                    highestFinishedLevel = i;
                }
            }
        }
    }

    #endregion

    #region Lives for reaching record

    public static int livesForRecord
    {
        get
        {
            // if (instance) uses UnityEngine.Object's bool conversion, which is false both for
            // null and for a destroyed object.
            if (instance)
            {
                return instance.currentSettings.livesForRecord;
            }
            return 0;
        }
    }
    #endregion

    #region Notifications
    public static bool IsNotificationReadyAndAvailable(NotificationsManager.NotificationName notificationName)
    {
        if (instance)
        {
            return instance.notificationsManager.IsReadyAndAvailable(notificationName);
        }
        return false;
    }

    /// <summary>
    /// Grants the notification's reward in lives, counts it as rewarded for this interval and in
    /// total, completes the notification and saves at once.
    /// </summary>
    public static void CompleteNotification(NotificationsManager.NotificationName notificationName)
    {
        if (instance)
        {
            int rewardLives = GetNotificationReward(notificationName);

            AddLives(rewardLives);
            instance._totalLivesRewarded += rewardLives;
            instance.livesRewardedPerPlayTime += rewardLives;

            instance.notificationsManager.Complete(notificationName);
            instance.SaveInfoToPlayerPrefs();
        }
    }

    public static void ResetOSNotificationBadgeIcon()
    {
        NotificationsManager.ResetAppBadgeIcon();
    }

    /// <summary>
    /// Replaces any scheduled notification with one for the moment the daily reward is ready again.
    /// </summary>
    public static void ScheduleOSNotificationForDailyReward()
    {
        NotificationsManager.CancelAllLocalNotifications();
        NotificationsManager.RegisterForLocalNotification();
        NotificationsManager.ScheduleDailyRewardLocalNotification(DateTime.Now.AddSeconds(GetNotificationRemainingSeconds(NotificationsManager.NotificationName.DailyReward)));
    }

    public static void DismissNotification(NotificationsManager.NotificationName notificationName)
    {
        if (instance)
        {
            instance.notificationsManager.Dismiss(notificationName);
        }
    }

    public static int GetNotificationRemainingSeconds(NotificationsManager.NotificationName notificationName)
    {
        if (instance)
        {
            return instance.notificationsManager.GetRemainingSeconds(notificationName);
        }
        return -1;
    }

    public delegate void NotificationsEventHandler();

    public static event NotificationsEventHandler ActiveNotificationsChangedEvent;

    public static void FireActiveNotificationsChangedEvent()
    {
        if (ActiveNotificationsChangedEvent != null)
        {
            ActiveNotificationsChangedEvent();
        }
    }

    /// <summary>
    /// Returns whether the manager changed the active set; listeners are notified only in that
    /// case.
    /// </summary>
    public static bool RefreshActiveNotifications()
    {
        bool refreshed = false;
        if (instance)
        {
            refreshed = instance.notificationsManager.RefreshActiveNotifications();
            if (refreshed)
            {
                FireActiveNotificationsChangedEvent();
            }
        }
        return refreshed;
    }

    public static int GetActiveNotificationsCount()
    {
        if (instance)
        {
            return instance.notificationsManager.GetActiveNotificationsCount();
        }
        return 0;
    }

    public static List<NotificationsManager.NotificationName> GetActiveNotifications()
    {
        if (instance)
        {
            return instance.notificationsManager.activeNotifications;
        }
        return null;
    }

    /// <summary>
    /// 0 without an instance.
    /// </summary>
    public static int GetNotificationReward(NotificationsManager.NotificationName notificationName)
    {
        if (instance)
        {
            return instance.notificationsManager.GetReward(notificationName);
        }
        return 0;
    }

    #endregion

    #region Share

    /// <summary>
    /// False until the social manager exists.
    /// </summary>
    public static bool isFacebookAvailable
    {
        get
        {
            if (instance != null && instance.socialManager != null)
            {
                return instance.socialManager.canUseFB;
            }
            return false;
        }
    }

    public static bool isTwitterAvailable
    {
        get
        {
            if (instance != null && instance.socialManager != null)
            {
                return instance.socialManager.canUseTwitter;
            }
            return false;
        }
    }

    #endregion

    #region IAP

    /// <summary>
    /// Refuses packs that would push lives or wildcards over their caps and one-time products
    /// already owned, then leaves the final decision to the IAP manager. If maxLives were 10, 8
    /// lives and a 5-life pack give 13, which is over, so it returns false.
    /// </summary>
    public static bool CanPurchase(IAPManager.ProductIds productId)
    {
        if (instance != null && instance.iapManager != null)
        {
            switch (productId)
            {
                case IAPManager.ProductIds.LivesPack1:
                case IAPManager.ProductIds.LivesPack2:
                case IAPManager.ProductIds.LivesPack3:
                    int addedLives = instance.iapManager.GetQuantityForProductId(productId);
                    if ((lives + addedLives) > EconomySettings.maxLives)
                    {
                        return false;
                    }
                    break;
                case IAPManager.ProductIds.WildcardsPack1:
                case IAPManager.ProductIds.WildcardsPack2:
                case IAPManager.ProductIds.WildcardsPack3:
                    int addedWildcards = instance.iapManager.GetQuantityForProductId(productId);
                    if ((wildcards + addedWildcards) > EconomySettings.maxWildcards)
                    {
                        return false;
                    }
                    break;
                case IAPManager.ProductIds.RemoveAds:
                    if (instance._adsDisabled)
                    {
                        return false;
                    }
                    break;
                case IAPManager.ProductIds.Unlock:
                    if (instance._arenasPurchased)
                    {
                        return false;
                    }
                    break;
            }

            return instance.iapManager.CanPurchase(productId);
        }
        return false;
    }

    public static bool hasMadeAPurchase
    {
        get
        {
            if (instance != null)
            {
                return instance._hasMadeAPurchase;
            }
            return false;
        }
    }

    /// <summary>
    /// Reads the default price for the current language without the instance or the IAP manager.
    /// </summary>
    public static string GetFormattedPriceForProduct(IAPManager.ProductIds productId)
    {
        string result = IAPManager.GetDefaultFormattedPrice(productId, LocalizationManager.GetLanguage());
        return result;
    }

    /// <summary>
    /// -1 without an instance or IAP manager.
    /// </summary>
    public static int GetQuantityForProduct(IAPManager.ProductIds productId)
    {
        if (instance != null && instance.iapManager != null)
        {
            return instance.iapManager.GetQuantityForProductId(productId);
        }
        return -1;
    }

    /// <summary>
    /// Runs CanPurchase again before starting the store flow; the outcome arrives later through
    /// PurchaseFinishedEvent.
    /// </summary>
    public static void PurchaseProduct(IAPManager.ProductIds productId)
    {
        if (instance != null && CanPurchase(productId))
        {
            instance.PurchaseProductI(productId);
        }
    }

    public static void RestorePurchases()
    {
        if (instance != null && instance.iapManager != null)
        {
            instance.iapManager.RestorePurchases();
        }
    }

    public delegate void RestorePurchasesFinishedEventHandler(bool success);

    public static event RestorePurchasesFinishedEventHandler RestorePurchasesFinishedEvent;

    private static void FireRestorePurchasesFinishedEvent(bool success)
    {
        if (RestorePurchasesFinishedEvent != null)
        {
            RestorePurchasesFinishedEvent(success);
        }
    }

    #endregion

    #region Sharing

    /// <summary>
    /// Shares on the specified platform using social media or share page
    /// </summary>
    /// <param name="platform">Platform for sharing via social media</param>
    /// <param name="imagePath">The image taken as screenshot to share with the sharing post</param>
    public static void Share(SocialManager.SharePlatform platform, bool withReward, string imagePath = "")
    {
        if (instance == null)
        {
            return;
        }

        // Rewarded shares go without the screenshot, and Facebook or Twitter shares are silently
        // dropped when that service is unavailable; other platforms always go through.
        // Non-rewarded shares attach ShareScreenshot.screenshotImagePath.
        if (withReward)
        {
            switch (platform)
            {
                case SocialManager.SharePlatform.Facebook:
                    if (isFacebookAvailable)
                    {
                        instance.ShareI(SocialManager.SharePlatform.Facebook, withReward); //no screenshot
                    }
                    break;
                case SocialManager.SharePlatform.Twitter:
                    if (isTwitterAvailable)
                    {
                        instance.ShareI(SocialManager.SharePlatform.Twitter, withReward); //no screenshot
                    }
                    break;
                default:
                    instance.ShareI(platform, withReward); //no screenshot
                    break;
            }
        }
        else
        {
            instance.ShareI(platform, withReward, ShareScreenshot.screenshotImagePath);
        }
    }

    public delegate void SharingFinishedEventHandler(bool success);

    public static event SharingFinishedEventHandler SharingFinishedEvent;

    private static void FireSharingFinishedEvent(bool succes)
    {
        if (SharingFinishedEvent != null)
        {
            SharingFinishedEvent(succes);
        }
    }

    #endregion

    #region Ads

    /// <summary>
    /// False without an ad manager or after ads were removed; otherwise AdManager decides from the
    /// location, the last ad time and the time the app received focus.
    /// </summary>
    public static bool CanShowAd(AdManager.AdLocationName adLocation)
    {
        if (instance == null || instance.adManager == null)
        {
            return false;
        }

        if (instance._adsDisabled)
        {
            //banners should not be shown
            return false;
        }

        return instance.adManager.CanShowAd(adLocation, instance.dateOfLastAdShown, instance.dateAppReceivedFocus);
    }

    public static void ShowAd(AdManager.AdLocationName adLocation)
    {
        if (!CanShowAd(adLocation))
        {
            return;
        }

        instance.adManager.ShowAd(adLocation);
    }

    public delegate void FinishedWatchingAdEventHandler();

    public static event FinishedWatchingAdEventHandler FinishedWatchingAdEvent;

    private static void FireFinishedWatchingAdEvent()
    {
        if (FinishedWatchingAdEvent != null)
        {
            FinishedWatchingAdEvent();
        }
    }

    public static bool isRewardedAdAvailable
    {
        get
        {
            if (instance != null && instance.adManager != null)
            {
                return instance.adManager.CanShowRewardedAd();
            }
            return false;
        }
    }

    /// <summary>
    /// Stores the play-time minutes when the ad is started, not when it finishes; the outcome
    /// arrives later through FinishedWatchingRewardedAdEvent.
    /// </summary>
    public static void ShowRewardedAd()
    {
        if (isRewardedAdAvailable && instance != null && instance.adManager != null)
        {
            instance.adManager.ShowRewardedAd();
            instance.playTimeInMinutesAtLastRewardedVideo = instance.playTimeTimer.GetTotalPlayTimeInMinutes();

        }
    }

    #endregion

    #region MinutesCalculus

    /// <summary>
    /// Play-time minutes, not wall-clock minutes, since the last rewarded ad was started: 130 now
    /// and 100 stored give 30. Returns -1 without an instance.
    /// </summary>
    public static int GetMinutesSinceLastRewardedVideo()
    {
        if (instance == null)
        {
            return -1;
        }

        int currentPlayTimeInMinutes = instance.playTimeTimer.GetTotalPlayTimeInMinutes();
        return currentPlayTimeInMinutes - instance.playTimeInMinutesAtLastRewardedVideo;
    }

    #endregion

    #region Level Timings

    /// <summary>
    /// Prefers the current settings' thresholds and falls back to EconomySettings.timesForLevel
    /// when there is no instance, no settings or no entry for the level; null when neither source
    /// has it.
    /// </summary>
    public static float[] GetPointTimesForLevel(int levelNumber)
    {
        if (instance == null || instance.currentSettings == null)
        {
            if (EconomySettings.timesForLevel != null && EconomySettings.timesForLevel.ContainsKey(levelNumber))
            {
                return EconomySettings.timesForLevel[levelNumber];
            }
        }
        else
        {
            float[] settingsTimes = instance.currentSettings.GetTimesForLevel(levelNumber);
            if (settingsTimes == null)
            {
                if (EconomySettings.timesForLevel != null && EconomySettings.timesForLevel.ContainsKey(levelNumber))
                {
                    return EconomySettings.timesForLevel[levelNumber];
                }
            }
            return settingsTimes;
        }

        return null;
    }


    /// <summary>
    /// Scores a time with currentSettings; -1 without an instance or settings.
    /// </summary>
    public static int GetNumberOfPointsForTime(int levelNumber, float timeInSeconds)
    {
        if (instance != null && instance.currentSettings != null)
        {
            return instance.GetNumberOfPointsForTimeI(levelNumber, timeInSeconds, instance.currentSettings);
        }
        return -1;
    }

    /// <summary>
    /// Turns a time into points against thresholds read as decreasing times: slower than the first
    /// earns 0, at or under the last earns the number of thresholds, otherwise the number of
    /// thresholds met. With 60, 50 and 40: 70 gives 0, 55 gives 1, 45 gives 2 and 40 gives 3. A
    /// zero time, no settings or no thresholds give -1.
    /// </summary>
    private int GetNumberOfPointsForTimeI(int levelNumber, float timeInSeconds, EconomyVariableSettings settings)
    {
        if (settings == null || timeInSeconds == 0f)
        {
            return -1;
        }

        float[] pointTimes = settings.GetTimesForLevel(levelNumber);

        if (pointTimes == null || pointTimes.Length == 0)
        {
            return -1;
        }

        int earnedPoints = -1;

        // Equal to a threshold counts as meeting it.
        if (timeInSeconds > pointTimes[0])
        {
            earnedPoints = 0;
        }
        else if (timeInSeconds <= pointTimes[pointTimes.Length - 1])
        {
            earnedPoints = pointTimes.Length;
        }
        else
        {
            for (int i = 1; i < pointTimes.Length; ++i)
            {
                if (timeInSeconds <= pointTimes[i - 1] && timeInSeconds > pointTimes[i])
                {
                    earnedPoints = i;
                    break;
                }
            }
        }

        return earnedPoints;
    }

    /// <summary>
    /// True for the whole session after a start with a different saved version; nothing here resets
    /// it.
    /// </summary>
    public static bool applicationVersionChanged
    {
        get
        {
            if (instance != null)
            {
                return instance._applicationVersionChanged;
            }
            return false;
        }
    }

    /// <summary>
    /// Lets other code force a save of all economy data.
    /// </summary>
    public static void Save()
    {
        if (instance != null)
        {
            instance.SaveInfoToPlayerPrefs();
        }
    }

    #endregion

    #region LivesAndWildcards Analytics

    /// <summary>
    /// Lets callers read the owed amount before AddWildcardsForArenaUnlock grants it.
    /// </summary>
    public static int GetWildcardsForArenaUnlock()
    {
        if (instance != null)
        {
            return instance.GetWildcardsForArenaUnlockI();
        }
        return 0;
    }

    public static void AddWildcardsForArenaUnlock()
    {
        if (instance != null)
        {
            instance.AddWildcardsForArenaUnlockI();
        }
    }

    /// <summary>
    /// Lifetime counters below return 0 when there is no instance.
    /// </summary>
    public static int totalLivesSpent
    {
        get
        {
            if (instance == null)
            {
                return 0;
            }
            return instance._totalLivesSpent;
        }
    }

    public static int totalLivesPurchased
    {
        get
        {
            if (instance == null)
            {
                return 0;
            }
            return instance._totalLivesPurchased;
        }
    }

    public static int totalLivesRewarded
    {
        get
        {
            if (instance == null)
            {
                return 0;
            }
            return instance._totalLivesRewarded;
        }
    }

    public static int totalWildcardsSpent
    {
        get
        {
            if (instance == null)
            {
                return 0;
            }
            return instance._totalWildcardsSpent;
        }
    }

    public static int totalWildcardsPurchased
    {
        get
        {
            if (instance == null)
            {
                return 0;
            }
            return instance._totalWildcardsPurchased;
        }
    }

    public static int totalWildcardsRewarded
    {
        get
        {
            if (instance == null)
            {
                return 0;
            }
            return instance._totalWildcardsRewarded;
        }
    }

    public static int livesSpentPerWildcard
    {
        get
        {
            if (instance == null)
            {
                return 0;
            }
            return instance._livesSpentPerWildcard;
        }
    }

    #endregion
    #endregion
}
