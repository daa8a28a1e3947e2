// Stand-in for a rewarded-video ad network: an ad "plays" for AdLength seconds of unscaled time, then reports finished.
using System;

namespace Services
{
    public enum AdResult
    {
        Finished,
        Skipped
    }

    public static class AdNetwork
    {
        private static Action<AdResult> pending;
        private static float remaining;

        /// <summary>Starts as env ADS_AVAILABLE != "0"; tests may set it.</summary>
        public static bool Available { get; set; } = ReadEnvironment();

        public static float AdLength = 3f;

        /// <summary>Host-facing: an ad is playing and covers the screen.</summary>
        public static bool IsShowing
        {
            get { return pending != null; }
        }

        public static bool IsReady()
        {
            return Available;
        }

        /// <summary>False (and no callback) when unavailable; else onDone(Finished) after AdLength seconds of unscaled time.</summary>
        public static bool Show(Action<AdResult> onDone)
        {
            if (!Available || pending != null)
            {
                return false;
            }
            pending = onDone ?? (r => { });
            remaining = AdLength;
            return true;
        }

        internal static void Advance(float unscaledDelta)
        {
            if (pending == null)
            {
                return;
            }
            remaining -= unscaledDelta;
            if (remaining <= 0f)
            {
                Action<AdResult> done = pending;
                pending = null;
                done(AdResult.Finished);
            }
        }

        internal static void ResetState()
        {
            pending = null;
            remaining = 0f;
            AdLength = 3f;
            Available = ReadEnvironment();
        }

        private static bool ReadEnvironment()
        {
            return Environment.GetEnvironmentVariable("ADS_AVAILABLE") != "0";
        }
    }
}
