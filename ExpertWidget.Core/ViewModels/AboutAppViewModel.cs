/*
 * Backs an About page that lists languages and applies the one the user picks. The constructor
 * fills the lists and selects an item from the stored language, or from the system culture when
 * none is stored. Each assignment to SelectedLanguageItem runs SetupLanguage, which saves the
 * choice and switches the language service, and then RefreshLanguage, which re-navigates with the
 * new culture.
 */
using DalneLia.UI.Interface;
using ExpertWidget.Kernel.Parameter;
using ExpertWidget.Models;
using ExpertWidget.Models.DataCollector.Interface;
using CommunityToolkit.Mvvm.ComponentModel;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;

namespace ExpertWidget.ViewModels
{
    public class AboutAppViewModel : ObservableRecipient
    {
        public static string ReleaseVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        private readonly INavigationService _navigationService;

        private readonly IDataCollector _dataCollector;

        private readonly ILanguageService _languageController;

        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly Type _navigateTargetType;

        /// <summary>
        /// Stays true until the setter of SelectedLanguageItem has run once, and that first run
        /// happens inside the constructor.
        /// </summary>
        private bool _isFirstOpen = true;

        private LanguageItem? _selectedLanguageItem;

        public List<LanguageItem> ListLanguageItems { get; } = new List<LanguageItem>();

        /// <summary>
        /// The culture last saved through the data collector. Later selections are saved only when
        /// their culture differs from it.
        /// </summary>
        private CultureInfo _lastLanguageCulture;

        private List<LanguageItem> _mappingLanguageItems = new List<LanguageItem>();

        public AboutAppViewModel(
            INavigationService navigationService,
            ILanguageService languages,
            IDataCollector dataCollector,
            Type navigateTargetType)
        {
            _navigationService = navigationService;
            _languageController = languages;
            _dataCollector = dataCollector;
            _navigateTargetType = navigateTargetType;

            InitialLanguageItems();
        }

        public int CurrentSettingTabIndex { get; set; }

        public LanguageItem? SelectedLanguageItem
        {
            get => _selectedLanguageItem;
            set
            {
                // A null assignment keeps the previous item, which is still reapplied and
                // re-navigated below.
                if (value != null)
                {
                    _selectedLanguageItem = value;
                }
                // The first run has no earlier culture to compare with, so it records the current
                // one and takes the default-language path.
                if (_isFirstOpen)
                {
                    _lastLanguageCulture = _selectedLanguageItem.MappedLanguage.Culture;
                    SetupLanguage(_isFirstOpen);
                }
                else
                {
                    SetupLanguage();
                }
                RefreshLanguage();
                _isFirstOpen = false;
                OnPropertyChanged(nameof(SelectedLanguageItem));
            }
        }

        /// <summary>
        /// Needs a non-null _selectedLanguageItem. The first call stores the default language.
        /// Later calls store the ID only if the culture changed, but they always call SetLanguage.
        /// </summary>
        private void SetupLanguage(bool isFirstAppOpened = false)
        {
            if (isFirstAppOpened)
            {
                _dataCollector.UserDataSetDefaultLanguage();
            }
            else
            {
                var newCulture = _selectedLanguageItem.MappedLanguage.Culture;
                if (!_lastLanguageCulture.Equals(newCulture))
                {
                    _dataCollector.UserDataSetLanguage(_selectedLanguageItem.ID);
                    _lastLanguageCulture = newCulture;
                }
            }
            _logger.Trace("SetupLanguage: " + _selectedLanguageItem.ID);
            _languageController.SetLanguage(_selectedLanguageItem.ID);
            _logger.Info("Language set to: {0}", _selectedLanguageItem.ID);
        }

        /// <summary>
        /// As an async void method, this returns to the setter at the await. The setter therefore
        /// raises PropertyChanged before the navigation runs about 100 ms later.
        /// </summary>
        private async void RefreshLanguage()
        {
            await Task.Delay(100);
            // Navigates with no target page, so the item's ID must be a valid culture name.
            _navigationService.NavigateTo(null, new CultureInfo(_selectedLanguageItem.ID));
        }

        private void InitialLanguageItems()
        {
            _logger.Info("Initialize language items");
            var currentLanguage = _languageController.GetLanguage();
            foreach (var languageName in LanguageParameter.LanguageDictionary)
            {
                ListLanguageItems.Add(new LanguageItem(languageName.Value, languageName.Key));
            }

            foreach (var languageMapping in LanguageParameter.LanguageAndDisplayNameMappingForJson())
            {
                _mappingLanguageItems.Add(new LanguageItem(languageMapping.Value, languageMapping.Key));
            }

            if (string.IsNullOrEmpty(currentLanguage))
            {
                _logger.Trace("CurrentPrimaryLanguageOverride is null or empty");
                var systemCurrentLanguage = _languageController.GetCurrentCultureName();
                // This assignment runs the full setter, so construction already applies the
                // language and schedules navigation.
                SelectedLanguageItem = LanguageItem.MappingLanguage(systemCurrentLanguage);
            }
            else
            {
                SelectedLanguageItem = LanguageItem.MappingLanguage(currentLanguage);
            }
        }

        /// <summary>
        /// Searches in three steps: an exact ID match, then the same two-letter language, then the
        /// first ID containing "en". For example, "fr-CA" matches "fr-FR" in the second step.
        /// Matches from the first two steps also run the setter.
        /// </summary>
        private LanguageItem MappingLanguage(List<LanguageItem> mappingLanguageItems, string currentLanguage)
        {
            foreach (var value in mappingLanguageItems)
            {
                if (value.ID == currentLanguage)
                {
                    SelectedLanguageItem = value;
                    return value;
                }
            }

            // An unknown culture name throws CultureNotFoundException here.
            var currentCulture = new CultureInfo(currentLanguage);
            foreach (var languageItem in mappingLanguageItems)
            {
                if (languageItem.Culture.TwoLetterISOLanguageName == currentCulture.TwoLetterISOLanguageName)
                {
                    SelectedLanguageItem = languageItem;
                    return languageItem;
                }
            }
            // Returns null if no ID contains "en".
            return mappingLanguageItems.Find(x => x.ID.Contains("en"));
        }
    }
}
