/*
 * Describes a UI language by display name, culture id and CultureInfo, and maps any culture id
 * onto one of the languages listed by LanguageParameter. The mapping tries an exact id match
 * first, then a match on the two-letter language, then falls back to English. Equality compares
 * display names only.
 */
using System.Collections.Generic;
using ExpertWidget.Kernel.Parameter;
using System.Globalization;

namespace ExpertWidget.Models
{
    public class LanguageItem
    {
        public LanguageItem(string displayName, string id)
        {
            DisplayName = displayName;
            // new CultureInfo throws CultureNotFoundException for an unknown id, so both this
            // constructor and MappingLanguage fail on such ids.
            Culture = new CultureInfo(id);
            ID = id;
        }

        public string DisplayName { get; private set; }
        public string ID { get; private set; }
        /// <summary>
        /// Recomputed on every read, building a new LanguageItem each time.
        /// </summary>
        public LanguageItem MappedLanguage => MappingLanguage(ID);

        public CultureInfo Culture { get; private set; }

        public static LanguageItem MappingLanguage(string currentLanguageID)
        {
            foreach (var itemContent in _mappingLanguageItems)
            {
                if (itemContent.Key == currentLanguageID)
                {
                    return new LanguageItem(itemContent.Value, itemContent.Key);
                }
            }
            // find the same TwoLetterISOLanguageName
            var currentLanguageCulture = new CultureInfo(currentLanguageID);
            // Example: with keys "en" and "fr-FR", the id "fr-CA" has no exact key but shares
            // "fr", so the fr-FR item is returned. When several keys share the language, the first
            // in dictionary enumeration order wins.
            foreach (var itemContent in _mappingLanguageItems)
            {
                var curCulture = new CultureInfo(itemContent.Key);

                if (curCulture.TwoLetterISOLanguageName == currentLanguageCulture.TwoLetterISOLanguageName)
                {
                    return new LanguageItem(itemContent.Value, itemContent.Key);
                }
            }

            var defaultKeyForEnglish = "en";
            // If the map has no "en" key, the returned item has a null display name.
            _ = _mappingLanguageItems.TryGetValue(key: defaultKeyForEnglish,
                                                 out string resultValueForEnglish);
            // default is english
            return new LanguageItem(resultValueForEnglish, defaultKeyForEnglish);
        }

        public override bool Equals(object obj)
        {
            var item = obj as LanguageItem;
            return item != null &&
                   DisplayName == item.DisplayName;
        }

        private static readonly Dictionary<string, string> _mappingLanguageItems = LanguageParameter.LanguageAndDisplayNameMappingForJson();
    }
}
