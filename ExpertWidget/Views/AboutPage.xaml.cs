using ExpertWidget.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using static ExpertWidget.UI.Utilities.ViewModelLocatorHelper;

namespace ExpertWidget.Views
{
    /// <summary>
    /// Language, Fn lock and version; reached from MainPage's About button and Settings link.
    /// </summary>
    public sealed partial class AboutPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = GetViewModelLocator();

        public AboutPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Fn lock choice is shown only when the device service reports the FnKeySwitch
        /// feature.
        /// </summary>
        public Visibility FnLockVisibility => _viewModelLocator.InputAndTouch.IsFnKeySwitchSupported == true ? Visibility.Visible : Visibility.Collapsed;

        private void Button_Click_Back(object sender, RoutedEventArgs e)
        {
            Frame.Navigate(typeof(MainPage));
        }

        /// <summary>
        /// Shows the personal data statement again, after it was accepted.
        /// </summary>
        private async void Button_Click_PersonalDataStatement(object sender, RoutedEventArgs e)
        {
            await new PersonalDataDialog { XamlRoot = XamlRoot }.ShowAsync();
        }
    }
}
