using ExpertWidget.Models.DialogService;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using NLog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ExpertWidget.Views
{
    /// <summary>
    /// A warning dialog like GeneralDialog, with its text aligned left and an optional link
    /// between the two content parts.
    /// </summary>
    public sealed partial class LeftAlignedWarningDialog : ContentDialog
    {
        /// <summary>
        /// Prevent reentry dialog.
        /// </summary>
        private readonly SemaphoreSlim _dlgPopLock = new(1, 1);

        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public LeftAlignedWarningDialog()
        {
            InitializeComponent();
        }

        public async Task<ContentDialogResult> ShowMessageAsync(DialogMessage dlgMsg)
        {
            // ContentDialog can only be open one at a time, so a second message waits here.
            await _dlgPopLock.WaitAsync();
            dlgTitle.Text = dlgMsg.TitleText;
            dlgContent1.Text = dlgMsg.ContentText1 + " ";
            dlgLinkText.Text = dlgMsg.ContentTextHyperlinkText ?? string.Empty;
            dlgLink.NavigateUri = string.IsNullOrEmpty(dlgMsg.ContentTextHyperlink) ? null : new Uri(dlgMsg.ContentTextHyperlink);
            dlgContent2.Text = dlgMsg.ContentText2 ?? string.Empty;
            dlgContent2.Visibility = string.IsNullOrEmpty(dlgMsg.ContentText2) ? Visibility.Collapsed : Visibility.Visible;
            PrimaryButtonText = dlgMsg.BtnPrimaryText;
            SecondaryButtonText = dlgMsg.BtnSecondaryText;
            CloseButtonText = dlgMsg.BtnNoneText;

            try
            {
                return await ShowAsync();
            }
            catch (Exception e)
            {
                _logger.Warn(e, "Show dialog error");

                return ContentDialogResult.None;
            }
            finally
            {
                _dlgPopLock.Release();
            }
        }
    }
}
