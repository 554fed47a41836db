using ExpertWidget.Models.DialogService;
using NLog;
using System;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace ExpertWidget.Views
{
    public sealed partial class GeneralDialog : ContentDialog
    {
        #region Members
        /// <summary>
        /// Prevent reentry dialog.
        /// </summary>
        private readonly SemaphoreSlim _dlgPopLock = new(1, 1);

        /// <summary>
        /// Dialog message.
        /// </summary>
        private DialogMessage _dlgMsg;

        /// <summary>
        /// Logger. 
        /// </summary>
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Methods
        public GeneralDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set owner.
        /// </summary>
        /// <param name="xamlRoot">Owner window.</param>
        public void SetParent(XamlRoot xamlRoot)
        {
            // WinUI 3 needs XamlRoot set before ShowAsync, so call this before the first
            // ShowMessageAsync.
            XamlRoot = xamlRoot;
        }

        /// <summary>
        /// Show dialog.
        /// </summary>
        /// <param name="dlgMsg">Dialog message.</param>
        /// <exception cref="InvalidOperationException">Invalid operation.</exception>
        public async Task<ContentDialogResult> ShowMessageAsync(DialogMessage dlgMsg)
        {
            /*
             * ContentDialog can only be open one at a time, 
             * so the lock is used to prevend to open more one dialog.
             */
            await _dlgPopLock.WaitAsync();
            SetContent(dlgMsg);
            try
            {
                var result = await ShowAsync();
                // Post actions run while the lock is still held, so a post action that shows this
                // dialog again waits for the release below.
                HandleDlgCallback(result);

                return result;
            }
            catch (Exception e)
            {
                _logger.Warn(e, "Show dialog error");

                // If ShowAsync throws, no post action runs, not even PostActionNone.
                return ContentDialogResult.None;
            }
            finally
            {
                _dlgPopLock.Release();
            }
        }
        /// <summary>
        /// Process callback event.
        /// </summary>
        /// <param name="result">Dialog result.</param>
        private void HandleDlgCallback(ContentDialogResult result)
        {
            switch (result)
            {
                case ContentDialogResult.Primary:
                    _dlgMsg.PostActionPrimary?.Invoke();
                    break;
                case ContentDialogResult.Secondary:
                    _dlgMsg.PostActionSecondary?.Invoke();
                    break;
                // None covers the close button and also dismissal by Escape.
                case ContentDialogResult.None:
                    _dlgMsg.PostActionNone?.Invoke();
                    break;
            }
        }
        /// <summary>
        /// Set dialog content.
        /// </summary>
        /// <param name="dlgMsg">Dialog message.</param>
        private void SetContent(DialogMessage dlgMsg)
        {
            // Kept for HandleDlgCallback, which reads it after the dialog closes.
            _dlgMsg = dlgMsg;
            dlgTitle.Text = dlgMsg.TitleText;
            dlgContent1.Text = dlgMsg.ContentText1;
            dlgContent2.Text = dlgMsg.ContentText2;
            // Collapsed when empty so a one-line message leaves no blank gap.
            dlgContent2.Visibility = string.IsNullOrEmpty(dlgMsg.ContentText2)
                                     ? Visibility.Collapsed
                                     : Visibility.Visible;
            // ContentDialog hides any button whose text is null or empty, so a message shows from
            // zero to three buttons.
            PrimaryButtonText = dlgMsg.BtnPrimaryText;
            SecondaryButtonText = dlgMsg.BtnSecondaryText;
            CloseButtonText = dlgMsg.BtnNoneText;
        }
        #endregion
    }
}
