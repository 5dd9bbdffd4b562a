// Stand-in for the Appodeal SDK (AppodealAds.Unity.Api / .Common), rewarded video only: a video is
// always loaded; show() plays it to its end (VideoSeconds of unscaled frame-loop time), then
// reports the reward (amount 1, named after the placement) and the close to the game's listener.
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int REWARDED_VIDEO = 128;
        /// <summary>How long a video plays, in unscaled seconds.</summary>
        public const float VideoSeconds = 3f;

        private static IRewardedVideoAdListener listener;
        private static int playingSince = -1;
        private static bool playing => playingSince >= 0 && Time.frameCount >= playingSince; // false again after an engine reset

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener rewardedVideoListener) => listener = rewardedVideoListener;

        public static bool isLoaded(int adTypes) => (adTypes & REWARDED_VIDEO) != 0 && !playing;

        public static bool show(int adTypes, string placement)
        {
            if (!isLoaded(adTypes)) return false;
            playingSince = Time.frameCount;
            float end = Time.unscaledTime + VideoSeconds;
            void Play()
            {
                if (Time.unscaledTime < end - 1e-5f) return;
                Engine.FrameTick -= Play;
                playingSince = -1;
                listener?.onRewardedVideoFinished(1, placement);
                listener?.onRewardedVideoClosed(true);
            }
            Engine.FrameTick += Play;
            return true;
        }
    }
}
