using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ExpertWidget.Utility.Logger;
using System.Reflection;

namespace ExpertWidget.Utility.Manager
{
    /// <summary>
    /// One entry of the embedded language table; ID is the culture code that SetLanguageDictionary
    /// takes.
    /// </summary>
    public class LanguageDisplayNameToCultureID
    {
        public string DisplayName { get;  set; }
        public string ID { get; set; }
    }

    /// <summary>
    /// Reference from https://stackoverflow.com/questions/2334694/wpf-changing-resources-dynamically
    /// </summary>
    class LanguageManager
    {
        /// <summary>
        /// There is lang_displayName & id json pair in "LanguageDisplayNameToCultureCode.json" in embedded resource folder
        /// e.g. {"日本語 (日本)":"ja-JP"}
        /// </summary>
        private static readonly List<LanguageDisplayNameToCultureID> _mLstLangDisplayNameToID = new List<LanguageDisplayNameToCultureID>();

        /// <summary>
        /// Starts as an empty dictionary that was never merged, so the first Remove in
        /// SetLanguageDictionary does nothing.
        /// </summary>
        private static ResourceDictionary preLanguageDictionary = new ResourceDictionary();
        /// <summary>
        /// Null until SetLanguageDictionary succeeds; a null code reaches the default branch of the
        /// switch and so loads English.
        /// </summary>
        private static string currentCultureInfo;

