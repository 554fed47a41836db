/*
 * Builds a content dialog whose privacy-policy text block is filled from localized strings each
 * time it loads: a lead-in run, a hyperlink with a localized label, then a closing run.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using ExpertWidget.Resources.StringResources;
using System;
using Windows.UI.Core;
using StringResources = ExpertWidget.Resources.StringResources.Resources;

namespace ExpertWidget.Views {
    public sealed partial class PersonalDataDialog : ContentDialog {
        public PersonalDataDialog() {
            InitializeComponent();
            // Gives screen readers a localized accessible name for the dialog.
            this.SetValue(AutomationProperties.NameProperty, StringResources.PersonalDataStatementName);
        }

        private void ContentDialog_Loaded(object sender, RoutedEventArgs e) {
            // Clearing first keeps a repeated Loaded event from appending a second copy of the
            // text.
            txtblockPrivacyPolicy.Inlines.Clear();

            Run run = new() {
                Text = StringResources.DataStatementContent5
            };
            txtblockPrivacyPolicy.Inlines.Add(run);

            // Only the link label is localized; the target address is fixed.
            Hyperlink hyperlink = new() {
                NavigateUri = new Uri("https://www.privacy.example/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy")
            };
            hyperlink.Inlines.Add(new Run() {
                Text = StringResources.BRIVERIAPrivacyPolicy,
            });
            txtblockPrivacyPolicy.Inlines.Add(hyperlink);

            Run run2 = new() {
                Text = StringResources.DataStatementEnding
            };
            // The order of the Add calls is the order in which the text is shown.
            txtblockPrivacyPolicy.Inlines.Add(run2);
        }
    }
}
