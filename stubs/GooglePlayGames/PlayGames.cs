// Stand-in for Google Play Games (GooglePlayGames, .BasicApi, .BasicApi.SavedGame): the player is
// never signed in, so every saved-game request answers AuthenticationError through its callback.
using System;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy { UseLongestPlaytime }
    public enum SavedGameRequestStatus { Success = 1, AuthenticationError = -3 }
    public enum SelectUIStatus { SavedGameSelected = 1, AuthenticationError = -3 }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        string Description { get; }
        string CoverImageURL { get; }
    }

    /// <summary>What a commit would change; nothing reads it, as no commit is made signed out.</summary>
    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            /// <summary>
            /// Each With call returns the builder unchanged, and Build gives an empty update. The
            /// Play Games builder keeps the description, cover image and played time for the
            /// commit.
            /// </summary>
            public Builder WithUpdatedDescription(string description) => this;
            public Builder WithUpdatedPngCoverImage(byte[] png) => this;
            public Builder WithUpdatedPlayedTime(TimeSpan playedTime) => this;
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate();
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, BasicApi.DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.SavedGame;

    /// <summary>The platform that Social.Active holds.</summary>
    public class PlayGamesPlatform : UnityEngine.SocialPlatforms.ISocialPlatform
    {
        public ISavedGameClient SavedGame { get; } = new SignedOutSavedGames();
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        public void ShowAchievementsUI() => UnityEngine.Debug.Log("Achievements UI: not signed in");

        private sealed class SignedOutSavedGames : ISavedGameClient
        {
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
                => callback(SavedGameRequestStatus.AuthenticationError, null);
            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
                => completedCallback(SavedGameRequestStatus.AuthenticationError, null);
            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
                => callback(SavedGameRequestStatus.AuthenticationError, null);
            public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
                => callback(SelectUIStatus.AuthenticationError, null);
        }
    }
}
