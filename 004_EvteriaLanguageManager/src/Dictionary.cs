/*
 * Looks up display strings by key through one shared ResourceManager. ChangeLanguage replaces that
 * manager, and GetString and SecurityQuestions create an English one on first use if none exists
 * yet. Language names map to embedded resource base names under the Dictionaries namespace.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Evteria.LanguageManager
{
    public class Dictionary
    {
        public class QuestionItem
        {
            public readonly string key;
            public readonly string value;
            public QuestionItem(string key, string value)
            {
                this.key = key;
                this.value = value;
            }
        }

        static ResourceManager resourceManager = null;
        static Dictionary<string, string> langResources = new Dictionary<string, string>()
        {
            { "English", "DictionaryEn" }
        };

        public static string[] Languages { get { return langResources.Keys.ToArray(); } }
        public static Dictionary.QuestionItem[] SecurityQuestions
        {
            get
            {
                if (resourceManager == null)
                    ChangeLanguage("English");

                var questions = new List<QuestionItem>();
                // Probes suffixes 0 through 19 and skips missing or empty entries, so gaps in
                // numbering are fine; if only _1 to _6 hold text, six items come back.
                for (int i = 0; i < 20; ++i)
                {
                    var s = resourceManager.GetString("Security_Question_" + i);
                    if (!string.IsNullOrEmpty(s))
                        questions.Add(new QuestionItem("Security_Question_" + i, s));
                }

                return questions.ToArray();
            }
        }

        public static void ChangeLanguage(string language)
        {
            // An unknown language name falls back to the first map entry instead of throwing.
            resourceManager = new ResourceManager(
                "Evteria.LanguageManager.Dictionaries." + (langResources.ContainsKey(language) ? langResources[language] : langResources.First().Value),
                typeof(Dictionary).GetTypeInfo().Assembly);
        }

        public static string GetString(string key)
        {
            if (resourceManager == null)
                ChangeLanguage("English");

            // Returns null for an absent key.
            return resourceManager.GetString(key);
        }
    }
}
