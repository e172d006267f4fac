// Stand-in of the phone's share sheet for running the game without the phone: records and logs each share, answers at once.
using System;
using UnityEngine;

namespace PhoneServices
{
    public static class ShareSheet
    {
        public class ShareInfo
        {
            public string service;    // "facebook", "twitter" or "other"
            public string text;
            public string imagePath;
        }

        /// <summary>The most recent share (null before any).</summary>
        public static ShareInfo lastShare;
        /// <summary>Number of shares so far.</summary>
        public static int shareCount;
        /// <summary>What the next shares answer (set by the host; true = posted, false = cancelled).</summary>
        public static bool result = true;

        /// <summary>Shows the share sheet for service with the text and image; onResult gets the answer at once.</summary>
        public static void Share(string service, string text, string imagePath, Action<bool> onResult)
        {
            lastShare = new ShareInfo { service = service, text = text, imagePath = imagePath };
            shareCount++;
            Debug.Log("Share to " + service + ": " + imagePath);
            if (onResult != null) onResult(result);
        }

        /// <summary>Forgets the shares and sets the result back to true (for tests).</summary>
        public static void Reset()
        {
            lastShare = null;
            shareCount = 0;
            result = true;
        }
    }
}
