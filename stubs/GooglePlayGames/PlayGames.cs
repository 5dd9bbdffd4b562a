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

    public struct SavedGameMetadataUpdate
    {
        public string UpdatedDescription { get; private set; }
        public byte[] UpdatedPngCoverImage { get; private set; }
        public TimeSpan? UpdatedPlayedTime { get; private set; }

        public struct Builder
        {
            private SavedGameMetadataUpdate update;
            public Builder WithUpdatedDescription(string description) { update.UpdatedDescription = description; return this; }
            public Builder WithUpdatedPngCoverImage(byte[] png) { update.UpdatedPngCoverImage = png; return this; }
            public Builder WithUpdatedPlayedTime(TimeSpan playedTime) { update.UpdatedPlayedTime = playedTime; return this; }
            public SavedGameMetadataUpdate Build() => update;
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

    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public ISavedGameClient SavedGame { get; } = new SignedOutSavedGames();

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
