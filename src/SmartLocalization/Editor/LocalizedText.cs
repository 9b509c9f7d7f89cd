/*
 * Sets a UI Text from the language manager using localizedKey. Start subscribes to language
 * changes and applies the current language at once, and OnDestroy unsubscribes only while a
 * manager instance still exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
	/// <summary>
	/// Wrapper class to use SmartLocalization with Unity UI
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class LocalizedText : MonoBehaviour
	{
		public string localizedKey = "INSERT_KEY_HERE";

		Text textObject;

		// Use this for initialization
		void Start ()
		{
			textObject = GetComponent<Text>();
			LanguageManager languageManager = LanguageManager.Instance;
			languageManager.OnChangeLanguage += OnChangeLanguage;
			OnChangeLanguage(languageManager);
		}

		void OnDestroy ()
		{
			if (LanguageManager.HasInstance)
			{
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}

		void OnChangeLanguage (LanguageManager languageManager)
		{
			// Ignores the manager it is passed and reads the singleton instead; the key is looked
			// up again on every language change.
			textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
		}

	}
}
