/*
 * Pre-game screen offering play, ship selection and a way back. Play starts the game and closes
 * this screen, and ship pushes ChooseShipMenu on top. Back fades fadeBg in over 0.25 s and swaps
 * to MainMenu only when the fade finishes.
 */
using UnityEngine;

namespace Ixrorio {
	public class GameMenu : ScreenController {
		public UIButton playButton;
		public UIButton shipButton;
		public UIButton closeButton;
		public UISprite fadeBg;

		// Use this for initialization
	    public override void Start () {
			screenName = "GameMenu";

	        base.Start();
	        
	        System.GC.Collect();

			EventDelegate.Add (playButton.onClick, OnPlay);
			EventDelegate.Add (shipButton.onClick, OnShip);
			EventDelegate.Add (closeButton.onClick, OnBack);			

			EventManager.TriggerPreGame();
		}

		void OnBack() {
			// Colliders stay off so that no further tap lands while the fade runs.
			ActivateColliders(false);

			TweenAlpha alpha = TweenAlpha.Begin(fadeBg.gameObject, 0.25f, 1.0f);
			alpha.AddOnFinished(OnCompletedFadeOut);
		}


	    void OnCompletedFadeOut() {
	        StartCoroutine(ScreenManager.ReplaceScreen("MainMenu", false, true));
	    }

		void OnPlay() {
			if (GameManager.Singleton != null) {
				GameManager.Singleton.StartGame ();
			}

			CloseScreen();
		}

		void OnShip() {
			ScreenManager.PushScreen("ChooseShipMenu");
		}
	}
}
