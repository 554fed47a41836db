using ExpertWidget.Models.DialogService;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Threading.Tasks;

namespace ExpertWidget.Views
{
    /// <summary>
    /// A warning dialog like GeneralDialog, with its text aligned left and an optional link
    /// between the two content parts.
    /// </summary>
    public sealed partial class LeftAlignedWarningDialog : ContentDialog
    {
        public LeftAlignedWarningDialog()
        {
            InitializeComponent();
        }

        public async Task<ContentDialogResult> ShowMessageAsync(DialogMessage dlgMsg)
        {
            dlgTitle.Text = dlgMsg.TitleText;
            dlgContent1.Text = dlgMsg.ContentText1 + " ";
            dlgLinkText.Text = dlgMsg.ContentTextHyperlinkText ?? string.Empty;
            dlgLink.NavigateUri = string.IsNullOrEmpty(dlgMsg.ContentTextHyperlink) ? null : new Uri(dlgMsg.ContentTextHyperlink);
            dlgContent2.Text = dlgMsg.ContentText2 ?? string.Empty;
            dlgContent2.Visibility = string.IsNullOrEmpty(dlgMsg.ContentText2) ? Visibility.Collapsed : Visibility.Visible;
            PrimaryButtonText = dlgMsg.BtnPrimaryText;
            SecondaryButtonText = dlgMsg.BtnSecondaryText;
            CloseButtonText = dlgMsg.BtnNoneText;

            return await ShowAsync();
        }
    }
}
