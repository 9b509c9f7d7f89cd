/*
 * Wraps Unity's Social API to show leaderboards and report scores, with a static Singleton that
 * other code assigns. Every show or report first checks SupportsLeaderboard, which returns false,
 * so these calls return before reaching the platform. Reporting also needs a user who is already
 * authenticated.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Ixrorio {
    public class LeaderboardManager : MonoBehaviour {
        private static System.Action<bool> ln;

				private static LeaderboardManager lm = null;
				public static LeaderboardManager Singleton {
					get { return lm;  }
					set { lm = value; }
				}

        public bool SupportsLeaderboard() {
            return false;
        }

        public void ShowDefaultLeaderboard() {
            if (!SupportsLeaderboard()) { return; }
            Social.ShowLeaderboardUI();
        }

        /// <summary>
        /// When the user isn't signed in, it authenticates first and shows the board only inside
        /// the success callback; a failed sign-in shows nothing.
        /// </summary>
        private void ShowLeaderboard(string leaderboardId, TimeScope timescope) {
            if (!SupportsLeaderboard()) { return; }
            if (!Social.localUser.authenticated) {
                Social.localUser.Authenticate((bool success) => {
                    if (success) {
                        ShowLeaderboardHelper(leaderboardId, timescope);
                    }
                });
            }
            else {
                ShowLeaderboardHelper(leaderboardId, timescope);
            }
        }

        public bool IsLoggedIn() { 
            return (Social.localUser.authenticated); 
        }

        private void ShowLeaderboardHelper(string leaderboardId, TimeScope timescope) {
        }



        public void ReportScore(int score, string leaderboardId) {
            ReportScoreHelper(score, leaderboardId);
        }

        /// <summary>
        /// Never triggers sign-in; the outcome of the report is only written to the log.
        /// </summary>
        private void ReportScoreHelper(int score, string leaderboardId) {
            if (!Social.localUser.authenticated || !SupportsLeaderboard()) { return; }
            Social.ReportScore(score, leaderboardId, (bool success) => {
                Debug.Log(success ? "Reported score successfully" : "Failed to report score");
            });
        }
    }
}
