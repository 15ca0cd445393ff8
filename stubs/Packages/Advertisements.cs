// Ads stand-in for Unity Ads (UnityEngine.Advertisements): a video is always ready, and Show calls
// back Finished; a test may set NextResult to Skipped or Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public enum PlacementState { Ready, Waiting }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Not a Unity Ads member: what the next video reports.</summary>
        public static ShowResult NextResult = ShowResult.Finished;
        /// <summary>Not a Unity Ads member: how many videos were shown.</summary>
        public static int Shown;

        public static void Initialize(string gameId) { }
        public static bool IsReady(string placementId) { return true; }
        public static PlacementState GetPlacementState(string placementId) { return PlacementState.Ready; }
        public static void Show(string placementId, ShowOptions options)
        {
            Shown++;
            var result = NextResult;
            NextResult = ShowResult.Finished;
            if (options != null && options.resultCallback != null) options.resultCallback(result);
        }
    }
}
