/*
 * Language picker in which each button passes a fixed language code to SelectLanguage.
 * SelectLanguage saves the code, applies it through the localization manager and closes the
 * screen.
 */
using UnityEngine;

namespace Ixrorio {
	public class LanguageMenu : ScreenController {
		public UIButton closeButton;
		public UIButton englishButton;
		public UIButton spanishButton;
		public UIButton arabicButton;
		public UIButton italianButton;
		public UIButton germanButton;
		public UIButton japaneseButton;
		public UIButton russianButton;
		public UIButton portugueseButton;
		public UIButton frenchButton;
		public UIButton traditionalChineseButton;
		public UIButton simplifiedChineseButton;
		public UIButton koreanButton;

		// Use this for initialization
		public override void Start ()
		{
			screenName = "LanguageMenu";

			base.Start ();


			EventDelegate.Add(closeButton.onClick, CloseScreen);
			// Each anonymous delegate captures its own literal code, so one shared handler serves
			// all twelve language buttons.
			EventDelegate.Add(englishButton.onClick, delegate(){SelectLanguage("en");});
			EventDelegate.Add(spanishButton.onClick, delegate(){SelectLanguage("es");});
			EventDelegate.Add(arabicButton.onClick, delegate(){SelectLanguage("ar");});
			EventDelegate.Add(italianButton.onClick, delegate(){SelectLanguage("it");});
			EventDelegate.Add(germanButton.onClick, delegate(){SelectLanguage("de");});
			EventDelegate.Add(japaneseButton.onClick, delegate(){SelectLanguage("ja");});
			EventDelegate.Add(russianButton.onClick, delegate(){SelectLanguage("ru");});
			EventDelegate.Add(portugueseButton.onClick, delegate(){SelectLanguage("pt");});
			EventDelegate.Add(frenchButton.onClick, delegate(){SelectLanguage("fr");});
			EventDelegate.Add(traditionalChineseButton.onClick, delegate(){SelectLanguage("zh-CHT");});
			EventDelegate.Add(simplifiedChineseButton.onClick, delegate(){SelectLanguage("zh-CHS");});
			EventDelegate.Add(koreanButton.onClick, delegate(){SelectLanguage("ko");});
		}

		private void SelectLanguage(string languageCode) {
			// MainMenu reads this "language" key to restore the choice, but only on its first
			// Start in a process.
			PlayerPrefs.SetString("language", languageCode);
			// The code is also set as defaultLanguage before switching, so the manager's default
			// follows the player's pick.
			SmartLocalization.LanguageManager.Instance.defaultLanguage = languageCode;
			SmartLocalization.LanguageManager.Instance.ChangeLanguage(languageCode);

			CloseScreen();
		}
	}
}
