/*
 * Shows the privacy statement and records acceptance by writing the current statement version to a
 * file under the user's temp folder. Other pages call the static HasAcceptedPrivacyStatement
 * before navigating; it compares the stored text with the version number, so raising
 * PrivacyStatementVersion makes earlier acceptances fail the check. On load, the page sets the
 * window's minimum size from its DPI and builds the policy text as plain text, a link and more
 * plain text. Agreeing saves the version, then navigates to MainPage using the primary language
 * override as the culture.
 */
using DalneLia.IO;
using DalneLia.UI.Interface;
using ExpertWidget.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using NLog;
using System;
using System.Globalization;
using System.IO;
using Windows.Globalization;
using WinUIEx;
using static ExpertWidget.UI.Utilities.ViewModelLocatorHelper;
using StringResources = ExpertWidget.Resources.StringResources.Resources;

namespace ExpertWidget.Views
{
    public sealed partial class PersonalDataPage : Page
    {
        /// <summary>
        /// The file sits under the temp folder, so if it is deleted the check returns false and
        /// acceptance is asked for again.
        /// </summary>
        public static readonly string StatementVerPath = Path.Combine(Path.GetTempPath(), "BRIVERIA", "ExpertWidget", "StatementVer.json");
        public static readonly int PrivacyStatementVersion = 1;

        private static readonly IFileStream<string> _fileStream = new JsonFileStream<string>();
        private static readonly ViewModelLocator _viewModelLocator = GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public PersonalDataPage()
        {
            InitializeComponent();
            SetValue(AutomationProperties.NameProperty, StringResources.PersonalDataStatementName);
        }

        /// <summary>
        /// Returns true only when the file exists and its text equals the version string. A missing
        /// file, an older version or any read exception all give false; the exception is logged as
        /// a warning.
        /// </summary>
        public static bool HasAcceptedPrivacyStatement()
        {
            bool result = false;
            try
            {
                if (File.Exists(StatementVerPath))
                {
                    string privacyStatementVersionStr = _fileStream.ReadFile(StatementVerPath);
                    // This is a string comparison: a stored "1" matches version 1, while "0" or
                    // "2" does not.
                    if (privacyStatementVersionStr == PrivacyStatementVersion.ToString())
                    {
                        result = true;
                    }
                    else
                    {
                        _logger.Debug($"The accepted privacy statement is too old to use: {privacyStatementVersionStr}");
                    }
                }
                else
                {
                    _logger.Debug($"Cannot find accepted privacy statement.");
                }
            }
            catch (Exception ex)
            {
                _logger.Warn($"Cannot read privacy statement state correctlt: {ex}");
            }

            return result;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Above 96 DPI the DPI is cut by 10% before scaling. For example, 144 DPI becomes
            // 129.6, giving MinWidth 520 × 1.35 = 702 and MinHeight 688.5. At 96 DPI the minimums
            // stay 520 × 510.
            double dpi = MainWindow.Handle.GetDpiForWindow();
            if (dpi > 96D)
            {
                dpi *= 0.90D;
            }

            MainWindow.Handle.MinWidth = 520D * dpi / 96D;
            MainWindow.Handle.MinHeight = 510D * dpi / 96D;

            // Clearing first stops a repeated Loaded event from appending the text a second time.
            txtblockPrivacyPolicy.Inlines.Clear();

            // Normal.
            var privacyPolicyRun0 = new Run();
            privacyPolicyRun0.Text = StringResources.DataStatementContent5;
            txtblockPrivacyPolicy.Inlines.Add(privacyPolicyRun0);

            // Hyperlink.
            var privacyPolicyHyperlink = new Hyperlink();
            privacyPolicyHyperlink.NavigateUri = new Uri("https://www.vendor.example/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy");

            var privacyPolicyRun = new Run();
            privacyPolicyRun.Text = StringResources.BRIVERIAPrivacyPolicy;
            privacyPolicyHyperlink.Inlines.Add(privacyPolicyRun);

            txtblockPrivacyPolicy.Inlines.Add(privacyPolicyHyperlink);

            // Normal.
            var privacyPolicyRun2 = new Run();
            privacyPolicyRun2.Text = StringResources.DataStatementEnding;
            txtblockPrivacyPolicy.Inlines.Add(privacyPolicyRun2);
        }

        /// <summary>
        /// The version is written before navigating. If the write or the culture lookup throws, the
        /// error is logged and the user stays on this page.
        /// </summary>
        private void OnStatementAgreeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Remeber the settings.
                string verDirPath = Directory.GetParent(StatementVerPath).FullName;
                // The parent folder may not exist on first run, so it is created before writing.
                if (!Directory.Exists(verDirPath))
                {
                    Directory.CreateDirectory(verDirPath);
                }

                _fileStream.WriteFile(PrivacyStatementVersion.ToString(), StatementVerPath);

                // Navigate.
                string language = ApplicationLanguages.PrimaryLanguageOverride;
                _navigationService.NavigateTo(typeof(MainPage), new CultureInfo(language));
            }
            catch (Exception ex)
            {
                _logger.Error($"Cannot write privacy statement state correctly: {ex}");
            }
        }
    }
}
