// Stand-in for Unity's Social API: the local user signs in when asked; scores and the leaderboard UI are printed.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public enum TimeScope { Today, Week, AllTime }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                Console.Out.WriteLine("[Social] Authenticate");
                authenticated = true;
                // Sign-in always succeeds at once, with no platform involved, whereas Unity's
                // result depends on the active social platform.
                callback(true);
            }
        }

        static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.Out.WriteLine("[Social] ReportScore " + score + " to " + board);
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            Console.Out.WriteLine("[Social] ShowLeaderboardUI");
        }
    }
}
