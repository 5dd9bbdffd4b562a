// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the active
// platform is a local one whose user never signs in, so reports fail.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }

    public sealed class Local : ISocialPlatform
    {
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        public void ShowAchievementsUI() => Debug.Log("Achievements UI: not signed in");
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; } = new SocialPlatforms.Local();
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
    }
}