        /// <summary>
        /// Parse embedded resource file "LanguageDisplayNameToCultureCode.json" to refinedJson List
        /// </summary>
        public static void ParseLangDisplayNameToIdJson()
        {
            // Read the embeded json resource inside which conatins language displayname & language id in json format to refined json format
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The name must match the embedded file's namespace-qualified resource name; a
            // mismatch gives null, which is only logged and leaves the list empty.
            using (Stream jsonStream = assembly.GetManifestResourceStream("ExpertWidget.Resources.StringResources.LanguageDisplayNameToCultureCode.json"))
            {
                if (jsonStream != null)
                {
                    using (StreamReader jsonStreamReader = new StreamReader(jsonStream))
                    {
                        MemoryStream outStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonStreamReader.ReadToEnd()));
                        string originJsonStr = Encoding.UTF8.GetString(outStream.ToArray());
                        // Only top-level properties of a JSON object are taken; if the root is an
                        // array its items are not JProperty and nothing is added.
                        dynamic jsonData = JsonConvert.DeserializeObject(originJsonStr);
                        foreach (var item in jsonData)
                        {
                            if (item is JProperty jproperty)
                            {
                                // Entries are appended, so calling this method twice duplicates
                                // every pair.
                                _mLstLangDisplayNameToID.Add(new LanguageDisplayNameToCultureID { DisplayName = jproperty.Name, ID = jproperty.Value.ToString() });
                            }
                        }

                    }
                }
                else
                {
                    Logger.Logger.Log(Logger.Logger.LogType.Error, "ModelName", "[ParseLangDisplayNameToIdJson_embedded][ERROR] Cannot get stream from 'LanguageDisplayNameToCultureCode.json'! ");
                }
            }
        }

        /// <summary>
        /// Return _mLstLangDisplayNameToID:  [{"DisplayName": "日本語 (日本)",  "ID": "ja-JP"},
        ///                                  {"DisplayName": "그래피티 스튜디오", "ID": "ko-KR"}]; 
        /// </summary>
        /// <returns></returns>
        public static List<LanguageDisplayNameToCultureID> GetLangDisplayNameToIdList()
        {
            // Returns the live list, not a copy, so changes made by a caller are seen by every
            // later reader.
            return _mLstLangDisplayNameToID;
        }

        /// <summary>
        /// Get the ResourceDictionary based on the specified language
        /// </summary>
        /// <param name="LanguageCode">The specified language ID e.g. en-US</param>
        /// <returns>ResourceDictionary</returns>
        private static ResourceDictionary GetResourceDictionary(String LanguageCode)
        {
            // Each call builds a new dictionary and setting Source loads the XAML; any unlisted
            // code falls back to the en-US file.
            ResourceDictionary dictionary = new ResourceDictionary();
            switch (LanguageCode)
            {
                case "ar-AE": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.Arabic.xaml", UriKind.Relative); break;
                case "nl-NL": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.Dutch.xaml", UriKind.Relative); break;
                case "en-US": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.EditedEnglish.xaml", UriKind.Relative); break;
                case "fr-FR": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.French.xaml", UriKind.Relative); break;
                case "de-DE": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.German.xaml", UriKind.Relative); break;
                case "id-ID": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.Indonesian.xaml", UriKind.Relative); break;
                case "it-IT": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.Italian.xaml", UriKind.Relative); break;
                case "ja-JP": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.Japanese.xaml", UriKind.Relative); break;
                case "ko-KR": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.Korean.xaml", UriKind.Relative); break;
                case "ru-RU": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.Russian.xaml", UriKind.Relative); break;
                case "zh-CN": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.SimplifiedChinese.xaml", UriKind.Relative); break;
                case "es-ES": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.Spanish.xaml", UriKind.Relative); break;
                case "th-TH": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.Thai.xaml", UriKind.Relative); break;
                case "zh-TW": dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.TraditionalChinese.xaml", UriKind.Relative); break;
                default: dictionary.Source = new Uri(@"/Resources/StringResources/StringResources.EditedEnglish.xaml", UriKind.Relative); break;
            }
            return dictionary;
        }

        /// <summary>
        /// Get the ResouceDictionary based on the languge string code
        /// </summary>
        /// <param name="languageCode">The specified language ID e.g. en-US</param>
        public static ResourceDictionary GetLanguageDictionary(string languageCode)
        {
            return GetResourceDictionary(languageCode);
        }

        /// <summary>
        /// Set the getter and setter of the private field languageCode for CurrentCultureInfo there
        /// </summary>
        public static string CurrentCultureInfo { get => currentCultureInfo; set => currentCultureInfo = value; }

        /// <summary>
        /// Set the ResouceDictionary to the merged dictionaries of the App
        /// </summary>
        /// <param name="languageCode">The specified language ID e.g. en-US</param>
        public static void SetLanguageDictionary(string languageCode)
        {
            // If loading throws, the old dictionary is already removed, so no string resources
            // stay merged, while preLanguageDictionary and CurrentCultureInfo keep their old
            // values.
            try
            {
                if (preLanguageDictionary != null)
                {
                    // Removing the previous dictionary first keeps old and new keys from both
                    // being merged, where the one added later would win lookups.
                    Application.Current.Resources.MergedDictionaries.Remove(preLanguageDictionary);
                }

                ResourceDictionary dictionary = GetLanguageDictionary(languageCode);
                Application.Current.Resources.MergedDictionaries.Add(dictionary);

                // Cache the languageDictionary as preLanguageDictionary
                preLanguageDictionary = dictionary;

                // Set only after the add succeeds, so it always names the language last merged.
                CurrentCultureInfo = languageCode;

            }
            catch (Exception)
            {
                //Cant Load language File"
            }
        }

        /// <summary>
        /// Get the string values from ResourceDictionary through specified language
        /// </summary>
        /// <param name="sKey">The key of the sting resource</param>
        public static string GetCurrentLanguageString(string sKey)
        {
            // A missing key returns an empty string; a value that is not a string returns null
            // through the as cast.
            string sreturn = "";
            // Loads a fresh dictionary for the current code on every call instead of reading the
            // merged one, so each lookup reloads the resource file.
            ResourceDictionary dic = GetLanguageDictionary(CurrentCultureInfo);
            foreach (var key in dic.Keys)
            {
                // Uses the key's own Equals, so string keys match case-sensitively.
                if (key.Equals(sKey))
                {
                    sreturn = dic[key] as String;
                    break;
                }
            }
            return sreturn;
        }
        

    }
}
