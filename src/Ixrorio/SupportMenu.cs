/*
 * Support screen in which one button opens a mail link and another opens the privacy page, both
 * through Application.OpenURL; close uses the base CloseScreen.
 */
using UnityEngine;

namespace Ixrorio {
	public class SupportMenu : ScreenController {
		public UIButton closeButton;
		public UIButton supportButton;
		public UIButton privacyButton;

		#region implemented abstract members of ScreenController
		public override void Start ()
		{
			screenName = "SupportMenu";

			base.Start ();

			EventDelegate.Add(closeButton.onClick, CloseScreen);
			EventDelegate.Add(supportButton.onClick, OnSupport);
			EventDelegate.Add(privacyButton.onClick, OnPrivacy);
		}
		#endregion

		void OnSupport() {
			Application.OpenURL("mailto:support@studio.example");
		}

		void OnPrivacy() {
			Application.OpenURL("http://www.studio.example/privacy");
		}
	}
}
