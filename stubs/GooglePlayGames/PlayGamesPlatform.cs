// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): a social platform that signs in a local
// player and records the scores and achievements reported to it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private class LocalUser : ILocalUser
        {
            public string userName
            {
                get { return authenticated ? "Local player" : string.Empty; }
            }

            public string id
            {
                get { return authenticated ? "local" : string.Empty; }
            }

            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("PlayGames: signed in as " + userName);
                callback(true);
            }
        }

        private class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }

            public bool completed
            {
                get { return percentCompleted >= 100.0; }
            }
        }

        private static PlayGamesPlatform instance;
        private readonly LocalUser user = new LocalUser();
        private readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        // Reported scores by leaderboard id.
        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        static PlayGamesPlatform()
        {
            PluginLoop.Reset += () => instance = null;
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

        public ILocalUser localUser
        {
            get { return user; }
        }

        public void SignOut()
        {
            user.authenticated = false;
            Debug.Log("PlayGames: signed out");
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
            {
                Achievement a;
                if (!achievements.TryGetValue(achievementID, out a))
                    achievements[achievementID] = a = new Achievement { id = achievementID };
                a.percentCompleted = Math.Max(a.percentCompleted, progress);
                Debug.Log("PlayGames: achievement " + achievementID + " " + progress);
            }
            callback(user.authenticated);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(achievements.Values.ToArray<IAchievement>());
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                Scores[board] = score;
                Debug.Log("PlayGames: score " + score + " to " + board);
            }
            callback(user.authenticated);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("PlayGames: achievements UI");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("PlayGames: leaderboard UI");
        }
    }
}
