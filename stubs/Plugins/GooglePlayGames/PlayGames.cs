// Stand-in for the Google Play Games plug-in: configuration and platform calls; there is no sign-in service here.
using System;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            bool savedGames;
            public Builder EnableSavedGames() { savedGames = true; return this; }
            /// <summary>
            /// RequestEmail, RequestServerAuthCode, RequestIdToken and WithInvitationDelegate
            /// ignore their arguments in this stub. Only the saved-games flag reaches the built
            /// configuration.
            /// </summary>
            public Builder RequestEmail() { return this; }
            public Builder RequestServerAuthCode(bool forceRefresh) { return this; }
            public Builder RequestIdToken() { return this; }
            public Builder WithInvitationDelegate(Delegate d) { return this; }
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { EnableSavedGames = savedGames };
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform
    {
        static PlayGamesPlatform sInstance;
        static PlayGamesClientConfiguration sConfig = PlayGamesClientConfiguration.DefaultConfiguration;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return sInstance ?? (sInstance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            sConfig = configuration;
            if (sInstance == null) sInstance = new PlayGamesPlatform();
        }

        /// <summary>Makes this the active social platform (Social.localUser then answers through it).</summary>
        public static PlayGamesPlatform Activate()
        {
            if (DebugLogEnabled) Debug.Log("[Play Games stand-in] activated; no sign-in service is present");
            return Instance;
        }

        public PlayGamesClientConfiguration Configuration { get { return sConfig; } }

        public bool IsAuthenticated() { return Social.localUser.authenticated; }

        public void Authenticate(Action<bool> callback) { Social.localUser.Authenticate(callback); }
        public void Authenticate(Action<bool, string> callback) { Social.localUser.Authenticate(callback); }

        public void SignOut()
        {
            if (DebugLogEnabled) Debug.Log("[Play Games stand-in] sign out");
        }

        public string GetUserId() { return Social.localUser.id; }
        public string GetUserDisplayName() { return Social.localUser.userName; }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    internal static class NamespacePlaceholder { }
}
