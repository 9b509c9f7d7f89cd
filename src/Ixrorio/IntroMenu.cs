/*
 * Splash screen that waits delay seconds, 2 by default, then replaces itself with MainMenu.
 */
using UnityEngine;

namespace Ixrorio {
    public class IntroMenu : ScreenController {
        public float delay = 2.0f;

        // Use this for initialization
        public override void Start() {
            screenName = "IntroMenu";

            base.Start();
						
			Invoke("NextScene", delay);
        }

        void NextScene() {
            StartCoroutine(ScreenManager.ReplaceScreen("MainMenu", false, true));
        }
    }
}
