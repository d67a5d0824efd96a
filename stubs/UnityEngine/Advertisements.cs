// Stand-in for the Unity Ads service (not rebuilt): a rewarded video is always ready; one that is shown prints a
// line and reports Finished to its callback.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        // The placements shown since the last reset, for tests.
        public static readonly List<string> Shown = new List<string>();
        public static bool IsReady(string placementId = null) => true;
        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            Shown.Add(placementId);
            Console.WriteLine($"[Ads] video '{placementId}' shown, finished");
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
        public static void HostReset() => Shown.Clear();
    }
}
