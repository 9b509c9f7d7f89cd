/*
 * Fills a leaderboard panel with the local player's entry and one row per configured rank, loaded
 * asynchronously through GameCenterManager. Start hooks two static score events and blanks every
 * row. If the local user is signed in it requests scores at once; otherwise it shows sign-in
 * instructions and requests scores after a successful sign-in. The event handlers write name,
 * score and rank into child labels through SetScore, pairing ranks with playerScores by index.
 */
using UnityEngine;

namespace Ixrorio {
	public class GameLeaderboard : MonoBehaviour {
		public Transform userScore;
		public Transform[] playerScores;
		/// <summary>
		/// Rank positions to request, paired index by index with playerScores; e.g. ranks {1, 5}
		/// puts the rank 5 entry into playerScores[1].
		/// </summary>
		public int[] ranks;
		public UIButton browseButton;
		public GameObject loginInstructions;

		void Start() {
			EventDelegate.Add (browseButton.onClick, OnBrowse);

			GameCenterManager.OnPlayerScoreLoaded += OnPlayerScoreLoaded;
			GameCenterManager.OnScoresListLoaded += OnScoresListLoaded;

			ClearScores();

			if (Social.localUser.authenticated) {
				loginInstructions.SetActive(false);
				UpdateScores();
			}
			else {
				loginInstructions.SetActive(true);
				// If sign-in fails, the instructions stay visible and no scores are requested.
				Social.localUser.Authenticate((bool success) => {
					if (success) {
						loginInstructions.SetActive(false);
						UpdateScores();
					}
				});
			}
		}

		void OnDestroy() {
			// The events are static, so unhooking them here stops them calling into a destroyed
			// panel.
			GameCenterManager.OnPlayerScoreLoaded -= OnPlayerScoreLoaded;
			GameCenterManager.OnScoresListLoaded -= OnScoresListLoaded;
		}

		void ClearScores() {
			SetScore(userScore, string.Empty, string.Empty, string.Empty);

			for (int i = 0; i < playerScores.Length; i++) {
				SetScore(playerScores[i], string.Empty, string.Empty, string.Empty);
			}
		}

		void UpdateScores() {				
			UpdatePlayerScore();
			UpdateTopScores();
		}

		/// <summary>
		/// A null row, or a missing Name, Score or Rank child or label, is skipped silently, so a
		/// row may show any subset of the three fields.
		/// </summary>
		void SetScore(Transform t, string name, string score, string rank) {
			if (t == null) {
				return;
			}

			Transform nameField = t.Find("Name");
			Transform scoreField = t.Find("Score");
			Transform rankField = t.Find("Rank");

			if (nameField != null && nameField.GetComponent<UILabel>() != null) {
				nameField.GetComponent<UILabel>().text = name;
			}
			if (scoreField != null && scoreField.GetComponent<UILabel>() != null) {
				scoreField.GetComponent<UILabel>().text = score;
			}
			if (rankField != null && rankField.GetComponent<UILabel>() != null) {
				rankField.GetComponent<UILabel>().text = rank;
			}
		}

		void UpdatePlayerScore() {
			GameCenterManager.LoadCurrentPlayerScore("HighScore", GK_TimeSpan.ALL_TIME, GK_CollectionType.GLOBAL);
		}

		void UpdateTopScores() {
			for (int i = 0; i < ranks.Length; i++) {
				int rank = ranks[i];
				// Each request covers only the single position rank..rank, and its results come
				// back through OnScoresListLoaded.
				GameCenterManager.LoadScore ("HighScore", rank, rank, GK_TimeSpan.ALL_TIME, GK_CollectionType.GLOBAL);
			}
		}

		void OnScoresListLoaded(ISN_Result res) {
			if (res == null || !res.IsSucceeded) {
				Debug.Log("Failed to load score list");
				return;
			}

			Debug.Log("Score loaded");

			GK_Leaderboard l = GameCenterManager.GetLeaderboard("HighScore");

			// Every list event re-reads all configured ranks and rewrites each row for which
			// GetScore returns a score with a player id and a value.
			for (int i = 0; l != null && i < ranks.Length; i++) {
				GK_Score s = l.GetScore(ranks[i], GK_TimeSpan.ALL_TIME, GK_CollectionType.GLOBAL);

				if (s != null && s.playerId != null && s.score != null) {
					// The row is chosen from the score's own rank, not from ranks[i].
					Transform t = GetScoreField(s.rank);

					if (t != null) {
						SetScore(t, s.playerId, s.score.ToString(), s.rank.ToString());
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the row at the first index whose rank matches. Returns null if the rank isn't
		/// configured or if that index is past the end of playerScores.
		/// </summary>
		Transform GetScoreField(int rank) {
			for (int i = 0; i < ranks.Length; i++) {
				if (ranks[i] == rank) {
					if (i < playerScores.Length) {
						return playerScores[i];
					}
					break;
				}
			}

			return null;
		}
				
		void OnPlayerScoreLoaded(GK_PlayerScoreLoadedResult result) {			
			if (result == null || !result.IsSucceeded) {
				Debug.Log("Failed to load player score");
				return;
			}
			
			GK_Score s = result.loadedScore;
			
			if (s != null && s.playerId != null && s.score != null) {
				SetScore(userScore, s.playerId, s.score.ToString(), s.rank.ToString());
			}
		}

		void OnBrowse() {
			if (LeaderboardManager.Singleton != null) {
				LeaderboardManager.Singleton.ShowDefaultLeaderboard();
			}
		}
	}
}
