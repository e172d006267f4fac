// Stand-in of UnityEngine.Advertisements (legacy Unity Ads 2.x) for running the game without the engine: shows nothing; the host picks the result and the delay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // Host settings: the result each Show reports, the frames before the callback (0 = during Show),
        // whether ads are ready once initialised, and the placements that are not (null: the default one).
        public static ShowResult nextResult = ShowResult.Finished;
        public static int showDelayFrames = 0;
        public static bool ready = true;
        public static readonly HashSet<string> notReady = new HashSet<string>();

        public static bool isSupported { get; set; } = true;
        public static bool isInitialized { get; set; }

        public static void Initialize(string gameId, bool testMode)
        {
            if (isSupported) isInitialized = true;
        }

        public static bool IsReady() { return IsReady(null); }
        public static bool IsReady(string placementId) { return isInitialized && ready && !notReady.Contains(placementId); }

        public static void Show() { Show(null, null); }

        // Not ready: the callback gets Failed at once. Else logs "Ad shown: <placement>" and reports nextResult.
        public static void Show(string placementId, ShowOptions options)
        {
            Action<ShowResult> callback = options != null ? options.resultCallback : null;
            if (!IsReady(placementId))
            {
                Debug.Log("Ad not ready: " + (placementId ?? "default"));
                if (callback != null) callback(ShowResult.Failed);
                return;
            }
            Debug.Log("Ad shown: " + (placementId ?? "default"));
            ShowResult result = nextResult;
            if (showDelayFrames <= 0) { if (callback != null) callback(result); return; }
            AdvertisementDelay delay = new GameObject("Advertisement (stand-in)").AddComponent<AdvertisementDelay>();
            delay.framesLeft = showDelayFrames;
            delay.callback = callback;
            delay.result = result;
        }
    }

    // Counts the host-set frames in Update, then reports the result and removes itself.
    internal class AdvertisementDelay : MonoBehaviour
    {
        internal int framesLeft;
        internal Action<ShowResult> callback;
        internal ShowResult result;

        void Update()
        {
            if (--framesLeft > 0) return;
            Destroy(gameObject);
            if (callback != null) callback(result);
        }
    }
}
