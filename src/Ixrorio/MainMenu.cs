/*
 * Hub screen that shows the last and best scores, routes to play, ship, settings, prize and gift
 * screens, and offers a rewarded video. Awake starts the store until it reports itself
 * initialized. Start picks the UI language once per process, hooks ad and fade events, wires the
 * buttons and starts two one-second timers for the gift countdown and coin target. A transition
 * turns colliders off and sets transitioning to block Submit. It then either replaces the screen
 * at once, or triggers an end fade and sets nextScreen, with SwitchScreen invoked once
 * OnCompletedEndFade fires. Static flags keep once-only work from repeating when the menu is
 * rebuilt.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using SmartLocalization;
using Soomla.Store;

namespace Ixrorio {
 	public class MainMenu : ScreenController {
 		public UIButton playButton;
 		public UIButton settingsButton;
        public UIButton likeButton;
		public UIButton leaderboardButton;
		public UIButton shipButton;
        public UIButton facebookButton, twitterButton;
        public UIButton earnPrizeButton;
        public UIButton winPrizeButton;
		public UIButton freeGiftButton;
		public UISprite coinsNeeded;

		public UILabel coinsNeededLabel;
		public UILabel nextGiftLabel;
 		public UILabel scoreLabel;
 		public UILabel bestLabel;
        public GameObject scoresAnchor;
        
        public UISprite videoBg;

        public bool enableCheats = true;
        public GameObject desktopControls;
        public GameObject startInstructions;
        public AudioClip playSound;
        private bool transitioning;
        /// <summary>
        /// Static, so it counts plays across every MainMenu instance for the whole process.
        /// </summary>
        private static int timesPlayed = 0;
        
        private static bool tryAuthenticate = true;
        /// <summary>
        /// Set by the store's initialized event; until then every new MainMenu calls Initialize
        /// again in Awake.
        /// </summary>
        private static bool storeControllerInitialized = false;
        /// <summary>
        /// Makes sure the saved or system language is applied only on the first Start per process,
        /// so later visits keep any change made during the session.
        /// </summary>
        private static bool setDefaultLanguage = false;

        void Awake() {
            StoreEvents.OnSoomlaStoreInitialized += OnStoreInitialized;
            StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;

            // An exception from Initialize is only logged, so the menu still comes up without a
            // working store.
            try {
                if (!storeControllerInitialized) {
                    GameStore.Singleton.Initialize();
                }
            }
            catch (System.Exception e) {
                Debug.Log(e);
            }

            // Keeps the localization manager alive across scene loads.
            LanguageManager.SetDontDestroyOnLoad();
		}

        /// <summary>
        /// Unhooks every static event subscribed in Awake and Start.
        /// </summary>
        public override void OnDestroy() {
            StoreEvents.OnSoomlaStoreInitialized -= OnStoreInitialized;
            StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
            AdManager.OnDidCompleteVideo -= DidCompleteRewardedVideo;
            AdManager.OnDidDismissVideo -= DidDismissRewardedVideo;
            EventManager.OnCompletedEndFade -= OnCompletedEndFade;

            base.OnDestroy();
        }

 		// Use this for initialization
		public override void Start () {
            screenName = "MainMenu";

            base.Start();

			ScreenManager.SetScreen("MainMenu");

            System.GC.Collect();

            if (LanguageManager.HasInstance) {
                // A saved, supported code wins. Failing that, the system's code is used if it is
                // supported; otherwise the current language is left as it is.
                if (!setDefaultLanguage) {
                    setDefaultLanguage = true;

                    string savedLanguage = PlayerPrefs.GetString("language", string.Empty);

                    if (savedLanguage != string.Empty && LanguageManager.Instance.IsLanguageSupported(savedLanguage)) {
                        LanguageManager.Instance.ChangeLanguage(savedLanguage);
                    }
                    else {
                        string systemLanguage = LanguageManager.Instance.GetSupportedSystemLanguageCode();
                        Debug.Log("system language:" + systemLanguage);

                        if (LanguageManager.Instance.IsLanguageSupported(systemLanguage)) {
                            LanguageManager.Instance.ChangeLanguage(systemLanguage);
                        }
                    }
                }
            }



            AdManager.OnDidCompleteVideo += DidCompleteRewardedVideo;
            AdManager.OnDidDismissVideo += DidDismissRewardedVideo;
            EventManager.OnCompletedEndFade += OnCompletedEndFade;

			EventDelegate.Add (playButton.onClick, OnPlay);
			EventDelegate.Add (settingsButton.onClick, OnSettings);
            EventDelegate.Add(likeButton.onClick, OnLike);
			EventDelegate.Add(leaderboardButton.onClick, OnLeaderboard);
            EventDelegate.Add(earnPrizeButton.onClick, OnEarnPrize);
            EventDelegate.Add(winPrizeButton.onClick, OnWinPrize);
			EventDelegate.Add(freeGiftButton.onClick, OnFreeGift);
			EventDelegate.Add(shipButton.onClick, OnShip);
            EventDelegate.Add(facebookButton.onClick, OnFacebook);
            EventDelegate.Add(twitterButton.onClick, OnTwitter);
                        
            if (GameManager.Singleton != null) {
                int currentScore = GameManager.Singleton.CurrentScore;

                // A negative current score hides the last-score label; zero and above is shown.
                if (currentScore < 0) {
                    scoreLabel.gameObject.SetActive(false);
                }
                else {
                    scoreLabel.text = currentScore.ToString();
                }

                int highScore = GameManager.Singleton.HighScore;

                // A best of zero or less hides the whole scores block.
                if (highScore <= 0) {
                    if (scoresAnchor != null) {
                        scoresAnchor.SetActive(false);
                    }
                }
                else {
                    scoresAnchor.SetActive(true);

                    bestLabel.text = highScore.ToString();
                }
			}

            leaderboardButton.gameObject.SetActive(false);
            likeButton.gameObject.SetActive(false);

            desktopControls.gameObject.SetActive(false);
            startInstructions.gameObject.SetActive(false);

            facebookButton.gameObject.SetActive(false);
            twitterButton.gameObject.SetActive(false);
                        
			// Both refreshes run immediately and then once a second for as long as the menu
			// exists.
			InvokeRepeating("UpdateNextGiftTime", 0.0f, 1.0f);
			InvokeRepeating("UpdateNextPrize", 0.0f, 1.0f);

            int coins = GameStore.Singleton.GetItemBalance("currency_coin");

            // Having enough coins for a prize takes priority and jumps straight to WinPrizeMenu.
            // Otherwise a gift time that is strictly in the past opens FreeGiftMenu. Neither path
            // runs a fade.
            if (coins >= StorePackages.PrizePurchasePrice) {
                ActivateColliders(false);
                transitioning = true;
                StartCoroutine(ScreenManager.ReplaceScreen("WinPrizeMenu", false, true));
            }
            else if (GameManager.Singleton.NextFreeGift.CompareTo(System.DateTime.Now) < 0) {
                ActivateColliders(false);
                transitioning = true;
                StartCoroutine(ScreenManager.ReplaceScreen("FreeGiftMenu", false, true));
            }            
        }
        
        void OnCompletedEndFade() {
            Invoke("SwitchScreen", 0.1f);
        }

        protected override void Update() {
            base.Update();

            // Once a transition has begun, Submit is ignored, so OnPlay can't fire twice.
            if (transitioning) {
                return;
            }

			if (Input.GetButtonDown("Submit")) {
                OnPlay();
            }
        }
        
        protected void DidCompleteRewardedVideo() {
            AwardFreePrize();
        }

        protected void AwardFreePrize() {
            // This static is set before the swap starts, so it is already 1 when WinPrizeMenu
            // starts.
            WinPrizeMenu.FreePrizes = 1;
            ActivateColliders(false);
            transitioning = true;
            StartCoroutine(ScreenManager.ReplaceScreen("WinPrizeMenu", false, true));
        }

        protected void DidDismissRewardedVideo() {
            // Closing the video early only turns input back on and hides its background; no prize
            // is given.
            ActivateColliders(true);
            videoBg.gameObject.SetActive(false);
        }

        void OnFacebook() {
            Application.OpenURL("https://www.facebook.com/examplestudio");
        }

        void OnTwitter() {
            Application.OpenURL("https://twitter.com/examplestudio");
        }

        void UpdateNextGiftTime() {
            // At or past the gift time the button is enabled and shows the collect text; otherwise
            // it is disabled and shows a countdown.
            if (GameManager.Singleton.NextFreeGift.CompareTo(System.DateTime.Now) <= 0) {
                freeGiftButton.state = UIButtonColor.State.Normal;
                freeGiftButton.isEnabled = true;

                if (LanguageManager.HasInstance) {
                    nextGiftLabel.text = LanguageManager.Instance.GetTextValue("CollectGiftLabel");
                }
            }
            else {
                freeGiftButton.state = UIButtonColor.State.Disabled;
                freeGiftButton.isEnabled = false;

                System.TimeSpan span = GameManager.Singleton.NextFreeGift - System.DateTime.Now;

                if (LanguageManager.HasInstance) {
                    string textValue = LanguageManager.Instance.GetTextValue("NextGiftLabel");
                    
                    // The remaining span becomes a DateTime built from its ticks and is formatted
                    // as hours:minutes:seconds; e.g. 1 h 2 min 3 s left gives 01:02:03 inside the
                    // NextGiftLabel format.
                    nextGiftLabel.text = string.Format(textValue, (new System.DateTime(span.Ticks)).ToString("HH:mm:ss"));
                }
			}
		}

		void UpdateNextPrize() {
			if (GameStore.Singleton != null) {
                int coins = GameStore.Singleton.GetItemBalance("currency_coin");

                // Either the prize button or the coins-needed hint is shown, never both.
                bool enoughCoins = coins >= StorePackages.PrizePurchasePrice;

				winPrizeButton.gameObject.SetActive(enoughCoins);
				coinsNeeded.gameObject.SetActive(!enoughCoins);

				if (!enoughCoins) {
					if (LanguageManager.HasInstance) {
						string format = LanguageManager.Instance.GetTextValue("CoinsNeededLabel");
						// E.g. with a price of 100 and 70 coins, 30 is formatted into the
						// CoinsNeededLabel text.
						int needed = StorePackages.PrizePurchasePrice - coins;
						coinsNeededLabel.text = string.Format(format, needed);
					}
				}
			}
		}

        void OnStoreInitialized() {
            storeControllerInitialized = true;
        }

        void OnShip() {
            ActivateColliders(false);
            transitioning = true;
            EventManager.TriggerBeginEndFade("spotlight");
            nextScreen = "ChooseShipMenu";
		}

        /// <summary>
        /// Refreshes the prize state as soon as the coin balance changes instead of waiting for the
        /// next one-second tick; other currencies are ignored.
        /// </summary>
        void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded) {
			if (virtualCurrency.ItemId == "currency_coin") {
				UpdateNextPrize();
			}
		}

 		void OnPlay() {
            if (playSound != null) {
                // The sound is played by the clip's name, which MasterAudio takes as a sound group
                // name.
                MasterAudio.PlaySound(playSound.name);
            }

			timesPlayed++;

            ActivateColliders(false);
			// The spiral fade leads to GameMenu; the ship, prize and gift buttons use the
			// spotlight fade instead.
			EventManager.TriggerBeginEndFade("spiral");
			nextScreen = "GameMenu";
			transitioning = true;
		}

		void OnSettings() {
			ScreenManager.PushScreen("SettingsMenuMobile");
		}

        void OnLike() {
            if (LanguageManager.HasInstance) {
                string title = LanguageManager.Instance.GetTextValue("LikeGameLabel");
                string message = LanguageManager.Instance.GetTextValue("RateUsLabel");

                IOSRateUsPopUp.Create(title, message);
            }
		}

        void OnLeaderboard() {
			if (LeaderboardManager.Singleton != null) {
				LeaderboardManager.Singleton.ShowDefaultLeaderboard();
			}
		}

        void OnEarnPrize() {
			// Nothing happens when no rewarded video is ready. Otherwise input stays off until the
			// video completes or is dismissed.
			if (AdManager.Singleton != null && AdManager.Singleton.HasRewardedVideo()) {
                ActivateColliders(false);

				AdManager.Singleton.ShowRewardedVideo();

                videoBg.gameObject.SetActive(true);
            }
		}

		void OnWinPrize() {
            ActivateColliders(false);
            transitioning = true;
            EventManager.TriggerBeginEndFade("spotlight");
			nextScreen = "WinPrizeMenu";
		}

		void OnFreeGift() {
			ActivateColliders(false);
			transitioning = true;

			EventManager.TriggerBeginEndFade("spotlight");

			nextScreen = "FreeGiftMenu";
		}
 	}
}
