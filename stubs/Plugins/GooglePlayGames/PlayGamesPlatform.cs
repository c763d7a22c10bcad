// Stand-in for Google Play Games for Unity: PlayGamesPlatform, PlayGamesClientConfiguration, Achievement and the
// saved-game API (GooglePlayGames.BasicApi.SavedGame). There is no Google Play here: the user is not signed in,
// so there is no saved-game client and no achievement to read.
using System;

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.SavedGame;

    public class PlayGamesPlatform
    {
        static PlayGamesPlatform s_Instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return s_Instance; }
        }

        public PlayGamesClientConfiguration Configuration { get; private set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_Instance = new PlayGamesPlatform();
            s_Instance.Configuration = configuration;
        }

        public static PlayGamesPlatform Activate()
        {
            if (s_Instance == null)
            {
                InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
            }
            return s_Instance;
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        /// <summary>Saved games of the signed-in user; null when nobody is signed in.</summary>
        public ISavedGameClient SavedGame
        {
            get { return null; }
        }

        public Achievement GetAchievement(string achievementId)
        {
            return null;
        }

        public void SignOut()
        {
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            bool m_EnableSavedGames;

            public Builder EnableSavedGames()
            {
                m_EnableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
                config.EnableSavedGames = m_EnableSavedGames;
                return config;
            }
        }
    }

    public class Achievement
    {
        public int CurrentSteps;
        public int TotalSteps;
    }

    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime, UseOriginal, UseUnmerged, UseManual, UseLastKnownGood, UseMostRecentlySaved
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        DateTime LastModifiedTimestamp { get; }
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData,
        ISavedGameMetadata unmerged, byte[] unmergedData);

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
            ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }
}
