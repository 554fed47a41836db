/*
 * Sizes the window for the welcome page from its DPI. On Continue, it sends the user to the
 * privacy statement page until the current version has been accepted, and otherwise to MainPage.
 */
using DalneLia.UI.Interface;
using ExpertWidget.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using NLog;
using System.Globalization;
using Windows.Globalization;
using WinUIEx;
using static ExpertWidget.UI.Utilities.ViewModelLocatorHelper;

namespace ExpertWidget.Views
{
    public sealed partial class WelcomePage : Page
    {
        private readonly static ViewModelLocator _viewModelLocator = GetViewModelLocator();
        private readonly static INavigationService _navigationService = _viewModelLocator.NavigationService;
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public WelcomePage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // If add width here the content will scale twice, so we should add additional MinWidth.
            double dpi = MainWindow.Handle.GetDpiForWindow();
            // At 144 DPI the scale is 1.5, so DPI becomes 122.4. That gives MinWidth 841.5 and
            // MinHeight 867. At 120 DPI, scale 1.25 reduces DPI to 114.
            var scaleFactor = dpi / 96D;
            if (scaleFactor >= 1.48)
            {
                dpi *= 0.85;
            }
            else if (scaleFactor >= 1.24)
            {
                dpi *= 0.95;
            }

            // A window shorter than the scaled minimum height is widened to 1.88 times that
            // height. At 96 DPI this is 1278.4.
            if (MainWindow.Handle.Height < (680D * dpi / 96D))
            {
                MainWindow.Handle.Width = (680D * dpi / 96D) * 1.88;
            }

            MainWindow.Handle.MinWidth = 660D * dpi / 96D;
            MainWindow.Handle.MinHeight = 680D * dpi / 96D;
        }

        private void Button_Continue_Click(object sender, RoutedEventArgs e)
        {
            string language = ApplicationLanguages.PrimaryLanguageOverride;
            // The privacy check runs on every click, so a changed statement version routes the
            // user back to acceptance.
            if (!PersonalDataPage.HasAcceptedPrivacyStatement())
            {
                _navigationService.NavigateTo(typeof(PersonalDataPage), new CultureInfo(language));
                return;
            }
            _navigationService.NavigateTo(typeof(MainPage), new CultureInfo(language));
        }
    }
}
