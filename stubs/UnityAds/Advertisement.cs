// Stand-in for Unity Ads: ready once initialized; showing an ad prints and reports it finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public bool pause { get; set; }
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool initialized;

        public static bool isSupported { get { return true; } }

        public static void Initialize(string appId, bool testMode)
        {
            initialized = true;
            Console.Out.WriteLine("[UnityAds] Initialize " + appId + (testMode ? " (test mode)" : ""));
        }

        public static bool IsReady(string zoneId) { return initialized; }

        public static void Show(string zoneId, ShowOptions options)
        {
            Console.Out.WriteLine("[UnityAds] Show " + zoneId);
            // The zone id is ignored and every ad ends at once as Finished; Unity Ads reports what
            // the viewer actually did.
            if (options != null && options.resultCallback != null)
                options.resultCallback(ShowResult.Finished);
        }
    }
}
