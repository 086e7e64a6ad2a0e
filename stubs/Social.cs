// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) and the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): a local user who signs in, leaderboards and achievements kept in memory, UIs that only log.
// One local user (id "local-player", name "Player") signs in when Authenticate is called. Reported scores are kept per
// leaderboard id, the best per user; LoadScores returns them ranked (rank 1 = highest value; ties by user id), with
// the local user's own as PlayerScore. Achievements keep the highest
// progress reported per id. Report* while not signed in calls back false and keeps nothing. Sign-in answers on the
// next frame; the other callbacks run at once.
// Social.Active is null until PlayGamesPlatform.Activate() (the game activates it before any use).
// Host side (static, like a server that outlives a launch):
//   PlayGamesPlatform.SignInAllowed (default true)      false: Authenticate calls back false
//   PlayGamesPlatform.Scores[board][userId] = value      reported (or host-given) best scores
//   PlayGamesPlatform.UserNames[userId] = name           names of other players, for LoadUsers
//   PlayGamesPlatform.Achievements[id]                   reported progress
//   PlayGamesPlatform.AchievementsUIShown               times the achievements UI was asked for
//   PlayGamesPlatform.Reset()                            all of the above back to the start; Social.Active = null
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore
    {
        long value { get; }
        string userID { get; }
        int rank { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { TopScores = 1 }
    public enum LeaderboardCollection { Public = 1 }
    public enum LeaderboardTimeSpan { AllTime = 3 }

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }

    public class LeaderboardScoreData
    {
        internal LeaderboardScoreData(bool valid, IScore[] scores, IScore playerScore)
        {
            Valid = valid;
            Scores = scores;
            PlayerScore = playerScore;
        }

        public bool Valid { get; private set; }
        public IScore[] Scores { get; private set; }
        public IScore PlayerScore { get; private set; }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesUserProfile : IUserProfile
    {
        readonly string m_DisplayName;
        readonly string m_PlayerId;

        public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            m_DisplayName = displayName;
            m_PlayerId = playerId;
        }

        public string userName { get { return m_DisplayName; } }
        public string id { get { return m_PlayerId; } }
    }

    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        internal PlayGamesLocalUser() : base(PlayGamesPlatform.LocalUserName, PlayGamesPlatform.LocalUserId, "") { }

        public bool authenticated { get; internal set; }

        public void Authenticate(Action<bool> callback)
        {
            // The answer arrives on the next frame, as a device's sign-in answers later.
            Engine.nextFrame.Add(() =>
            {
                authenticated = PlayGamesPlatform.SignInAllowed;
                Debug.Log("PlayGames: sign-in " + (authenticated ? "succeeded" : "failed"));
                if (callback != null) callback(authenticated);
            });
        }
    }

    public class PlayGamesScore : IScore
    {
        internal PlayGamesScore(string userId, long value, int rank)
        {
            userID = userId;
            this.value = value;
            this.rank = rank;
        }

        public long value { get; private set; }
        public string userID { get; private set; }
        public int rank { get; private set; }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        internal const string LocalUserId = "local-player";
        internal const string LocalUserName = "Player";

        static PlayGamesPlatform s_Instance;

        /// <summary>Host side: false makes sign-in fail.</summary>
        public static bool SignInAllowed = true;
        /// <summary>Host side: leaderboard id to user id to best score.</summary>
        public static readonly Dictionary<string, Dictionary<string, long>> Scores = new Dictionary<string, Dictionary<string, long>>();
        /// <summary>Host side: user id to name, for LoadUsers (the local user is always known).</summary>
        public static readonly Dictionary<string, string> UserNames = new Dictionary<string, string>();
        /// <summary>Host side: achievement id to the highest progress reported.</summary>
        public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
        /// <summary>Host side: how many times the achievements UI was asked for.</summary>
        public static int AchievementsUIShown;

        public static bool DebugLogEnabled { get; set; }

        readonly PlayGamesLocalUser m_LocalUser = new PlayGamesLocalUser();

        PlayGamesPlatform(PlayGamesClientConfiguration configuration) { }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
                return s_Instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_Instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return m_LocalUser; } }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!m_LocalUser.authenticated)
            {
                if (callback != null) callback(false);
                return;
            }
            Dictionary<string, long> users;
            if (!Scores.TryGetValue(board, out users))
            {
                users = new Dictionary<string, long>();
                Scores[board] = users;
            }
            long best;
            if (!users.TryGetValue(LocalUserId, out best) || score > best) users[LocalUserId] = score;
            Debug.Log("PlayGames: score " + score + " reported to " + board);
            if (callback != null) callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!m_LocalUser.authenticated)
            {
                if (callback != null) callback(false);
                return;
            }
            double old;
            if (!Achievements.TryGetValue(achievementID, out old) || progress > old) Achievements[achievementID] = progress;
            Debug.Log("PlayGames: achievement " + achievementID + " progress " + progress);
            if (callback != null) callback(true);
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            var found = new List<IUserProfile>();
            if (m_LocalUser.authenticated)
            {
                foreach (string uid in userIDs)
                {
                    string name;
                    if (uid == LocalUserId) found.Add(new PlayGamesUserProfile(LocalUserName, LocalUserId, ""));
                    else if (UserNames.TryGetValue(uid, out name)) found.Add(new PlayGamesUserProfile(name, uid, ""));
                }
            }
            if (callback != null) callback(found.ToArray());
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
                               LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            if (!m_LocalUser.authenticated)
            {
                callback(new LeaderboardScoreData(false, new IScore[0], null));
                return;
            }

            var ranked = new List<KeyValuePair<string, long>>();
            Dictionary<string, long> users;
            if (Scores.TryGetValue(leaderboardId, out users)) ranked.AddRange(users);
            ranked.Sort((a, b) => a.Value != b.Value ? b.Value.CompareTo(a.Value) : string.CompareOrdinal(a.Key, b.Key));

            var all = new List<IScore>();
            IScore player = null;
            for (int i = 0; i < ranked.Count; i++)
            {
                var score = new PlayGamesScore(ranked[i].Key, ranked[i].Value, i + 1);
                all.Add(score);
                if (ranked[i].Key == LocalUserId) player = score;
            }

            int count = Math.Max(0, Math.Min(rowCount, all.Count));

            callback(new LeaderboardScoreData(true, all.GetRange(0, count).ToArray(), player));
        }

        public void ShowAchievementsUI()
        {
            AchievementsUIShown++;
            Debug.Log("PlayGames: achievements UI");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("PlayGames: leaderboards UI");
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("PlayGames: leaderboard UI " + leaderboardId);
        }

        /// <summary>Host side: no instance, nothing kept, sign-in allowed, Social.Active = null.</summary>
        public static void Reset()
        {
            s_Instance = null;
            Social.Active = null;
            SignInAllowed = true;
            Scores.Clear();
            UserNames.Clear();
            Achievements.Clear();
            AchievementsUIShown = 0;
            DebugLogEnabled = false;
        }
    }
}
