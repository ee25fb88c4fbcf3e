// Stands in for the engine's social API (UnityEngine.Social and UnityEngine.SocialPlatforms) and
// for the Google Play Games plugin behind it: a local platform that signs a local player in and
// keeps the best score per leaderboard and the progress per achievement.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        // Before any platform is activated, calls reach a local platform where nobody is signed in.
        private static ISocialPlatform s_active = new GooglePlayGames.PlayGamesPlatform();

        public static ISocialPlatform Active
        {
            get { return s_active; }
            set { s_active = value; }
        }

        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        // Also forgets the Play Games instance, so the next Activate starts signed out and empty.
        internal static void Reset()
        {
            GooglePlayGames.PlayGamesPlatform.Reset();
            s_active = new GooglePlayGames.PlayGamesPlatform();
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration() { }

        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using UnityEngine;

    public class PlayGamesPlatform : ISocialPlatform
    {
        private const string PlayerName = "Player";

        private static PlayGamesPlatform s_instance;

        private readonly LocalUser m_user = new LocalUser();
        private readonly SortedDictionary<string, long> m_scores = new SortedDictionary<string, long>(StringComparer.Ordinal);
        private readonly SortedDictionary<string, double> m_progress = new SortedDictionary<string, double>(StringComparer.Ordinal);

        internal PlayGamesPlatform() { }

        public ILocalUser localUser => m_user;

        // The configuration carries no options here; the first call creates the instance.
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (s_instance == null)
            {
                s_instance = new PlayGamesPlatform();
            }
        }

        public static PlayGamesPlatform Activate()
        {
            if (s_instance == null)
            {
                s_instance = new PlayGamesPlatform();
            }
            Social.Active = s_instance;
            return s_instance;
        }

        internal static void Reset()
        {
            s_instance = null;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            // The callback runs before ReportScore returns, while the Play Games plugin answers
            // only after the server call completes.
            bool ok = m_user.authenticated;
            if (!ok)
            {
                EngineHost.Print("social", "report score " + board + ": " + score + " refused, not signed in");
            }
            else
            {
                long best;
                if (!m_scores.TryGetValue(board, out best) || score > best)
                {
                    m_scores[board] = best = score;
                }
                EngineHost.Print("social", "report score " + board + ": " + score + " (best " + best + ")");
            }
            Answer(callback, ok);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = m_user.authenticated;
            if (!ok)
            {
                EngineHost.Print("social", "report progress " + achievementID + ": " + Text(progress) + " refused, not signed in");
            }
            else
            {
                double kept;
                if (!m_progress.TryGetValue(achievementID, out kept) || progress > kept)
                {
                    m_progress[achievementID] = kept = progress;
                }
                EngineHost.Print("social", "report progress " + achievementID + ": " + Text(progress) + " (kept " + Text(kept) + ")");
            }
            Answer(callback, ok);
        }

        /// <summary>
        /// Instead of opening the Play Games screen, the best scores are printed, sorted by board
        /// id in ordinal order.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            var lines = new List<string>();
            foreach (var entry in m_scores) lines.Add("leaderboard " + entry.Key + ": " + entry.Value);
            Show("leaderboards", "no score kept", lines);
        }

        public void ShowAchievementsUI()
        {
            var lines = new List<string>();
            foreach (var entry in m_progress) lines.Add("achievement " + entry.Key + ": " + Text(entry.Value));
            Show("achievements", "no progress kept", lines);
        }

        // What a platform screen would list: each kept entry, or that none is kept.
        private void Show(string screen, string none, List<string> lines)
        {
            if (!m_user.authenticated)
            {
                EngineHost.Print("social", screen + " not shown: not signed in");
                return;
            }
            if (lines.Count == 0) lines.Add(screen + ": " + none);
            foreach (var line in lines) EngineHost.Print("social", line);
        }

        private static string Text(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static void Answer(Action<bool> callback, bool result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }

        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            /// <summary>
            /// Sign-in always succeeds at once with no account prompt, unlike Play Games, where it
            /// can fail or the player can cancel it.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                EngineHost.Print("social", "signed in as " + PlayerName);
                Answer(callback, true);
            }
        }
    }
}
