/*
 * A screen with two buttons: close calls the base class's CloseScreen, and the website button
 * opens a fixed web address in the system browser.
 */
using UnityEngine;
using PathologicalGames;
using SmartLocalization;

namespace Ixrorio {

	public class CreditsMenu : ScreenController {
		public UIButton closeButton;
		public UIButton websiteButton;
		
		public override void Start() {
			screenName = "CreditsMenu";
			base.Start();

			// close on click
			EventDelegate.Add(closeButton.onClick,CloseScreen);
			EventDelegate.Add(websiteButton.onClick,OnWebsite);
		}

		private void OnWebsite() {
			Application.OpenURL("http://www.studio.example");
		}
	}
}
