// Small working replacement for SmartLocalization's LanguageManager: reads Languages/<code>.txt (key=value lines) beside the app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace SmartLocalization {
    public class LanguageManager : MonoBehaviour {
        public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);
        public event ChangeLanguageEventHandler OnChangeLanguage;

        public string defaultLanguage = "en";

        static LanguageManager instance;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance {
            get {
                if (instance == null) instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                return instance;
            }
        }

        public static bool HasInstance {
            get { return instance != null; }
        }

        public static void SetDontDestroyOnLoad() {
            DontDestroyOnLoad(Instance.gameObject);
        }

        static string FileOf(string code) {
            return Path.Combine(AppContext.BaseDirectory, "Languages", code + ".txt");
        }

        void Awake() {
            instance = this;
            Load(defaultLanguage);
        }

        void OnDestroy() {
            if (instance == this) instance = null;
        }

        void Load(string code) {
            texts.Clear();
            if (!IsLanguageSupported(code)) return;
            foreach (string line in File.ReadAllLines(FileOf(code))) {
                int eq = line.IndexOf('=');
                if (eq > 0) texts[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        public bool IsLanguageSupported(string languageName) {
            return !string.IsNullOrEmpty(languageName) && File.Exists(FileOf(languageName));
        }

        public void ChangeLanguage(string languageName) {
            if (!IsLanguageSupported(languageName)) return;
            Load(languageName);
            if (OnChangeLanguage != null) OnChangeLanguage(this);
        }

        public string GetSupportedSystemLanguageCode() {
            // The code is taken from the system culture through CultureInfo, whereas
            // SmartLocalization maps Unity's Application.systemLanguage.
            CultureInfo culture = CultureInfo.CurrentUICulture;
            string code = culture.TwoLetterISOLanguageName;
            if (code == "zh") {
                string n = culture.Name;
                bool traditional = n.Contains("Hant") || n.EndsWith("TW") || n.EndsWith("HK") || n.EndsWith("MO") || n == "zh-CHT";
                code = traditional ? "zh-CHT" : "zh-CHS";
            }
            return IsLanguageSupported(code) ? code : defaultLanguage;
        }

        // A missing key gives the key itself, so callers that string.Format the value still work.
        public string GetTextValue(string key) {
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : key;
        }
    }
}
