/*
 * Pause overlay in which the play button or the Cancel input resumes the level through
 * GameManager, when one exists, and closes the screen.
 */
using UnityEngine;

namespace Ixrorio {
	public class PauseMenu : ScreenController {
		public UIButton playButton;

		// Use this for initialization
	    public override void Start () {
			screenName = "PauseMenu";

	        base.Start();
			
			EventDelegate.Add (playButton.onClick, OnPlay);
		}

        protected override void Update() {
            base.Update();

            if (Input.GetButtonDown("Cancel")) {
                OnPlay();
            }
        }
				
		void OnPlay() {
			if (GameManager.Singleton != null) {
				GameManager.Singleton.ResumeLevel();
			}

			CloseScreen();
		}
	}
}
