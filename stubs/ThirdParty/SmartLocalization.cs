// Stand-in for SmartLocalization.LanguageManager (third-party Unity localisation asset): the strings of
// the chosen language come from Resources/Localization/<language code>.json, one JSON object of
// key to text, loaded with Resources.Load<TextAsset>("Localization/<code>").
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager s_instance;

        Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                return s_instance;
            }
        }

        /// <summary>
        /// A language without a data file leaves no strings, and logs an error.
        /// </summary>
        public void ChangeLanguage(string languageCode)
        {
            var data = Resources.Load<TextAsset>("Localization/" + languageCode);
            if (data == null)
                Debug.LogError("No localisation data for language: " + languageCode);
            _texts = data == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(data.text);
        }

        /// <summary>
        /// Null for a key the language does not have.
        /// </summary>
        public string GetTextValue(string key)
        {
            string text;
            return _texts.TryGetValue(key, out text) ? text : null;
        }
    }
}
