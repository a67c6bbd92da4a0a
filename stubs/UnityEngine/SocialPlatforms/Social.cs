// Stand-in for Unity's Social API and UnityEngine.SocialPlatforms (engine not on this machine). The default platform
// is a local one: it signs in a local user and, once signed in, records the reported scores and achievements.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's ILocalUser also has friends, underage, LoadFriends and the IUserProfile members such
    /// as id and state; this stub declares only these three.
    /// </summary>
    public interface ILocalUser
    {
        string userName { get; }
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    /// <summary>
    /// Unity's IAchievement also exposes percentCompleted, hidden, lastReportedDate and
    /// ReportProgress; only id and completed are reachable through it here.
    /// </summary>
    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }

    // Unity's local platform; the Play Games stand-in is the same with its own names.
    public class Local
    {
        class User : ILocalUser
        {
            internal Local platform;

            public string userName
            {
                get { return authenticated ? platform.userName : string.Empty; }
            }

            public bool authenticated
            {
                get { return platform.signedIn; }
            }

            public void Authenticate(Action<bool> callback)
            {
                platform.signedIn = true;
                platform.Log("signed in as " + userName);
                callback?.Invoke(true);
            }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }

            public bool completed
            {
                get { return percentCompleted >= 100.0; }
            }
        }

        readonly string userName, logName;
        readonly User user;
        internal bool signedIn;
        readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        // Reported scores by leaderboard id.
        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        public Local() : this("Local user", "Social")
        {
        }

        protected Local(string userName, string logName)
        {
            this.userName = userName;
            this.logName = logName;
            user = new User { platform = this };
        }

        internal void Log(string message)
        {
            Debug.Log(logName + ": " + message);
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (signedIn)
            {
                Achievement a;
                if (!achievements.TryGetValue(achievementID, out a))
                    achievements[achievementID] = a = new Achievement { id = achievementID };
                a.percentCompleted = Math.Max(a.percentCompleted, progress);
                Log("achievement " + achievementID + " " + progress);
            }
            callback?.Invoke(signedIn);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback?.Invoke(achievements.Values.ToArray<IAchievement>());
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (signedIn)
            {
                Scores[board] = score;
                Log("score " + score + " to " + board);
            }
            callback?.Invoke(signedIn);
        }

        public void ShowAchievementsUI()
        {
            Log("achievements UI");
        }

        public void ShowLeaderboardUI()
        {
            Log("leaderboard UI");
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static Local active;

        static Social()
        {
            EngineHost.ResetHooks += () => active = null;
        }

        /// <summary>
        /// Unity types Active as ISocialPlatform; here it is the concrete Local class, so another
        /// platform must derive from Local to be set.
        /// </summary>
        public static Local Active
        {
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            Active.LoadAchievements(callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
