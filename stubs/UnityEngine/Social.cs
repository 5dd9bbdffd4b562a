// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the active
// platform is Google Play Games' (stubs/GooglePlayGames), whose user never signs in, so reports fail.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; } = new GooglePlayGames.PlayGamesPlatform();
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
    }
}
