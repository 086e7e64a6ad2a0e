// Stand-in for Unity Ads (UnityEngine.Advertisements): Initialize, isInitialized, isSupported, IsReady and Show calling the result callback at once.
// Host side: Advertisement.Ready (default true) says whether an ad is ready once initialized; Advertisement.NextResult
// (default ShowResult.Finished) is the result every shown ad gives; Show when not ready calls back Failed.
// Advertisement.Shown lists the placements shown, in order; Advertisement.Reset() restores all of this and isInitialized.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Host side: whether an ad is ready (after Initialize).</summary>
        public static bool Ready = true;
        /// <summary>Host side: the result a shown ad gives.</summary>
        public static ShowResult NextResult = ShowResult.Finished;
        /// <summary>Host side: placements shown, in order (null for the default placement).</summary>
        public static readonly List<string> Shown = new List<string>();

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && Ready;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result;
            if (IsReady(placementId))
            {
                Shown.Add(placementId);
                result = NextResult;
            }
            else
            {
                result = ShowResult.Failed;
            }
            Debug.Log("Advertisement.Show " + placementId + ": " + result);
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(result);
        }

        /// <summary>Host side: back to the start (not initialized, ready, Finished, nothing shown).</summary>
        public static void Reset()
        {
            isInitialized = false;
            Ready = true;
            NextResult = ShowResult.Finished;
            Shown.Clear();
        }
    }
}
