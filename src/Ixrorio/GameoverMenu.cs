/*
 * End-of-run screen that shows the score, a new-high-score flag and rotating localized tips, then
 * returns to the main menu. Continue, from the button or from Submit, normally runs the end fade,
 * and OnCompletedEndFade replaces this screen with MainMenu. On every fourth game over, if an ad
 * video is ready, the video plays first and the AdManager video events do the replacement instead.
 * Subscriptions made in Start are removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;

namespace Ixrorio {
	public class GameoverMenu : ScreenController {
	    public UILabel scoreLabel;
		public UILabel newHighScoreLabel;
		public UIButton continueButton;
        public UIButton shareVideoButton, shareScoreButton;
        public UITexture scorePreview;
        public UILabel continueLabel;

        public GameObject tipContainer;
        public GameObject results;
        public UILabel tipLabel;

        public UISprite videoBg;
        /// <summary>
        /// Static, so it counts game overs across screen instances for the life of the process.
        /// </summary>
        private static int deaths = 0;

        public string[] Tips;

        private int currentTip = 0;
        private bool closing;

		// Use this for initialization
	    public override void Start () {
			screenName = "GameoverMenu";

	        base.Start();

	        deaths++;
                        
            if (GameManager.Singleton != null) {
				int currentScore = GameManager.Singleton.CurrentScore;

                scoreLabel.text = currentScore.ToString();

				// A score equal to the stored best also counts; e.g. 120 against a best of 120
				// shows the label.
				bool newHighScore = currentScore >= GameManager.Singleton.HighScore;

				newHighScoreLabel.gameObject.SetActive(newHighScore);
            }

            EventManager.OnCompletedEndFade += OnCompletedEndFade;

            EventDelegate.Add(continueButton.onClick, OnClose);
            EventDelegate.Add(shareVideoButton.onClick, OnShareVideo);
            EventDelegate.Add(shareScoreButton.onClick, OnShareScore);

            AdManager.OnDidCompleteVideo += DidDismissVideo;
            // Completing the video and dismissing it are handled alike: either way the menu leaves
            // for MainMenu.
            AdManager.OnDidDismissVideo += DidDismissVideo;
            
            shareVideoButton.gameObject.SetActive(false);
            shareScoreButton.gameObject.SetActive(false);
            continueLabel.gameObject.SetActive(false);

            // The first tip comes from a random index between 0 and Tips.Length - 1 and appears
            // after 2 s.
            currentTip = Random.Range(0, Tips.Length);
            tipContainer.SetActive(false);
            tipLabel.text = string.Empty;


            Invoke("ShowTip", 2.0f);
		}

        /// <summary>
        /// Shows the current tip, advances the index with wrap-around and reschedules itself every
        /// 5 s; e.g. with 3 tips starting at 2 the order is 2, 0, 1, 2. Without a localization
        /// instance the container shows an empty label.
        /// </summary>
        private void ShowTip() {
            tipContainer.SetActive(true);

            if (SmartLocalization.LanguageManager.HasInstance) {
                tipLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue(Tips[currentTip]);
            }
            currentTip++;
            currentTip = currentTip % Tips.Length;

            Invoke("ShowTip", 5.0f);
        }

        protected override void Update() {
            base.Update();

            if (Input.GetButtonDown("Submit")) {
                OnClose();
            }
        }

        public override void OnDestroy() {
            AdManager.OnDidCompleteVideo -= DidDismissVideo;
            AdManager.OnDidDismissVideo -= DidDismissVideo;
            EventManager.OnCompletedEndFade -= OnCompletedEndFade;

            base.OnDestroy();
        }


        /// <summary>
        /// The load coroutine starts only after the capture coroutine, including its delay, has
        /// finished.
        /// </summary>
        public IEnumerator TakeAndLoadScreenshot(string name, UITexture screenshot, float delay) {
            yield return StartCoroutine(ScreenshotTools.TakeScreenshot(name, delay));
            yield return StartCoroutine(ScreenshotTools.LoadScreenshot(name, screenshot));
        }

        void OnClose() {
            // Closes once; a second Submit while the fade or the video runs does nothing.
            if (closing) {
                return;
            }
            closing = true;
            // deaths of 4, 8, 12 and so on qualify. The video plays only if one is ready;
            // otherwise closing goes straight to the end fade.
            if ((deaths % 4 == 0) && AdManager.Singleton != null && AdManager.Singleton.HasStandardVideo()) {
                ActivateColliders(false);

                AdManager.Singleton.ShowStandardVideo();

                videoBg.gameObject.SetActive(true);
            }
            else {
                FinishClose();
            }
        }

        void FinishClose() {
            ActivateColliders(false);

            EventManager.TriggerBeginEndFade("spotlight");
        }

        void DidDismissVideo() {
            ActivateColliders(false);
            StartCoroutine(ScreenManager.ReplaceScreen("MainMenu", false, true));
        }

        void OnCompletedEndFade() {
            StartCoroutine(ScreenManager.ReplaceScreen("MainMenu", false, true));
        }

        void OnShareVideo() {
            if (GameManager.Singleton != null) {
                GameManager.Singleton.StopRecording();
                GameManager.Singleton.ShowSharingModal();
            }
        }

        void OnShareScore() {
            // Shares only when the preview's texture is a Texture2D; otherwise nothing happens.
            var screenShotAuto = scorePreview.mainTexture as Texture2D;
            
			if (screenShotAuto != null) {				
				ISN_Singleton<IOSSocialManager>.instance.ShareMedia ("Ixrorio", screenShotAuto);
			}
        }
	}
}
