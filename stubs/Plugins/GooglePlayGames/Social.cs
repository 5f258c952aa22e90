// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local user that is never signed in, since no sign-in service is here.
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
        bool underage { get; }
        IUserProfile[] friends { get; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static readonly LocalUserStandIn user = new LocalUserStandIn();

        public static ILocalUser localUser { get { return user; } }

        /// <summary>The local user: "Uninitialized", id "0", and sign-in answers false on the next frame.</summary>
        sealed class LocalUserStandIn : ILocalUser
        {
            public string userName { get { return "Uninitialized"; } }
            public string id { get { return "0"; } }
            public bool isFriend { get { return false; } }
            public UserState state { get { return UserState.Offline; } }
            public bool authenticated { get { return false; } }
            public bool underage { get { return false; } }
            public IUserProfile[] friends { get { return new IUserProfile[0]; } }

            public void Authenticate(Action<bool> callback)
            {
                // The callback always gets false, posted through EngineLoop rather than answered
                // by an active social platform as in Unity, so no user ever signs in.
                if (callback != null) EngineLoop.Post(() => callback(false));
            }

            public void Authenticate(Action<bool, string> callback)
            {
                if (callback != null) EngineLoop.Post(() => callback(false, "No sign-in service is available"));
            }
        }
    }
}
