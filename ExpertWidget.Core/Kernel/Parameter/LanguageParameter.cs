/*
 * Relates UI culture names such as "en-US" to a numeric language id and to a display label, and
 * loads a further culture-to-label mapping from a JSON resource embedded in this assembly. The two
 * static dictionaries share the same fifteen culture keys, so a language added to one needs adding
 * to the other.
 */
using DalneLia.IO;
using System.Collections.Generic;
using System.Reflection;

namespace ExpertWidget.Kernel.Parameter
{
    /// <summary>
    /// Keys use the default case-sensitive comparer, so "en-us" would not match "en-US".
    /// </summary>
    public class LanguageParameter
    {
        /// <summary>
        /// 使用者偏好UI語系與database _lcid 壓存檔之關聯性
        /// </summary>
        public static readonly Dictionary<string, LanguageId> LanguageDictionaryForDB = new Dictionary<string, LanguageId>()
        {
            { "ar-AE",      LanguageId.Arabic },
            { "nl-NL",      LanguageId.Dutch },
            { "en-US",      LanguageId.English },
            { "fr-FR",      LanguageId.French },
            { "de-DE",      LanguageId.German },
            { "id-ID",      LanguageId.Indonesian },
            { "it-IT",      LanguageId.Italian },
            { "ja-JP",      LanguageId.Japanese },
            { "ko-KR",      LanguageId.Korean },
            { "ru-RU",      LanguageId.Russian },
            { "zh-CN",      LanguageId.SimplifiedChinese },
            { "es-ES",      LanguageId.Spanish },
            { "th-TH",      LanguageId.Thai },
            { "zh-TW",      LanguageId.TraditionalChinese },
            { "uk-UA",      LanguageId.Ukrainian }
        };

        /// <summary>
        /// 使用者偏好UI語系與使用者偏好語系選項顯示名稱之關聯性
        /// </summary>
        public static readonly Dictionary<string, string> LanguageDictionary = new Dictionary<string, string>()
        {
            { "ar-AE",      "United Arab Emirates / Ar (AE)" },
            { "nl-NL",      "The Netherlands / Nl (NL)" },
            { "en-US",      "United States / En (US)" },
            { "fr-FR",      "France / Fr (FR)" },
            { "de-DE",      "Germany / De (DE)" },
            { "id-ID",      "Indonesia / id (ID)" },
            { "it-IT",      "Italy / it (IT)" },
            { "ja-JP",      "Japan / ja (JP)" },
            { "ko-KR",      "Korea / ko (KR)" },
            { "ru-RU",      "Russia / ru (RU)" },
            { "zh-CN",      "China / zh (CN)" },
            { "es-ES",      "Spain / es (ES)" },
            { "th-TH",      "Thailand / th (TH)" },
            { "zh-TW",      "Taiwan / zh (TW)" },
            { "uk-UA",      "Ukraine / uk (UA)" }
        };

        /// <summary>
        /// Members take implicit values 0 to 14 in declaration order, so English is 0 and Ukrainian
        /// is 14; inserting or reordering members changes the number behind each later name.
        /// </summary>
        public enum LanguageId
        {
            English,
            TraditionalChinese,
            SimplifiedChinese,
            Russian,
            French,
            German,
            Spanish,
            Italian,
            Dutch,
            Indonesian,
            Japanese,
            Korean,
            Thai,
            Arabic,
            Ukrainian
        }

        /// <summary>
        /// Reads the embedded mapping on each call, and no result is cached.
        /// </summary>
        public static Dictionary<string, string> LanguageAndDisplayNameMappingForJson()
        {
            // The executing assembly is the one holding this code, which is where the JSON is
            // embedded.
            var assembly = Assembly.GetExecutingAssembly();

            var reader = new JsonFileStream<Dictionary<string, string>>();

            // The manifest name must match exactly, including case; renaming or moving the JSON
            // changes it, and GetManifestResourceStream then returns null.
            var resourceName = "ExpertWidget.Core.LanguageAndDisplayNameMapping.json";
            var stream = assembly.GetManifestResourceStream(resourceName);

            return reader.ReadFile(stream);
        }
    }
}
