// Stands in for Smart Localization, the string-table library: English only, read from the
// plain strings file Resources/Localization/en.txt, one `Key = text` a line (`#` starts a comment).
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization {
    public class LanguageManager {
        static LanguageManager _instance;
        Dictionary<string, string> _texts;

        public static LanguageManager Instance {
            get {
                if (_instance == null)
                    _instance = new LanguageManager();
                return _instance;
            }
        }

        // The text of a key, or null when the strings file has no such key.
        public string GetTextValue(string key) {
            if (_texts == null)
                _texts = Load();
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : null;
        }

        static Dictionary<string, string> Load() {
            var asset = Resources.Load<TextAsset>("Localization/en");
            var texts = new Dictionary<string, string>();
            foreach (var line in asset.text.Split('\n')) {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.TrimStart().StartsWith("#"))
                    texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return texts;
        }
    }
}
