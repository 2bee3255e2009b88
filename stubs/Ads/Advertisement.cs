// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialised; a shown ad plays to the end.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        private static bool _initialized;

        public static void Initialize(string gameId, bool testMode)
        {
            _initialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return _initialized;
        }

        public static void Show(string placementId)
        {
            Show(placementId, null);
        }

        // Nothing is drawn here: showing an ad is logged.
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[Advertisement] shown " + placementId);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(_initialized ? ShowResult.Finished : ShowResult.Failed);
            }
        }
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
