/*
 * Small screen with a close button that calls the base CloseScreen and a vote button that hands a
 * fixed external link to Application.OpenURL.
 */
using UnityEngine;

namespace Ixrorio {
	public class GreenlightMenu : ScreenController {
		public UIButton voteButton;
		public UIButton closeButton;

		#region implemented abstract members of ScreenController
		public override void Start ()
		{
			screenName = "GreenlightMenu";

			base.Start ();

            EventDelegate.Add(voteButton.onClick, OnVote);
            EventDelegate.Add(closeButton.onClick, CloseScreen);
		}
		#endregion

        void OnVote() {
            Application.OpenURL("steam://url/CommunityFilePage/479979353");
        }
	}
}
