/*
 * Sets the window icon, publishes the window and its frame through static properties, and picks a
 * start page: the welcome page when the stored tutorial version differs from the current one, the
 * privacy page when the statement is not accepted, otherwise the main page. On close, unsaved
 * function key changes cancel the close and raise a dialog; either dialog button sets a flag and
 * closes again, and the flag skips the check.
 */
namespace ExpertWidget
{
    using DalneLia.IO;
    using DalneLia.UI.Interface;
    using ExpertWidget.Kernel.Enumeration;
    using ExpertWidget.Core.Models;
    using ExpertWidget.Kernel.Parameter;
    using ExpertWidget.Models.DataCollector.Interface;
    using ExpertWidget.Models.DialogService;
    using ExpertWidget.UI.Utilities;
    using ExpertWidget.ViewModels;
    using ExpertWidget.Views;
    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Controls;
    using PInvoke;
    using System;
    using System.Globalization;
    using Windows.Globalization;
    using WinRT.Interop;
    using WinUIEx;

    /// <summary>
    /// The main window of application, which would be opened when launch the application.
    /// </summary>
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Static, so every MainWindow instance shares one locator and the navigation service taken
        /// from it.
        /// </summary>
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        private readonly IDataCollector _dataCollector = _viewModelLocator.DataCollectorService;
        private static readonly IFileStream<TutorialInfo> _fileStream = new JsonFileStream<TutorialInfo>();
        private static readonly int TutorialVersion = 1; // 目前使用者教學手冊的版次，後續教學手冊須增訂、修正內容時再更新此數值，使用者重啟 ExpertWidget 時將會顯示最新資訊。
        private bool _isForceQuit;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow" /> class.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
            this.LoadIcon("icon.ico");

            Handle = this;
            RootFrame = this.rootFrame;

            var primaryLanguageID = ApplicationLanguages.PrimaryLanguageOverride;
            // Stays 0 when no tutorial info file exists, which never equals a TutorialVersion of
            // 1, so a first launch goes to WelcomePage.
            int userTutorialVersion = 0;
            if (System.IO.File.Exists(PathParameter.PathTutorialInfoFile))
            {
                userTutorialVersion = _fileStream.ReadFile(PathParameter.PathTutorialInfoFile).TutorialVersion;
            }

            _navigationService.NavigateTo(typeof(MainPage), new CultureInfo(primaryLanguageID));

            if (TutorialVersion != userTutorialVersion)
            {
                _navigationService.NavigateTo(typeof(WelcomePage), new CultureInfo(primaryLanguageID));
            }
            else if (!PersonalDataPage.HasAcceptedPrivacyStatement())
            {
                _navigationService.NavigateTo(typeof(PersonalDataPage), new CultureInfo(primaryLanguageID));
            }
            else
            {
                _navigationService.NavigateTo(typeof(MainPage), new CultureInfo(primaryLanguageID));
            }
        }

        /// <summary>
        /// Set in the constructor, so it is null before the first MainWindow is built and points to
        /// the latest one after that.
        /// </summary>
        public static MainWindow Handle { get; private set; }

        public static Frame RootFrame { get; private set; }

        private void LoadIcon(string iconName)
        {
            var hwnd = WindowNative.GetWindowHandle(this);

            // Load the unmanaged resource.
            var hIcon = User32.LoadImage(nint.Zero, iconName, User32.ImageType.IMAGE_ICON, 16, 16, User32.LoadImageFlags.LR_LOADFROMFILE);

            // Send message to set window icon.
            User32.SendMessage(hwnd, User32.WindowMessage.WM_SETICON, (nint)0, hIcon);
        }

        /// <summary>
        /// Both the primary and the secondary button end in ForceQuit, so the window closes
        /// whichever one the user picks.
        /// </summary>
        private void ShowDialog(DialogMessageType result)
        {
            DialogMessage message = _viewModelLocator.MsgDlgService.CreateDialogMessage(result);
            message.PostActionPrimary += this.ForceQuit;
            message.PostActionSecondary += this.ForceQuit;

            _viewModelLocator.MsgDlgService.ShowMessage(message);
        }

        /// <summary>
        /// The flag is set before Close so that Window_Closed returns at once and does not raise
        /// the dialog again.
        /// </summary>
        private void ForceQuit() { this._isForceQuit = true; this.Close(); }

        private void Window_Closed(object sender, WindowEventArgs args)
        {
            if (this._isForceQuit)
                return;
            if (_viewModelLocator.FunctionKeySelection.IsFunctionKeyConfigsChanged)
            {
                this.ShowDialog(DialogMessageType.CloseWithoutSaving);
                // Marking the event handled cancels this close while the dialog is open.
                args.Handled = true;
            }
            _dataCollector.UserDataTimerEnd();
        }
    }
}
