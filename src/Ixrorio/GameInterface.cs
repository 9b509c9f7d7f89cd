/*
 * Runs the in-game HUD: Awake subscribes handlers to EventManager's static events, hides every
 * widget and schedules PreGame at 1 s and StartGame at 2 s, and OnDestroy removes the same sixteen
 * handlers. The pre-game event resets the HUD, shows "Ready" and enables controls; the game-start
 * event shows "Go", and the player-killed event disables controls again. The score label counts
 * toward GameManager's score one point per tick, and pickup icons spawned in the "ui" pool fly
 * from their world position onto the HUD. Combo events fill a meter; a combo bonus arms the super
 * weapon button, and firing it returns the button and meter to the uncharged state that Reset sets
 * up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using PathologicalGames;

namespace Ixrorio
{
    /// <summary>
    /// Class for game screen user interface
    /// </summary>
    public class GameInterface : ScreenController
    {
        /// <summary>
        /// Awake sets this field and OnDestroy sets it to null, so while more than one instance
        /// exists it refers to whichever ran Awake last.
        /// </summary>
        private static GameInterface gameInterface;
        public static GameInterface Singleton { get { return gameInterface; } set { gameInterface = value; } }

        public Camera uiCamera;
        public UIButton pauseButton;
        public Transform hypeTutorial1;
        public UILabel upgradeLabel;
        public Transform hyperspaceShotReadyEffect;
        public EnergyBarToolkitNGUIAnchor hyperspaceComboBar;
        public UIButton hyperspaceSuperWeaponButton;
        public UILabel scoreLabel;
        public UILabel scoreBuffer;
        public UILabel comboCounter;
        public UILabel comboTitle;
        public UILabel superWeaponTitle;
        public UILabel goLabel;
        public UILabel readyLabel;
        public GameObject energyContainer;
        public UIProgressBar energyProgress;
        public GameObject energyIcon;
        public GameObject multiKill;
        public UILabel multiKillLabel;
        public GameObject achievement;
        public UILabel achievementTitle;
        public UILabel achievementPoints;
        public UISprite screenFlash;
        public AudioClip upgradeSound;
        public AudioClip energyCollectSound;
        // weapon time countdown
        int weaponTimeleft = 0;
        // score countup
        int currentScore = 0;
        // ugly but keeps the interface simple
        EnergyBar hyperspaceComboEnergyBar;
        /// <summary>
        /// Written only by EnableControls. While false, Update stops right after base.Update, so
        /// the pause key, tap steering and the Special1 key are all ignored.
        /// </summary>
        bool enableControls = true;
        /// <summary>
        /// Icons currently flying in AnimateWorldToScreen or AnimateScreenToWorld. Each coroutine
        /// removes its own entry when it ends; Reset deactivates every entry and then clears the
        /// list.
        /// </summary>
        private List<Transform> activeAnimations = new List<Transform>();
        // the running screen flash
        Coroutine flash;

        /// <summary>
        /// Object awake.
        /// </summary>
        void Awake()
        {
            Singleton = this;
            // EventManager's events are static, so each handler added here keeps this component
            // referenced until OnDestroy removes it. Any new subscription needs a matching removal
            // there, or it will be called on a destroyed object.
            EventManager.OnGameStart += OnGameStart;
            EventManager.OnPlayerKilled += OnPlayerKilled;
            EventManager.OnPreGame += OnPreGame;
            EventManager.OnHyperspaceTutorial += OnHyperspaceTutorial;
            EventManager.OnWeaponPickup += OnWeaponPickup;
            EventManager.OnCoinsPickup += OnCoinsPickup;
            EventManager.OnEnergyPickup += OnEnergyPickup;
            EventManager.OnEnergy += OnEnergy;
            EventManager.OnPowerup += OnPowerup;
            EventManager.OnPowerupType += OnPowerupType;
            EventManager.OnKillStreak += OnKillStreak;
            EventManager.OnCombo += OnCombo;
            EventManager.OnComboBonus += OnComboBonus;
            EventManager.OnAchievement += OnAchievement;
            EventManager.OnScore += OnScore;
            EventManager.OnScreenFlash += OnScreenFlash;

            ClearDynamicFields();
            // This must run before EnableControls below, because EnableControls uses
            // hyperspaceComboEnergyBar without a null check.
            hyperspaceComboEnergyBar = hyperspaceComboBar.energyBar.GetComponent<EnergyBar>();
            hyperspaceComboBar.gameObject.SetActive(false);
            hyperspaceComboEnergyBar.gameObject.SetActive(false);
            hyperspaceSuperWeaponButton.gameObject.SetActive(false);
            hypeTutorial1.gameObject.SetActive(false);
            comboCounter.gameObject.SetActive(false);
            comboTitle.gameObject.SetActive(false);
            superWeaponTitle.gameObject.SetActive(false);
            goLabel.gameObject.SetActive(false);
            readyLabel.gameObject.SetActive(false);
            upgradeLabel.gameObject.SetActive(false);
            scoreLabel.gameObject.SetActive(false);
            scoreBuffer.gameObject.SetActive(false);
            pauseButton.gameObject.SetActive(false);
            energyContainer.SetActive(false);
            multiKill.SetActive(false);
            achievement.SetActive(false);
            // create UI pool
            PathologicalGames.PoolManager.Pools.Create("ui");
            // Keeps the HUD hidden and input blocked until OnPreGame enables them. If no
            // HyperspaceShip exists yet, EnableControls returns early and enableControls stays
            // true.
            EnableControls(false);
            // Invoke runs on scaled time. StartGame also schedules the tutorial 1.25 s later, so
            // the default sequence is pre-game at 1 s, start at 2 s and tutorial at about 3.25 s.
            Invoke("PreGame", 1f);
            Invoke("StartGame", 2f);
        }

        /// <summary>
        /// Trigger pre-game event after delay.
        /// </summary>
        void PreGame()
        {
            // Without a GameManager no pre-game event fires, so the HUD stays in the hidden state
            // that Awake set up.
            if (GameManager.Singleton != null)
            {
                EventManager.TriggerPreGame();
            }
        }

        /// <summary>
        /// Start game.
        /// </summary>
        void StartGame()
        {
            if (GameManager.Singleton != null)
            {
                GameManager.Singleton.StartGame();
            }

            // Scheduled whether or not a GameManager exists.
            Invoke("OnHyperspaceTutorial", 1.25f);
        }

        /// <summary>
        /// Handle player killed event.
        /// </summary>
        void OnPlayerKilled()
        {
            // Hides the score, pause and hyperspace widgets and blocks input; only the next
            // pre-game event turns them back on.
            EnableControls(false);
        }

        /// <summary>
        /// Clears dynamic gameplay fields.
        /// </summary>
        private void ClearDynamicFields()
        {
            // The flash is hidden by alpha and left active; FlashScreen sets the colour, and with
            // it the alpha, again for each flash.
            screenFlash.alpha = 0f;
            comboCounter.gameObject.SetActive(false);
            comboTitle.gameObject.SetActive(false);
            superWeaponTitle.gameObject.SetActive(false);
            hyperspaceComboBar.gameObject.SetActive(false);
            goLabel.gameObject.SetActive(false);
            readyLabel.gameObject.SetActive(false);
            // have to bypass tween
            energyProgress.value = 0f;
        }

        /// <summary>
        /// Shows text tips at start of game
        /// </summary>
        /// <returns>The start up tips.</returns>
        IEnumerator ShowTip(GameObject tip, float duration)
        {
            // Must be run with StartCoroutine. The tip is deactivated after `duration` seconds of
            // scaled time, whether or not its position tween has finished.
            tip.SetActive(true);
            TweenPosition tp = tip.GetComponent<TweenPosition>();
            if (tp != null)
            {
                tp.ResetToBeginning();
                tp.PlayForward();
            }

            yield return new WaitForSeconds(duration);

            tip.SetActive(false);
        }

        /// <summary>
        /// Object start.
        /// </summary>
        public override void Start()
        {
            // Assigned before base.Start runs, so any use of screenName there sees "Game".
            screenName = "Game";
            base.Start();

            EventDelegate.Add(pauseButton.onClick, OnPause);
            EventDelegate.Add(hyperspaceSuperWeaponButton.onClick, OnSuperWeapon);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Singleton = null;

            // Removes the same sixteen handlers that Awake added.
            EventManager.OnGameStart -= OnGameStart;
            EventManager.OnPreGame -= OnPreGame;
            EventManager.OnPlayerKilled -= OnPlayerKilled;
            EventManager.OnHyperspaceTutorial -= OnHyperspaceTutorial;
            EventManager.OnWeaponPickup -= OnWeaponPickup;
            EventManager.OnCoinsPickup -= OnCoinsPickup;
            EventManager.OnEnergy -= OnEnergy;
            EventManager.OnEnergyPickup -= OnEnergyPickup;
            EventManager.OnPowerupType -= OnPowerupType;
            EventManager.OnPowerup -= OnPowerup;
            EventManager.OnKillStreak -= OnKillStreak;
            EventManager.OnCombo -= OnCombo;
            EventManager.OnComboBonus -= OnComboBonus;
            EventManager.OnAchievement -= OnAchievement;
            EventManager.OnScore -= OnScore;
            EventManager.OnScreenFlash -= OnScreenFlash;
        }

        /// <summary>
        /// Handle screen flash event (for other scripts with no access to GameInterface instance)
        /// </summary>
        /// <param name="color">Color.</param>
        /// <param name="duration">Duration.</param>
        void OnScreenFlash(Color color, float duration)
        {
            // Always passes the caller's duration, so the 0.25 s default of ScreenFlash applies
            // only to calls made inside this class.
            ScreenFlash(color, duration);
        }

        /// <summary>
        /// Flashes the screen.
        /// </summary>
        /// <param name="color">Color.</param>
        /// <param name="duration">Duration.</param>
        private void ScreenFlash(Color color, float duration = 0.25f)
        {
            // Only one flash runs at a time. Without this stop, an older coroutine that ends later
            // would zero the alpha in the middle of the newer flash.
            if (flash != null)
            {
                StopCoroutine(flash);
            }
            flash = StartCoroutine(FlashScreen(color, duration));
        }

        /// <summary>
        /// Shows a screen flash graphic.
        /// </summary>
        /// <returns>The screen.</returns>
        /// <param name="color">Color.</param>
        /// <param name="duration">Duration.</param>
        IEnumerator FlashScreen(Color color, float duration)
        {
            screenFlash.gameObject.SetActive(true);
            screenFlash.color = color;

            // A zero or negative duration shows the colour only until the end of the current
            // frame. WaitForSeconds uses scaled time, so while timeScale is 0 the flash stays on
            // screen.
            if (duration <= 0f)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                yield return new WaitForSeconds(duration);
            }

            screenFlash.alpha = 0f;
        }

        /// <summary>
        /// Object update.
        /// </summary>
        protected override void Update()
        {
            // Runs even while controls are disabled; only this class's own input handling below is
            // gated.
            base.Update();

            if (!enableControls)
            {
                return;
            }

            // The timeScale check makes the Pause button do nothing while time is stopped, so no
            // second pause menu is pushed.
            if (Input.GetButtonDown("Pause") && Time.timeScale > 0f)
            {
                OnPause();
            }

            // When the pointer is over any NGUI object other than the one named "_GameInterface",
            // such as a button, the tap does not also steer the ship or fire.
            if (UICamera.hoveredObject != null && UICamera.hoveredObject.name.CompareTo("_GameInterface") != 0)
            {
                return;
            }

            if (HyperspaceShip.Singleton != null)
            {
                // tap area to move player ship
                if (!HyperspaceShip.Singleton.useAccelerometer)
                {
                    if (Input.GetMouseButton(0))
                    {
                        // Screen halves pick the direction. With a screen 1080 px wide, x = 300
                        // gives -0.5, and x = 540 (exactly the middle) gives 0.5 because the test
                        // is strictly less-than.
                        float dx = Input.mousePosition.x < 0.5f * Screen.width ? -0.5f : 0.5f;
                        HyperspaceShip.Singleton.SetMoveDirection(dx);
                    }
                    else
                    {
                        // Releasing the button sends 0, so the ship stops moving sideways.
                        HyperspaceShip.Singleton.SetMoveDirection(0f);
                    }
                }

                // The collider serves as the armed flag: OnComboBonus enables it, and
                // OnSuperWeapon and Reset disable it.
                if (Input.GetButtonDown("Special1") && hyperspaceSuperWeaponButton.collider.enabled)
                {
                    OnSuperWeapon();
                }
            }
        }

        /// <summary>
        /// Pauses the game and shows pause menu.
        /// </summary>
        private void OnPause()
        {
            if (GameManager.Singleton != null)
            {
                GameManager.Singleton.PauseLevel();
            }

            // The pause menu is pushed even when there is no GameManager to pause.
            ScreenManager.PushScreen("PauseMenu");
        }

        // "Game" is never on the screen stack, so the HUD takes touches again whenever a screen
        // over it closes; the super weapon button stays off until charged.
        protected override void OnPopScreen(string screenName, string prevScreenName)
        {
            ActivateScreen(true);
            hyperspaceSuperWeaponButton.collider.enabled = hyperspaceSuperWeaponButton.state != UIButtonColor.State.Disabled;
        }

        /// <summary>
        /// Handle game start event.
        /// </summary>
        private void OnGameStart()
        {
            // The only response to the game-start event is the "Go" prompt.
            ShowGo();
        }
        
        /// <summary>
        /// Handle pre-game event.
        /// </summary>
        void OnPreGame()
        {
            // reused for next game
            Reset();

            ShowReady();
            // Reset has just activated the super weapon button unconditionally; this call then
            // shows or hides it according to the ship's chargeBoost.
            EnableControls(true);
        }

        /// <summary>
        /// Resets to pre-game state.
        /// </summary>
        void Reset()
        {
            // ScreenFlash should end 
            if (flash != null)
            {
                StopCoroutine(flash);
            }
            ClearDynamicFields();
            // Drops any pending delayed ShowGo call.
            CancelInvoke("ShowGo");

            // reset controls
            if (hyperspaceComboEnergyBar != null)
            {
                // Back to 0 so that OnCombo, which only writes the meter while it is below 1,
                // updates it again.
                hyperspaceComboEnergyBar.ValueF = 0f;
            }

            if (hyperspaceSuperWeaponButton != null)
            {
                // The uncharged state: the button is visible but Disabled, and its collider is
                // off, so neither a click nor Special1 fires it.
                hyperspaceSuperWeaponButton.gameObject.SetActive(true);
                hyperspaceSuperWeaponButton.state = UIButtonColor.State.Disabled;
                hyperspaceSuperWeaponButton.collider.enabled = false;
            }

            if (hyperspaceShotReadyEffect != null)
            {
                hyperspaceShotReadyEffect.gameObject.SetActive(false);
            }

            // currentScore holds the value shown on screen, not GameManager's score; CountScore
            // moves it toward GameManager's score one point at a time.
            currentScore = 0;
            scoreLabel.text = "0";
            scoreBuffer.text = string.Empty;
            // These are hidden here and shown again by EnableControls(true) straight after Reset
            // in OnPreGame.
            scoreLabel.gameObject.SetActive(false);
            scoreBuffer.gameObject.SetActive(false);
            energyContainer.SetActive(false);

            // cleanup animations
            for (int i = activeAnimations.Count, j = 0; j < i; j++)
            {
                Transform o = activeAnimations[j];
                // AnimateWorldToScreen hides the renderer during its last 0.5 s, so it is restored
                // here; otherwise a pooled icon interrupted at that point would be reused
                // invisible.
                MeshRenderer mr = o.GetComponent<MeshRenderer>();
                if (mr != null)
                {
                    mr.enabled = true;
                }

                // Deactivating the icon makes its animation coroutine stop at its next activeSelf
                // check and despawn it.
                o.gameObject.SetActive(false);
            }

            // Once the list is cleared, the later Remove calls in the interrupted coroutines find
            // nothing and do nothing.
            activeAnimations.Clear();
        }
        
        /// <summary>
        /// Handle hyperspace tip event.
        /// </summary>
        void OnHyperspaceTutorial()
        {
            // Each call shows hypeTutorial1 for 1.5 s of scaled time and then hides it.
            StartCoroutine("HyperspaceTutorialSequence");
        }

        /// <summary>
        /// Animations used to teach players the mechanics of the game.
        /// </summary>
        /// <returns>The tip sequence.</returns>
        IEnumerator HyperspaceTutorialSequence()
        {
            hypeTutorial1.gameObject.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            hypeTutorial1.gameObject.SetActive(false);
        }

        /// <summary>
        /// Plays the tween.
        /// </summary>
        /// <param name="obj">Object.</param>
        void PlayTween(GameObject obj)
        {
            // GetComponent returns only one UITweener, so on an object with several tweeners only
            // that one is restarted.
            UITweener t = obj.GetComponent<UITweener>();
            if (t != null)
            {
                t.ResetToBeginning();
                t.PlayForward();
            }
        }

        /// <summary>
        /// Handle increased kill streak event.
        /// </summary>
        /// <param name="m">Multiplier</param>
        void OnKillStreak(int m)
        {
            // The response depends on m. Zero or less slides the panel out, 1 and 2 leave it as it
            // is, and 3 or more slides it in and shows for example "4X" for m = 4.
            TweenPosition tp = multiKill.GetComponent<TweenPosition>();

            if (m <= 0)
            {
                if (tp != null)
                {
                    tp.PlayReverse();
                }
            }
            else if (m >= 3)
            {
                multiKill.SetActive(true);
                if (tp != null)
                {
                    tp.PlayForward();
                }

                PlayTween(multiKillLabel.gameObject);
                multiKillLabel.text = m.ToString() + "X";
            }
        }

        /// <summary>
        /// Handle combo event.
        /// </summary>
        /// <param name="m">Count</param>
        void OnCombo(int m)
        {
            // A count of zero or less slides all three titles out; a positive count slides the
            // counter and combo title in and updates the meter.
            TweenPosition tp = comboCounter.GetComponent<TweenPosition>();
            TweenPosition cp = comboTitle.GetComponent<TweenPosition>();
            TweenPosition sp = superWeaponTitle.GetComponent<TweenPosition>();

            if (m <= 0)
            {
                if (tp != null)
                {
                    tp.PlayReverse();
                }

                if (cp != null)
                {
                    cp.PlayReverse();
                }

                if (sp != null)
                {
                    sp.PlayReverse();
                }
            }
            else
            {
                if (tp != null)
                {
                    tp.PlayForward();
                }

                if (cp != null)
                {
                    cp.PlayForward();
                }

                PlayTween(comboCounter.gameObject);
                comboCounter.text = m.ToString();
                comboCounter.gameObject.SetActive(true);

                if (!comboTitle.gameObject.activeSelf)
                {
                    PlayTween(comboTitle.gameObject);
                }

                // The meter shows the combo's way to the next bonus: with comboBonus 4, combo 3
                // shows 0.75. It is left alone once full. comboBonus must not be zero.
                if (hyperspaceComboEnergyBar != null && hyperspaceComboEnergyBar.ValueF < 1f && GameManager.Singleton != null)
                {
                    hyperspaceComboEnergyBar.ValueF = (float)(m % GameManager.Singleton.comboBonus) / GameManager.Singleton.comboBonus;
                }

                if (sp != null)
                {
                    // The super weapon title counts as showing while it is active and either
                    // moving forward or resting at its end position. The combo title is hidden in
                    // that case and shown otherwise.
                    bool tweening = superWeaponTitle.gameObject.activeSelf &&
                    (sp.direction == AnimationOrTween.Direction.Forward || sp.value == sp.to);
                    comboTitle.gameObject.SetActive(!tweening);
                }
            }
        }

        /// <summary>
        /// Handle combo bonus event (finally earned something).
        /// </summary>
        void OnComboBonus()
        {
            // Ignored when the ship has no chargeBoost. When no ship exists at all, the bonus
            // still goes ahead.
            if (HyperspaceShip.Singleton != null && !HyperspaceShip.Singleton.chargeBoost)
            {
                return;
            }

            ScreenFlash(new Color(1f, 1f, 1f, 0.25f));

            if (hyperspaceComboEnergyBar != null)
            {
                // A full meter is left alone by OnCombo, so it stays full until OnSuperWeapon or
                // Reset sets it back to 0.
                hyperspaceComboEnergyBar.ValueF = 1f;
            }

            // The button is armed only when a GameManager exists; the meter, effect and title
            // below still update without one.
            if (hyperspaceSuperWeaponButton != null && GameManager.Singleton != null)
            {
                hyperspaceSuperWeaponButton.state = UIButtonColor.State.Normal;
                hyperspaceSuperWeaponButton.collider.enabled = true;
            }

            if (hyperspaceShotReadyEffect != null)
            {
                hyperspaceShotReadyEffect.gameObject.SetActive(true);
            }

            PlayTween(superWeaponTitle.gameObject);
            superWeaponTitle.gameObject.SetActive(true);
            TweenPosition sp = superWeaponTitle.GetComponent<TweenPosition>();
            if (sp != null)
            {
                // PlayForward followed by ResetToBeginning restarts the slide from its start with
                // the direction set forward. The forward direction is what makes OnCombo hide the
                // combo title.
                sp.PlayForward();
                sp.ResetToBeginning();
            }
            TweenPosition ct = comboTitle.GetComponent<TweenPosition>();
            // Moves the combo title's slide back to its start position.
            if (ct != null) ct.ResetToBeginning();
        }

        /// <summary>
        /// Handle achievement event.
        /// </summary>
        /// <param name="description">Text.</param>
        /// <param name="points">Points.</param>
        void OnAchievement(string description, int points)
        {
            // Cancelling the pending hide gives each new achievement its full 2 s, and its text
            // replaces the previous one.
            CancelInvoke("HideAchievement");
            TweenPosition tp = achievement.GetComponent<TweenPosition>();
            achievement.SetActive(true);

            if (tp != null)
            {
                tp.PlayForward();
            }

            PlayTween(achievementPoints.gameObject);
            achievementPoints.text = "+" + points.ToString();
            achievementTitle.text = description;

            Invoke("HideAchievement", 2f);
        }

        void HideAchievement()
        {
            TweenPosition tp = achievement.GetComponent<TweenPosition>();
            if (tp != null)
            {
                // Only slides the panel out; the object stays active until the next achievement.
                tp.PlayReverse();
            }

        }

        /// <summary>
        /// Handle score event.
        /// </summary>
        /// <param name="score">Score.</param>
        void OnScore(int score)
        {
            // Restarts counting on every score event: the first tick comes 0.5 s later and the
            // rest every 0.03 s. This happens even when the GameManager is missing, in which case
            // CountScore returns without doing anything.
            CancelInvoke("CountScore");
            InvokeRepeating("CountScore", 0.5f, 0.03f);

            if (GameManager.Singleton == null)
            {
                return;
            }

            // floating extra bonus
            int nextScore = GameManager.Singleton.CurrentScore;
            // Shows the gap between GameManager's score and the displayed score. If 120 is
            // displayed and the score is 150, this shows "+30", and the count-up then takes 30
            // ticks, about 0.9 s.
            scoreBuffer.text = "+" + (nextScore - currentScore);
            PlayTween(scoreBuffer.gameObject);
        }

        /// <summary>
        /// Counts the score.
        /// </summary>
        void CountScore()
        {
            if (GameManager.Singleton == null)
            {
                return;
            }

            int nextScore = GameManager.Singleton.CurrentScore;

            // When the display has caught up, the buffer is cleared, the label pulses and the
            // repeating calls stop.
            if (currentScore == GameManager.Singleton.CurrentScore)
            {
                scoreBuffer.text = string.Empty;
                PlayTween(scoreLabel.gameObject);
                CancelInvoke("CountScore");
            }
            else
            {
                // One point per tick in either direction, so a lower score counts down. A gap of
                // 1000 points takes about 30 s.
                float dir = Mathf.Sign(nextScore - currentScore);
                currentScore += (int)dir;
                scoreLabel.text = currentScore.ToString();
            }
        }

        bool IsWidgetVisible(UIWidget widget)
        {
            // A widget scaled to zero, such as the end state of ShowWidget, counts as hidden even
            // though NGUI still reports it visible.
            return widget.isVisible && widget.cachedTransform.localScale.x > 0.001f;
        }

        /// <summary>
        /// Raises the refuel event.
        /// </summary>
        /// <param name="m">Current.</param>
        /// <param name="target">Target.</param>
        void OnEnergy(int m, int target)
        {
            // The cast avoids integer division: m = 3 with target = 5 gives 0.6. target must be
            // nonzero.
            energyProgress.value = (float)m / target;
        }

        /// <summary>
        /// Increments the UI energy indicator.
        /// </summary>
        void IncrementEnergy()
        {
            // The end callback for each energy icon that reaches the meter: it restarts the icon's
            // scale pulse and plays a sound.
            if (energyIcon != null)
            {
                TweenScale ts = energyIcon.GetComponent<TweenScale>();
                if (ts != null)
                {
                    ts.ResetToBeginning();
                    ts.PlayForward();
                }
            }

            if (energyCollectSound != null)
            {
                // MasterAudio.PlaySound takes a sound group name, so a group named exactly like
                // the clip has to exist.
                MasterAudio.PlaySound(energyCollectSound.name);
            }
        }

        /// <summary>
        /// Handle energy cell pickup event.
        /// </summary>
        /// <param name="pickup">Cell.</param>
        void OnEnergyPickup(EnergyPickup pickup)
        {
            energyContainer.SetActive(true);
            TweenPosition tp = energyContainer.GetComponent<TweenPosition>();
            if (tp != null)
            {
                tp.PlayForward();
            }

            if (pickup.collectedPrefab != null)
            {
                // The icon is spawned at the pickup's world position; AnimateWorldToScreen then
                // moves it to the same spot as seen through the UI camera.
                Transform icon = PoolManager.Pools["ui"].Spawn(pickup.collectedPrefab, pickup.cachedTransform.position, Quaternion.identity);
                if (icon != null)
                {
                    // Timing: 0.125 s pause, then a 0.75 s flight, so the icon reaches the meter
                    // at 0.875 s, shortly before HideEnergy slides it out at 1 s.
                    StartCoroutine(AnimateWorldToScreen(icon, energyContainer.transform, IncrementEnergy, null, 1, 0.75f, false));
                }
            }

            // Cancelling before scheduling means the meter hides 1 s after the latest pickup, not
            // the first one.
            CancelInvoke("HideEnergy");
            Invoke("HideEnergy", 1f);
        }

        /// <summary>
        /// Flashes screen white briefly for a pickup event.
        /// </summary>
        /// <param name="pickup">Pickup.</param>
        void OnCoinsPickup(CoinPickup pickup)
        {
            ScreenFlash(new Color(1f, 1f, 1f, 0.25f));
        }

        /// <summary>
        /// Hides the energy cell meter.
        /// </summary>
        void HideEnergy()
        {
            // Only slides the meter out; Reset is what deactivates energyContainer.
            TweenPosition tp = energyContainer.GetComponent<TweenPosition>();
            if (tp != null)
            {
                tp.PlayReverse();
            }
        }

        /// <summary>
        /// Handle powerup type event.
        /// </summary>
        /// <param name="powerup">Powerup.</param>
        void OnPowerupType(PowerupPickup.PowerupType powerup)
        {
            ShowPowerup(powerup);
        }

        /// <summary>
        /// Handle powerup pickup event.
        /// </summary>
        /// <param name="powerup">Powerup.</param>
        void OnPowerup(PowerupPickup powerup)
        {
            // This path and weapon pickups go through ShowPickup, which shows the powerup banner
            // only when the pickup also has a PowerupPickup component.
            ShowPickup(powerup);
        }

        /// <summary>
        /// Handle weapon pickup event.
        /// </summary>
        /// <param name="pickup">Weapon.</param>
        void OnWeaponPickup(WeaponPickup pickup)
        {
            ShowPickup(pickup);
        }

        /// <summary>
        /// Shows a brief notification message about powerup acquired.
        /// </summary>
        /// <param name="type">Type.</param>
        void ShowPowerup(PowerupPickup.PowerupType type)
        {
            ScreenFlash(new Color(1f, 1f, 1f, 0.25f));

            if (upgradeSound != null)
            {
                MasterAudio.PlaySound(upgradeSound.name);
            }

            // The text comes from PowerupPickup.names, indexed by the enum value. Text and alpha
            // are set only when a LanguageManager exists; otherwise the label keeps its previous
            // text and alpha.
            if (SmartLocalization.LanguageManager.HasInstance)
            {
                upgradeLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue(PowerupPickup.names[(int)type]);
                upgradeLabel.alpha = 1f;
            }

            PlayTween(upgradeLabel.gameObject);
            upgradeLabel.gameObject.SetActive(true);

            // The label stays fully visible for 1 s and then fades to 0 over 0.25 s; it remains
            // active afterwards.
            TweenAlpha t = TweenAlpha.Begin(upgradeLabel.gameObject, 0.25f, 0f);
            t.delay = 1f;
        }

        /// <summary>
        /// Shows the pickup.
        /// </summary>
        void ShowPickup(Collection pickup)
        {
            // Collection has to be a Component for this GetComponent call; only PowerupPickup
            // instances produce the banner.
            PowerupPickup p = pickup.GetComponent<PowerupPickup>();
            if (p != null)
            {
                ShowPowerup(p.type);
            }

            if (pickup.collectedPrefab != null)
            {
                // This icon stays at the pickup's world position with no flight, and the pool
                // despawns it 2 s later.
                Transform icon = PoolManager.Pools["ui"].Spawn(pickup.collectedPrefab, pickup.cachedTransform.position, Quaternion.identity);
                PoolManager.Pools["ui"].Despawn(icon, 2f);
            }
        }

        /// <summary>
        /// Shows 'Ready'
        /// </summary>
        void ShowReady()
        {
            PlayTween(readyLabel.gameObject);
            readyLabel.gameObject.SetActive(true);
            readyLabel.alpha = 1f;
            // Same timing as the powerup banner: 1 s fully visible, then a 0.25 s fade.
            TweenAlpha t = TweenAlpha.Begin(readyLabel.gameObject, 0.25f, 0f);
            t.delay = 1f;
        }

        /// <summary>
        /// Shows the go prompt, then fades and spins it out.
        /// </summary>
        void ShowGo()
        {
            PlayTween(goLabel.gameObject);
            goLabel.gameObject.SetActive(true);
            goLabel.alpha = 1f;
            // The rotation is reset because the previous showing ended spun to 359 degrees; the
            // new spin and fade start together after 1 s and last 0.25 s.
            goLabel.cachedTransform.rotation = Quaternion.identity;
            TweenAlpha t = TweenAlpha.Begin(goLabel.gameObject, 0.25f, 0f);
            t.delay = 1f;
            TweenRotation tr = TweenRotation.Begin(goLabel.gameObject, 0.25f, Quaternion.Euler(0f, 0f, 359f));
            tr.delay = 1f;
        }

        /// <summary>
        /// Shows the UI widget elastically
        /// </summary>
        /// <param name="widget">Widget</param>
        /// <param name="delay">Delay</param>
        IEnumerator ShowWidget(UIWidget widget, float delay = 0f)
        {
            // Timeline after the delay: the widget grows from zero to full scale over 1 s, and 1.5
            // s after the grow began it shrinks back to zero over 1 s.
            yield return new WaitForSeconds(delay);
            widget.alpha = 1f;
            widget.cachedTransform.localScale = Vector3.zero;
            TweenScale ts1 = TweenScale.Begin(widget.gameObject, 1f, Vector3.one);
            ts1.method = UITweener.Method.BounceIn;
            yield return new WaitForSeconds(1.5f);
            TweenScale ts2 = TweenScale.Begin(widget.gameObject, 1f, Vector3.zero);
            ts2.method = UITweener.Method.BounceOut;
        }

        public delegate void AnimationEndEvent();

        /// <summary>
        /// Animates the world to screen (pickup icons)
        /// </summary>
        /// <returns>Animation sequence.</returns>
        /// <param name="t">Transform</param>
        /// <param name="target">Target</param>
        /// <param name="endEvent">Event to trigger when completed</param>
        /// <param name="collectEffectPrefab">Effect to show when completed</param>
        /// <param name="amount">Amount</param>
        /// <param name="duration">Duration</param>
        /// <param name="spiral">Use spiral travel effect</param>
        IEnumerator AnimateWorldToScreen(Transform t, Transform target,
                                                AnimationEndEvent endEvent, GameObject collectEffectPrefab,
                                                int amount, float duration, bool spiral)
        {
            // The screen position is kept by taking the point's viewport coordinates under the
            // main camera and rebuilding a world point from them with the UI camera, with z set
            // from the UI camera's near clip plane.
            activeAnimations.Add(t);
            Vector3 viewportPos = Camera.main.WorldToViewportPoint(t.position);
            viewportPos.z = -uiCamera.nearClipPlane;
            t.position = uiCamera.ViewportToWorldPoint(viewportPos);
            t.rotation = Quaternion.identity;
            yield return new WaitForSeconds(0.125f);

            Vector3 targetPos = target.position;
            Vector3 start = t.position;
            float timeElapsed = 0f;
            // perp is perpendicular to the path, in the plane that contains the path and world up;
            // it is used only for the spiral. A path straight along up makes cross, and so perp,
            // zero, which removes the spiral.
            Vector3 dir = (start - targetPos).normalized;
            Vector3 cross = Vector3.Cross(dir, Vector3.up);
            Vector3 perp = Vector3.Cross(cross, dir);
            Quaternion startRot = Quaternion.Euler(0f, 0f, 30f);
            TweenScale ts = t.GetComponent<TweenScale>();
            if (ts != null)
            {
                ts.ResetToBeginning();
                ts.PlayForward();
            }

            // Vector3.Lerp and Quaternion.Lerp clamp t to 1, but the sine terms do not. The arc
            // peaks 0.125 above the straight line at the halfway point: with duration 0.75 and
            // 0.375 s elapsed, lerpT is 0.5 and the sine is 1.
            while (timeElapsed < duration)
            {
                yield return null;
                // Stops when Reset deactivated the icon. Reset already removed it from the list, so
                // only the despawn is left.
                if (!t.gameObject.activeSelf)
                {
                    PoolManager.Pools["ui"].Despawn(t);
                    yield break;
                }

                timeElapsed += Time.deltaTime;
                float lerpT = (timeElapsed) / duration;
                float sinLerpT = Mathf.Sin(Mathf.PI * lerpT);
                t.position = Vector3.Lerp(start, targetPos, lerpT) + Vector3.up * 0.125f * sinLerpT;
                t.rotation = Quaternion.Lerp(startRot, Quaternion.identity, lerpT);

                if (spiral)
                {
                    // sin(8πt) gives four full side-to-side swings over the flight.
                    t.position += perp * 0.125f * Mathf.Sin(8f * Mathf.PI * lerpT);
                }
            }

            // Called once the flight ends; for energy pickups this is IncrementEnergy.
            if (endEvent != null)
            {
                endEvent();
            }

            if (collectEffectPrefab != null)
            {
                Transform collectEffectInstance = PoolManager.Pools["ui"].Spawn(collectEffectPrefab, target.position, Quaternion.identity);
                PoolManager.Pools["ui"].Despawn(collectEffectInstance, 2f);
            }
            
            MeshRenderer mr = t.GetComponent<MeshRenderer>();

            if (mr != null)
            {
                // The icon stays in place, hidden, for 0.5 s after arriving; the renderer is
                // turned back on before the despawn so the pooled instance is visible when reused.
                mr.enabled = false;
            }
            
            yield return new WaitForSeconds(0.5f);

            if (mr != null)
            {
                mr.enabled = true;
            }
            
            activeAnimations.Remove(t);
            PoolManager.Pools["ui"].Despawn(t);
        }

        /// <summary>
        /// Animates the screen to world.
        /// </summary>
        /// <returns>The screen to world.</returns>
        /// <param name="t">Transform</param>
        /// <param name="target">Target</param>
        /// <param name="startEffectPrefab">Start effect prefab.</param>
        /// <param name="duration">Duration</param>
        IEnumerator AnimateScreenToWorld(Transform t, Transform target, GameObject startEffectPrefab, float duration)
        {
            // Unlike AnimateWorldToScreen, the target's screen position is recomputed every frame,
            // so the icon follows a moving world object. The flight ends early when either object
            // is deactivated; both paths then remove the icon and despawn it.
            activeAnimations.Add(t);
            Vector3 start = t.position;
            float timeElapsed = 0f;

            if (startEffectPrefab != null)
            {
                Transform startEffectInstance = PoolManager.Pools["ui"].Spawn(startEffectPrefab, t.position, Quaternion.identity);
                PoolManager.Pools["ui"].Despawn(startEffectInstance, 2f);
            }

            while (timeElapsed < duration)
            {
                yield return null;
                if (!t.gameObject.activeSelf || !target.gameObject.activeSelf)
                {
                    break;
                }

                Vector3 viewportPos = Camera.main.WorldToViewportPoint(target.position);
                viewportPos.z = -uiCamera.nearClipPlane;
                Vector3 targetPos = uiCamera.ViewportToWorldPoint(viewportPos);

                timeElapsed += Time.deltaTime;
                float lerpT = (timeElapsed) / duration;
                float sinLerpT = Mathf.Sin(Mathf.PI * lerpT);
                t.position = Vector3.Lerp(start, targetPos, lerpT) + Vector3.up * 0.125f * sinLerpT;
            }

            activeAnimations.Remove(t);
            PoolManager.Pools["ui"].Despawn(t);
        }

        /// <summary>
        /// Enables player controls.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        void EnableControls(bool enable)
        {
            // With no ship, nothing changes, including the enableControls flag.
            if (HyperspaceShip.Singleton == null)
            {
                return;
            }

            bool canHype = HyperspaceShip.Singleton.chargeBoost;

            // The hyperspace meter and button appear only when the ship has chargeBoost; the
            // score, buffer and pause button follow `enable` alone.
            hyperspaceComboBar.gameObject.SetActive(canHype && enable);
            hyperspaceComboEnergyBar.gameObject.SetActive(canHype && enable);
            hyperspaceSuperWeaponButton.gameObject.SetActive(canHype && enable);
            scoreLabel.gameObject.SetActive(enable);
            scoreBuffer.gameObject.SetActive(enable);
            pauseButton.gameObject.SetActive(enable);
            enableControls = enable;
        }

        /// <summary>
        /// Apply super smart bomb weapon.
        /// </summary>
        void OnSuperWeapon()
        {
            // Reached from the button's onClick and from the Special1 key. Firing returns the
            // meter, button and ready effect to the uncharged state that Reset sets up.
            if (HyperspaceShip.Singleton != null)
            {
                HyperspaceShip.Singleton.FireSuperWeapon();

                // reset meter and button
                if (hyperspaceComboEnergyBar != null)
                {
                    hyperspaceComboEnergyBar.ValueF = 0f;
                }

                if (hyperspaceSuperWeaponButton != null)
                {
                    hyperspaceSuperWeaponButton.state = UIButtonColor.State.Disabled;
                    hyperspaceSuperWeaponButton.collider.enabled = false;
                }

                if (hyperspaceShotReadyEffect != null)
                {
                    hyperspaceShotReadyEffect.gameObject.SetActive(false);
                }
            }
        }
    }
}
