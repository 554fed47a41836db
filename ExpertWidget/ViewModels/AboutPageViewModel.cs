/*
 * Builds the language drop-down for the about page, chooses which entry starts selected, and saves
 * later choices. The constructor reads the last saved language ID from a JSON cache file. If there
 * is none, it uses the current thread culture, and if that matches nothing it falls back to the
 * "English / United States" entry. It then sets the list and index properties. The first index
 * assignment only records the position. Every later one applies the language through
 * LanguageManager, rewrites the cache and reports the choice to DataCollector.
 */
using ExpertWidget.Utility.Manager;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Constant = ExpertWidget.Global.Constant;

namespace ExpertWidget.ViewModels
{
    public class AboutPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Position shared by both parallel lists below, so one index picks both a display name and
        /// its culture ID.
        /// </summary>
        private int _langDisplayNameIndex;
        private string customLanguage;
        private List<LanguageDisplayNameToCultureID> _lstLangDisplayNameToID = LanguageManager.GetLangDisplayNameToIdList();
        /// <summary>
        /// Entry i here and entry i in _lstLangID come from the same element, which keeps the two
        /// lists aligned.
        /// </summary>
        private List<string> _lstLangDisplayName = new List<string>();
        private List<string> _lstLangID = new List<string>();
        private List<string> _langDisplayNameList = new List<string>();
        /// <summary>
        /// True only until the first index assignment, so the selection made during construction is
        /// not applied or written back to the cache.
        /// </summary>
        private bool _isFirstOpen = true;

        private static readonly string _cachePath = Constant.LANG_CACHE_PATH;

        public AboutPageViewModel()
        {
            _SetupLanguageItem();
        }

        public List<string> LangDisplayNameList
        {
            get { return _langDisplayNameList; }
            set
            {
                _langDisplayNameList = value;
                RaisePropertyChanged(nameof(LangDisplayNameList));
            }
        }
        public int LangDisplayNameIndex
        {
            get { return _langDisplayNameIndex; }
            set
            {
                _langDisplayNameIndex = value;
                // 例外狀況, 更換語系時
                if (!_isFirstOpen)
                {
                    //auto change control language as well
                    customSetupLanguage(_langDisplayNameIndex);
                }
                _isFirstOpen = false;
                RaisePropertyChanged(nameof(LangDisplayNameIndex));
            }
        }

        public static string ReleaseVersion { get; set; }

        /// <summary>
        /// Virtual so a subclass can point the language cache at another file.
        /// </summary>
        protected virtual string CachePath
        {
            get { return _cachePath; }
        }

        private void _SetupLanguageItem()
        {
            LanguageManager.ParseLangDisplayNameToIdJson();

            // 顯示上次選擇的語言, 若無則使用目前的系統語言
            customLanguage = (dynamic)ReadCache(CachePath);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            int _index = -1;
            foreach (LanguageDisplayNameToCultureID _element in _lstLangDisplayNameToID)
            {
                _lstLangDisplayName.Add(_element.DisplayName);
                _lstLangID.Add(_element.ID);
            }

            if (customLanguage == null)
            {
                // Prefix match, so a culture named "fr-FR" selects the first ID that begins with
                // "fr-FR".
                _index = _lstLangID.FindIndex(x => x.StartsWith(culture.Name));
            }
            else
            {
                _index = _lstLangID.FindIndex(x => x.StartsWith(customLanguage));
            }
            // find 'en-US'
            if (_index == -1)
            {
                // This fallback matches on display text rather than ID; if no entry matches, the
                // index stays -1.
                _index = _lstLangDisplayName.FindIndex(x => x.StartsWith("English / United States"));
            }

            // 語系的下拉選單
            LangDisplayNameList = _lstLangDisplayName;
            // Because _isFirstOpen is still true here, this assignment only selects the entry and
            // writes nothing to the cache.
            LangDisplayNameIndex = _index;
        }

        /// <summary>
        /// SelectedIndex must be a valid position in _lstLangID.
        /// </summary>
        public void customSetupLanguage(int SelectedIndex)
        {
            LanguageManager.SetLanguageDictionary(_lstLangID[SelectedIndex]);
            WriteCache(_lstLangID[SelectedIndex], CachePath);
            Utility.DataCollector.DataCollector.UserDataSetLanguage(_lstLangID[SelectedIndex]);
        }

        public void WriteCache(string customLanguage, string jsonPath)
        {
            string folderDir = Directory.GetParent(jsonPath).FullName;
            if (!Directory.Exists(folderDir))
            {
                Directory.CreateDirectory(folderDir);
            }

            // The ID is stored as a JSON string literal, so "de-DE" is written with its quotes and
            // ReadCache gets the plain string back.
            string jsonData = JsonConvert.SerializeObject(customLanguage);
            File.WriteAllText(jsonPath, jsonData);
        }
        public object ReadCache(string jsonPath)
        {
            if (File.Exists(jsonPath))
            {
                var jsonData = File.ReadAllText(jsonPath);
                return JsonConvert.DeserializeObject(jsonData);
            }
            else
            {
                return null;
            }
        }

    }
}
