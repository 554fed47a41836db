/*
 * A WinUI content dialog for choosing a custom function command, whose state lives in a view model
 * reached through a static locator that every instance shares. ShowDialog lets only one showing
 * run at a time across all instances, and shows the dialog again while the primary button is
 * pressed with no command selected. The folder and .exe pickers write their results into the view
 * model. Other handlers keep the search placeholder, the URL box's accessible name and a
 * refresh-icon spin up to date, and SetParent sets the XamlRoot the dialog appears in.
 */
using DalneLia.Shell;
using ExpertWidget.Models;
using ExpertWidget.UI.Utilities;
using ExpertWidget.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace ExpertWidget.Views
{
    public sealed partial class CustomFunctionCommandDialog : ContentDialog
    {
        public CustomFunctionCommandDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The dialog's view model, for the typed bindings of its XAML.
        /// </summary>
        public CustomFunctionCommandViewModel ViewModel => _viewModelLocator.CustomFunctionCommand;

        /// <summary>
        /// Read by the loop in ShowDialog: while this is null after a Primary press, the dialog is
        /// shown again.
        /// </summary>
        public FunctionCommand SelectedCustomFunctionCommand
        {
            get { return _viewModelLocator.CustomFunctionCommand.CustomFunctionCommand; }
        }

        public void SetParent(XamlRoot xamlRoot)
        {
            this.XamlRoot = xamlRoot;
        }

        public async Task<ContentDialogResult> ShowDialog()
        {
            // The semaphore is static with a count of 1, so a second ShowDialog call on any
            // instance waits here until the first returns.
            await _dlgPopLock.WaitAsync();

            ContentDialogResult result;

            try
            {
                // keep showing dialog if settings are not inputted,
                // until user cancel operation
                do
                {
                    // A Secondary or None result ends the loop on the first pass; only a Primary
                    // result with no selected command repeats it.
                    result = await ShowAsync();
                    HandleDlgCallback(result);
                }
                while (result == ContentDialogResult.Primary && null == SelectedCustomFunctionCommand);
            }
            finally
            {
                // Released also when ShowAsync throws, so a later ShowDialog call is not blocked.
                _dlgPopLock.Release();
            }

            return result;
        }

        /// <summary>
        /// Static, so it is shared by every dialog instance rather than held per dialog.
        /// </summary>
        private static readonly SemaphoreSlim _dlgPopLock = new SemaphoreSlim(1, 1);

        private void HandleDlgCallback(ContentDialogResult result)
        {
            switch (result)
            {
                case ContentDialogResult.Primary:
                    // Runs after each Primary press, so the URL box's accessible name picks up the
                    // invalid-URL text if it is now shown.
                    SetUrlTextBoxNarrationContent();
                    break;
                case ContentDialogResult.Secondary:
                    break;
                case ContentDialogResult.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// Static and set once, so all dialogs read and write the same view model objects.
        /// </summary>
        private static ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        private void Button_Click_Browse(object sender, RoutedEventArgs e)
        {
            IntPtr hWnd = WindowNative.GetWindowHandle(MainWindow.Handle);
            FileFolderPicker picker = new FileFolderPicker();
            // The folder picker opens at the user profile path, with the main window's handle as
            // its owner.
            _viewModelLocator.CustomFunctionCommand.SelectedPath = picker.SelectFolder(
                    "",
                    Kernel.Parameter.PathParameter.PathUserProfile, hWnd);
        }

        private async void Button_Click_FindMore(object sender, RoutedEventArgs e)
        {
            // Static flag that drops repeat clicks while a file picker is already open; it is
            // cleared after the picker returns, whether or not a file was chosen.
            if (_fileOpenPickerIsOpeningFlag)
            {
                return;
            }

            _fileOpenPickerIsOpeningFlag = true;

            var openPicker = new FileOpenPicker();
            var hwnd = WindowNative.GetWindowHandle(MainWindow.Handle);
            // A desktop WinUI app has to tie the picker to a window handle before it can show it.
            InitializeWithWindow.Initialize(openPicker, hwnd);
            openPicker.FileTypeFilter.Add(".exe");
            var file = await openPicker.PickSingleFileAsync();
            if (null != file)
            {
                _viewModelLocator.CustomFunctionCommand.AddApplicationIntoCandidate.Execute(file.Path);
            }

            _fileOpenPickerIsOpeningFlag = false;
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // The target is always 360 degrees below the current angle, so each click adds one
            // full turn: from 0 it goes to -360, then to -720.
            AnimateProgressRing(RefreshButtonRotateTransform.Angle - 360, 400);
        }

        private void AnimateProgressRing(double to, double milliseconds = 400)
        {
            Storyboard sb = new Storyboard();

            var da = new DoubleAnimation();
            da.Duration = TimeSpan.FromMilliseconds(milliseconds);
            da.EnableDependentAnimation = true;
            da.To = to;

            Storyboard.SetTargetProperty(da, nameof(RefreshButtonRotateTransform.Angle));
            Storyboard.SetTarget(da, RefreshButtonRotateTransform);

            sb.Children.Add(da);

            sb.Begin();
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            HandleSearchTextboxPlaceHolderVisibility();
        }

        private void SearchTextBox_FocusStateChanged(object sender, RoutedEventArgs e)
        {
            HandleSearchTextboxPlaceHolderVisibility();
        }

        private void HandleSearchTextboxPlaceHolderVisibility()
        {
            // The placeholder shows only when the box is both empty and unfocused; an empty but
            // focused box hides it.
            var visibility = string.IsNullOrEmpty(SearchTextBox.Text) && (SearchTextBox.FocusState == FocusState.Unfocused)
                ? Visibility.Visible
                : Visibility.Collapsed;
            SearchTextboxPlaceHolder.Visibility = visibility;
        }

        private void SetUrlTextBoxNarrationContent()
        {
            // The name is the radio button's content, and when the invalid-URL text is visible the
            // localized InvalidURL string is added after ". ".
            string narration = txtInvalidUrl.Visibility == Visibility.Visible
                ? $@"{RadioButtonUrl.Content.ToString()}. {_viewModelLocator.LanguageController.GetCurrentLanguageString(@"InvalidURL")}"
                : RadioButtonUrl.Content.ToString();
            // Sets the automation name that screen readers announce for the URL box.
            TextBoxUrl.SetValue(AutomationProperties.NameProperty, narration);
        }

        private void TextBoxUrl_Loaded(object sender, RoutedEventArgs e)
        {
            SetUrlTextBoxNarrationContent();
        }

        private void TextBoxSearch_Loaded(object sender, RoutedEventArgs e)
        {
            HandleSearchTextboxPlaceHolderVisibility();
        }

        private void RadioButton_PreviewKeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;

            // Define the action to perform when the Enter key is pressed
            if (e.Key == Windows.System.VirtualKey.Enter)
            {
                // Only Enter checks the radio button; the event is not marked handled, so other
                // handlers still receive it.
                radioButton.IsChecked = true;
            }
        }
        private static bool _fileOpenPickerIsOpeningFlag = false;
    }
}
