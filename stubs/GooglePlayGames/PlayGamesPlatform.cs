// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): the engine stand-in's local social platform under
// its own names: it signs in a local player and, once signed in, records the scores and achievements reported to it.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        private static PlayGamesPlatform instance;

        static PlayGamesPlatform()
        {
            EngineHost.ResetHooks += () => instance = null;
        }

        private PlayGamesPlatform() : base("Local player", "PlayGames")
        {
        }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut()
        {
            signedIn = false;
            Log("signed out");
        }
    }
}
