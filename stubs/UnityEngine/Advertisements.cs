// Stand-in for the Unity Ads service (not rebuilt): a rewarded video is always ready; one that is shown prints a
// line and reports Finished to its callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine($"[Ads] video '{placementId}' shown, finished");
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
