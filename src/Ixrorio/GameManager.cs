/*
 * Tracks the state of a run (Menu, Started, Paused, Ended, Cinematic), its score, combo, kill
 * streak, energy and difficulty, and drives Time.timeScale from them. Awake loads the high score
 * and free-gift data from PlayerPrefs and subscribes handlers to EventManager events, and
 * OnDestroy removes those handlers and clears the static Singleton. Gameplay events such as
 * damage, kills and pickups change the counters through property setters, which broadcast each
 * change back through EventManager and schedule resets with Invoke. StartGame resets the counters
 * and enters Started, and OnPlayerDeath and QuitLevel save and report the score. The recording
 * helpers check Everyplay.IsSupported first.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;

namespace Ixrorio {
	public class GameManager : MonoBehaviour
	{
		public enum GameState {
			Menu,
			Started,
			Paused,
			Ended,
			Cinematic
		}

		/// <summary>
		/// PlayerPrefs keys; UpdateStats also passes HighScoreKey to the leaderboard as its id.
		/// </summary>
		private const string HighScoreKey = "HighScore";
		private const string LastFreeGiftKey = "LastFreeGift";
		private const string FreeGiftsAwardedKey = "FreeGiftsAwarded";

		/// <summary>
		/// Real time at the previous Update. Scaled deltaTime is zero while timeScale is 0, as in
		/// cinematic mode, so elapsed time is measured from this value.
		/// </summary>
		private float lastRealtimeSinceStartup;

		/// <summary>
		/// Base timeScale, restored by StartGame, ResetGameSpeed and ExitCinematicMode.
		/// </summary>
		public float PlaySpeed = 1.25f;
		/// <summary>
		/// Difficulty added per second of scaled time; at 0.25 the difficulty goes from 0 to the
		/// cap of 10 in 40 scaled seconds.
		/// </summary>
		public float DifficultyRamp = 0.25f;

		/// <summary>
		/// Target timeScale before the difficulty multiplier is applied; Slowdown lowers it for a
		/// while.
		/// </summary>
		private float gameSpeed = 1.0f;
		/// <summary>
		/// Cinematic length in real seconds.
		/// </summary>
		private float cinematicDuration = 0.5f;
		private float cinematicTime;
		private float speedMultiplier = 1.0f;
		/// <summary>
		/// Starts at -1, so a first run that scores 0 still passes the check in UpdateStats and is
		/// saved.
		/// </summary>
		private int highScore = -1;
		private int currentScore;
		private int freeGiftsAwarded;
		private float currentDifficulty;
		private bool enableNotifications = true;
		private DateTime lastFreeGift;

		/// <summary>
		/// The energy needed doubles each time it is filled (10, 20, 40, ...), and StartGame resets
		/// it to startEnergyRequired.
		/// </summary>
		private int startEnergyRequired = 10;
		private int energyRequired = 10;
		private int energy = 0;
		/// <summary>
		/// Each multiple of this combo count fires a combo bonus.
		/// </summary>
		public int comboBonus = 10;
		private int combo = 0;

		private int enemiesKilled = 0;
		private float timeAlive = 0;
		private int killStreak = 0;

		/// <summary>
		/// Stays Paused until Start switches it to Menu.
		/// </summary>
		private GameState state = GameState.Paused;

		/// <summary>
		/// Scales the real-time lerp that moves Time.timeScale toward its target in Update.
		/// </summary>
		public float gameSpeedTransitionSpeed = 4.0f;

		#region Event Handlers
		public bool EnableNotifications {
			get { return enableNotifications; }
			set {
				enableNotifications = value;
			}
		}
		
		public float CurrentDifficulty {
			get { return currentDifficulty; }
			set {
				currentDifficulty = value;
			}
		}

		public int CurrentScore {
			get { return currentScore; }
			set {
				currentScore = value;
				// Only writes through this setter send the score event; StartGame and QuitLevel
				// set the field directly and send none.
				EventManager.TriggerScore(CurrentScore);
			}
		}
		
		public int HighScore {
			get { return highScore; }
			set {
				highScore = value;
			}
		}
		
		public DateTime LastFreeGift {
			get { return lastFreeGift; }
		}
		
		public float SpeedMultiplier {
			get { return speedMultiplier; }
			set {
				speedMultiplier = value;
			}
		}

		public float GameSpeed {
			set {
				gameSpeed = value;
			}
		}

		public int EnergyRequired {
			get { return energyRequired; }
		}

		public int Energy {
			get { return energy; }
			set {
				energy = value;
				// The event carries both the current and the required energy, so listeners can
				// show progress.
				EventManager.TriggerEnergy(Energy, EnergyRequired);
			}
		}

		public int Combo {
			get { return combo; }
			set {
				combo = value;
				EventManager.TriggerCombo(Combo);

				// Each hit after the first restarts a two-second Invoke timer that sets the combo
				// back to 0. Setting the combo to 0 starts no timer.
				if (combo > 0) {
					CancelInvoke("ResetCombo");
					Invoke ("ResetCombo", 2.0f);
					
					// With comboBonus at 10, combos of 10, 20, 30 and so on fire the bonus.
					if (combo % comboBonus == 0) {
						EventManager.TriggerComboBonus();
					}
				}
			}
		}

		private int EnemiesKilled {
			get { return enemiesKilled; }
			set {
				// Writes are dropped outside Started, so kills during a cinematic or after death
				// do not count.
				if (state != GameState.Started) return;

				enemiesKilled = value;

				// Every 20th kill adds 10 points through CurrentScore, which fires the score
				// event, and posts a localized achievement.
				if (enemiesKilled % 20 == 0 && enemiesKilled > 0) {
					string localizedValue = SmartLocalization.LanguageManager.Instance.GetTextValue("EnemyAchievement");
					string achievementText = string.Format(localizedValue, enemiesKilled);
					
					CurrentScore += 10;
					EventManager.TriggerAchievement(achievementText, 10);
				}
			}
		}

		private float TimeAlive {
			get { return timeAlive; }
			set {
				if (state != GameState.Started) return;

				timeAlive = value;

				// The check uses the truncated seconds. At timeScale 1.25 each tick adds 0.8, so a
				// step from 29.6 to 30.4 gives 30 and the award fires.
				int timeCheck = (int)timeAlive;
				if (timeCheck % 30 == 0 && timeCheck > 0) {
					string localizedValue = SmartLocalization.LanguageManager.Instance.GetTextValue("TimeAchievement");
					string achievementText = string.Format(localizedValue, timeCheck);
					
					CurrentScore += 10;
					EventManager.TriggerAchievement(achievementText, 10);
				}
			}
		}

		public int KillStreak {
			get { return killStreak; }
			set {
				killStreak = value;
				EventManager.TriggerKillStreak(KillStreak);

				// Works like Combo: a two-second timer clears the streak after the last kill.
				if (killStreak > 0) {
					CancelInvoke("ResetKillStreak");
					Invoke ("ResetKillStreak", 2.0f);
				}
			}
		}

		public GameState State {
			get { return state; }
		}
		#endregion

		private static GameManager gm = null;
		/// <summary>
		/// Set by GameManagerSpawner and cleared in OnDestroy.
		/// </summary>
		public static GameManager Singleton {
			get { return gm; }
			set { gm = value; }
		}

		// Used for testing purposes only
		public void ForceFreeGift()
		{
			// Moves the last gift 12 hours back, which is longer than the longest NextFreeGift
			// interval of 6 hours, so a gift is due at once.
			lastFreeGift = System.DateTime.Now - TimeSpan.FromHours(12);
		}

		void Awake()
		{
			// Load from prefs
			highScore = PlayerPrefs.GetInt(HighScoreKey, highScore);

			// With no saved value the default is the current ticks, so a first launch counts as a
			// gift given now.
			string lastGiftString = PlayerPrefs.GetString(LastFreeGiftKey, System.DateTime.Now.Ticks.ToString());
			long lastGiftLong;
			// If parsing fails, lastFreeGift keeps its default DateTime value.
			if(long.TryParse(lastGiftString, out lastGiftLong))
				lastFreeGift = new System.DateTime(lastGiftLong);

			freeGiftsAwarded = PlayerPrefs.GetInt(FreeGiftsAwardedKey, 0);

			// Setup listeners
			EventManager.OnPlayerKilled += OnPlayerKilled;
			// Every subscription here is undone in OnDestroy.
			EventManager.OnPlayerDeath += OnPlayerDeath;
			EventManager.OnWarpShipKilled += OnWarpShipKilled;

			EventManager.OnEntKilled += OnEntKilled;
			EventManager.OnEntDamaged += OnEntDamaged;

			EventManager.OnCoinsPickup += OnCoinsPickup;
			EventManager.OnEnergyPickup += OnEnergyPickup;
		}

		// Use this for initialization
		void Start ()
		{ 
			// Sets the real-time baseline so the first Update does not see the whole startup time
			// as elapsed.
			lastRealtimeSinceStartup = Time.realtimeSinceStartup;
			
			state = GameState.Menu;

			if (Everyplay.IsSupported()) {
				// Register a callback for receiving upload completed replays.
				Everyplay.UploadDidComplete += UploadDidComplete;
			}

			UpdateNotifications();
		}

		// Update is called once per frame
		void Update ()
		{
			switch (state)
			{
				case GameState.Started:
				{
					// Scales speed with difficulty: 0 gives 1.0, 4 gives 1.1 and 10 gives 1.25.
					speedMultiplier = 1.0f + 0.25f * CurrentDifficulty / 10.0f;

					// The lerp factor comes from real time because timeScale is the value being
					// changed. At 60 fps it is about 4 × 0.0167 ≈ 0.067 of the gap per frame, and
					// Mathf.Lerp clamps it to at most 1.
					float deltaTime = gameSpeedTransitionSpeed * (Time.realtimeSinceStartup - lastRealtimeSinceStartup);
					Time.timeScale = Mathf.Lerp(Time.timeScale, speedMultiplier * gameSpeed, deltaTime);

					// Steady increase in difficulty
					CurrentDifficulty = Mathf.Clamp(DifficultyRamp * Time.deltaTime + CurrentDifficulty, 0.0f, 10.0f);
					break;
				}

				case GameState.Cinematic:
				{	
					// Counts real time, because timeScale is 0 while the cinematic runs.
					cinematicTime += Time.realtimeSinceStartup - lastRealtimeSinceStartup;

					// Exit when done
					if (cinematicTime > cinematicDuration) {
						// Returns to Started at PlaySpeed.
						ExitCinematicMode();
					}

					break;
				}

				default:
					break;
			}

			// Runs in every state, so time spent paused or in the menu is not added to the next
			// frame's delta.
			lastRealtimeSinceStartup = Time.realtimeSinceStartup;
		}

		void OnDestroy() {
			EventManager.OnPlayerKilled -= OnPlayerKilled;
			EventManager.OnPlayerDeath -= OnPlayerDeath;
			EventManager.OnWarpShipKilled -= OnWarpShipKilled;

			EventManager.OnEntKilled -= OnEntKilled;
			EventManager.OnEntDamaged -= OnEntDamaged;

			EventManager.OnCoinsPickup -= OnCoinsPickup;
			EventManager.OnEnergyPickup -= OnEnergyPickup;
			Everyplay.UploadDidComplete -= UploadDidComplete;

			// Clears the static reference so the spawner in a later scene can create a new
			// manager.
			Singleton = null;
		}

		private void OnDidDismissInterstitial() {
			// Restores gameSpeed without the difficulty multiplier; while Started, Update lerps it
			// back toward the product.
			Time.timeScale = gameSpeed;
		}
		
		private void OnDidDisplayInterstitial() {
			// Freezes scaled time while the interstitial is shown.
			Time.timeScale = 0.0f;
		}
		
		private void UploadDidComplete(int videoId) {
			EventManager.TriggerSharedReplay();
		}
		
		private bool ShouldAllowRatingDialog() {
			// Allowed only on the main menu screen.
			return ScreenManager.CurrentScreen == "MainMenu";
		}
		
		public void UpdateNotifications() {

		}

		#region Utility functions
		public GameEnt CurrentPlayer {
			get {
				if (HyperspaceShip.Singleton != null)
					return HyperspaceShip.Singleton;

				// Null whenever no HyperspaceShip singleton exists.
				return null;
			}
		}

		public Transform CurrentPlayerTarget {
			get {
				if (HyperspaceShip.Singleton != null)
					return HyperspaceShip.Singleton.cachedTransform;

				return null;
			}
		}

		public EntMovement CurrentPlayerTargetMovement {
			get {
				if (HyperspaceShip.Singleton != null)
					return HyperspaceShip.Singleton.movement;

				return null;
			}
		}

		public Vector3 PlayerPosition {
			get {
				GameEnt player = CurrentPlayer;
				if (player != null)
					return player.cachedTransform.position;

				return Vector3.zero;
			}
		}

		public void StartRecording() {
			if (Everyplay.IsSupported()) {
				// A paused recording resumes, and an active one is left alone, so repeated calls
				// do not restart it.
				if (Everyplay.IsPaused()) {
					Everyplay.ResumeRecording();
				} else if (!Everyplay.IsRecording()) {
					// Records at the app's target frame rate.
					Everyplay.SetTargetFPS(Application.targetFrameRate);
					Everyplay.StartRecording();
				}
			}
		}
		
		public void AwardFreeGift(int amount) {
			if (GameStore.Singleton != null) {
				// Coins are given under the "free_gift" reason; nothing happens when no store
				// exists.
				GameStore.Singleton.GiveItem("currency_coin", amount, "free_gift");
			}
		}
		
		public void UpdateLastFreeGift() {
			// Raising the count lengthens the wait that NextFreeGift computes.
			freeGiftsAwarded++;
			lastFreeGift = System.DateTime.Now;
			
			// Save
			PlayerPrefs.SetString(LastFreeGiftKey, lastFreeGift.Ticks.ToString());
			PlayerPrefs.SetInt(FreeGiftsAwardedKey, freeGiftsAwarded);

			UpdateNotifications();
		}

		public DateTime NextFreeGift {
			get {
				int awardInterval = 0;
				int awardHours = 0;

				// Wait after the last gift by gift count: 0 gives 2 minutes, 1 gives 5, 2 gives
				// 30, and 3 or more give 6 hours. With one gift given at time T, the next is due
				// at T + 5 minutes.
				switch(freeGiftsAwarded) {
					case 0: awardInterval = 2; break;
					case 1: awardInterval = 5; break;
					case 2: awardInterval = 30; break;
					case 3: default: awardHours = 6; break;
				}

				// Only one of the two values is nonzero, so adding both yields that single wait.
				return lastFreeGift + TimeSpan.FromMinutes(awardInterval) + TimeSpan.FromHours(awardHours);
			}
		}

		public void PauseRecording() {
			if (Everyplay.IsSupported()) {
				Everyplay.PauseRecording();
			}
		}

		public void ResumeRecording() {
			if (Everyplay.IsSupported()) {
				Everyplay.ResumeRecording();
			}
		}

		public void StopRecording() {
			if (Everyplay.IsSupported()) {
				// The final score is attached as metadata before the recording stops.
				Everyplay.SetMetadata("score", currentScore);
				Everyplay.StopRecording();
			}
		}

		public void ShowSharingModal() {
			if (Everyplay.IsSupported()) {
				Everyplay.ShowSharingModal();
			}
		}

		public void ShowReplay() {
			if (Everyplay.IsSupported()) {
				Everyplay.PlayLastRecording();
			}
		}
		#endregion

		#region Cinematic functions
		public void EnterCinematicMode() {
			state = GameState.Cinematic;
			// Scaled time freezes; Update advances cinematicTime in real time and calls
			// ExitCinematicMode after cinematicDuration.
			Time.timeScale = 0.0f;
			cinematicTime = 0.0f;
			
			EventManager.TriggerEnteredCinematic(cinematicDuration);
		}
		
		public void ExitCinematicMode() {
			state = GameState.Started;
			// Sets PlaySpeed directly; Update then lerps toward speedMultiplier × gameSpeed.
			Time.timeScale = PlaySpeed;
		}
		#endregion

		public void StartGame() {
			// The order matters: counters are reset while state is not yet Started. EnemiesKilled
			// and TimeAlive ignore writes outside Started, so their fields are written directly.
			CurrentDifficulty = 0.0f;
			gameSpeed = PlaySpeed;

			GameEnt.RestartAll();

			// Reset stats
			Combo = 0;
			// Combo and KillStreak go through their setters so listeners see the zeros.
			speedMultiplier = 1.0f;
			KillStreak = 0;
			energyRequired = startEnergyRequired;
			Energy = 0;
			enemiesKilled = 0;
			timeAlive = 0;
			currentScore = 0;
			// Cancels reset timers left over from the previous run.
			CancelInvoke("ResetKillStreak");
			CancelInvoke("ResetCombo");
			CancelInvoke("ResetGameSpeed");

			// Reset time
			Time.timeScale = gameSpeed;
			// Recording begins before state becomes Started and the start event fires.
			StartRecording();
			
			state = GameState.Started;
			EnablePlayer(true);
			
			TrackLevelAction("start");

			CancelInvoke("CountSeconds");
			// InvokeRepeating uses scaled time, so at timeScale 1.25 a tick fires every 0.8 real
			// seconds. CountSeconds adds 1/1.25 = 0.8, keeping TimeAlive in real seconds.
			InvokeRepeating("CountSeconds", 1.0f, 1.0f);
			
			EventManager.TriggerGameStart();
		}

		private void CountSeconds() {
			// Skips the tick at timeScale 0 to avoid dividing by zero.
			if (Time.timeScale > 0)
				TimeAlive += 1.0f/Time.timeScale;
		}

		public void ResumeLevel() {
			// Brings the playlist back to full volume after OnPlayerKilled faded it out.
			MasterAudio.FadePlaylistToVolume(1, 1f);
			// Only gameSpeed is reset here. timeScale stays at 0 from PauseLevel until Update's
			// lerp raises it once the state is Started.
			ResetGameSpeed();
			ResumeRecording();
			state = GameState.Started;
		}
		
		public void QuitLevel() {
			StopRecording();
			UpdateStats();
			// Cleared directly after UpdateStats has reported it, so no score event fires.
			currentScore = 0;
			state = GameState.Menu;
			Time.timeScale = 1.0f;
		}
		
		public void PauseLevel() {
			PauseRecording();
			state = GameState.Paused;
			Time.timeScale = 0;
		}

		public void Slowdown(float slowRate, float seconds) {
			// The slowdown starts at once and also becomes the lerp target in Update.
			Time.timeScale = slowRate;
			gameSpeed = slowRate;
			// The delay is in scaled time: slowRate 0.5 for 2 seconds lasts about 4 real seconds
			// before gameSpeed returns to PlaySpeed.
			Invoke ("ResetGameSpeed", seconds);
		}

		void ResetGameSpeed() {
			gameSpeed = PlaySpeed;
		}
		
		void OnPlayerKilled()
		{
			// Drops the speed targets back to 1 and fades the music when the player is hit.
			speedMultiplier = 1.0f;
			gameSpeed = 1.0f;
			
			MasterAudio.FadePlaylistToVolume(0, 1f);
		}
		
		void OnPlayerDeath()
		{
			// The recording stops before UpdateStats saves and reports the score; then the state
			// becomes Ended and the game-over screen opens.
			TrackLevelAction("gameover");
			EnablePlayer(false);
			StopRecording();
			UpdateStats();
			
			state = GameState.Ended;
			ScreenManager.PushScreen("GameoverMenu");
		}

		void OnEntDamaged(GameEnt ent, GameEnt attacker) {
			// Only damage that counts toward the combo raises it and adds a small shake.
			if (ent != null && ent.CountsTowardsCombo(attacker)) {
				Combo++;
				EventManager.TriggerShake(0.05f, 0.01f);
			}
		}
		
		void OnEnergyPickup(EnergyPickup pickup) {
			Energy++;
			
			// With a requirement of 10, the 10th pickup doubles it to 20, sets Energy to 0 and
			// grants a random powerup. The requirement doubles first, so the energy event reports
			// 0 of 20.
			if (Energy >= EnergyRequired) {
				energyRequired *= 2;
				Energy = 0;
				EventManager.TriggerPowerupType(PowerupPickup.RandomType());
			}
		}
		
		void OnCoinsPickup(CoinPickup pickup) {
			if (GameStore.Singleton != null) {
				GameStore.Singleton.GiveItem("currency_coin", pickup.amount, "pickup");
			}
		}
		
		void OnEntKilled(GameEnt ent, GameEnt attacker) {
			if (ent.CountsTowardsCombo(attacker)) {
				EventManager.TriggerShake(0.15f, 0.005f);
			}
		}
		
		void OnWarpShipKilled(WarpShip ship, GameEnt attacker) {
			// Kills that do not count toward the combo add no points, streak or kill count.
			if (!ship.CountsTowardsCombo(attacker)) return;

			if (ship.points > 0) {
				Debug.Log(ship + " " + ship.points);
				CurrentScore += ship.points;
			}
			
			// The streak counts in any state, while EnemiesKilled drops writes outside Started.
			KillStreak++;
			EnemiesKilled++;
		}
		
		void ResetCombo() {
			Combo = 0;
		}
		void ResetKillStreak() {
			KillStreak = 0;
		}

		void TrackLevelAction(string action, long value = -1) {
			if (AnalyticsManager.Singleton != null)
				AnalyticsManager.Singleton.LogEvent("game", action, string.Empty, value);
		}
		
		void UpdateStats() {
			// The high score is saved only when it is beaten.
			if (currentScore > highScore) {
				PlayerPrefs.SetInt(HighScoreKey, currentScore);
				highScore = currentScore;
			}
			
			// Every finished run's score is reported, whether or not it is a new high.
			if (LeaderboardManager.Singleton != null)
				LeaderboardManager.Singleton.ReportScore(currentScore, HighScoreKey);
		}
		
		void EnablePlayer(bool flag) {
		}
	}
}
