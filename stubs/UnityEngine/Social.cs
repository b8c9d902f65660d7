// Stand-in for the engine's Social API: a local user that signs in at once (the sign-in service stand-in builds on it).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        bool signedIn;
        public bool authenticated { get { return signedIn; } }
        public void SetAuthenticated(bool value) { signedIn = value; }
        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            if (callback != null) callback(true);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static SocialPlatforms.ILocalUser user = new SocialPlatforms.Impl.LocalUser();
        internal static void ResetStandIn() { user = new SocialPlatforms.Impl.LocalUser(); }
        public static SocialPlatforms.ILocalUser localUser { get { return user; } }
    }
}
