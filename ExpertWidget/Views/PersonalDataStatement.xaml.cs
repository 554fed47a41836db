/*
 * Shows the personal data statement and records the user's agreement. On construction it sets the
 * layout direction and the accessible name. Agreeing writes version "1" to a JSON file in the temp
 * folder and sets the data collector's start flag. It then shows the main window's grid, collapses
 * the hosting panel and removes this control from it. On load the privacy text is assembled from
 * localized resources around a hyperlink, and resizing hides the first column at narrow widths.
 */
using ExpertWidget.Utility.DataCollector;
using ExpertWidget.Utility.Manager;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace ExpertWidget.Views
{
    /// <summary>
    /// Interaction logic for PersonalDataStatement.xaml
    /// </summary>
    public partial class PersonalDataStatement : UserControl
    {
        /// <summary>
        /// Kept under the user's temp folder; it is written only when the user agrees.
        /// </summary>
        private static readonly string _statementVerPath = Path.Combine(Path.GetTempPath(), "BRIVERIA", "ExpertWidget", $"StatementVer.json");
        public PersonalDataStatement()
        {
            InitializeComponent();

            // Only "ar-AE" switches to right-to-left; every other culture keeps left-to-right.
            if (LanguageManager.CurrentCultureInfo == "ar-AE")
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
            // Gives assistive technology a localized name taken from the application's resources.
            SetValue(AutomationProperties.NameProperty, ((System.Windows.Application.Current.Resources["PersonalDataStatementName"])).ToString());
        }

        /// <summary>
        /// Creates the parent folder if needed; the version is stored as a JSON string, so "1" is
        /// written with quotes.
        /// </summary>
        public void WriteAgreedStatement(string agreedVersion, string jsonPath)
        {
            string folderDir = Directory.GetParent(jsonPath).FullName;
            if (!Directory.Exists(folderDir))
            {
                Directory.CreateDirectory(folderDir);
            }
            string jsonData = JsonConvert.SerializeObject(agreedVersion);
            File.WriteAllText(jsonPath, jsonData);
        }

        private void btnStatementAgree_Click(object sender, RoutedEventArgs e)
        {
            // Parent is read to collapse the panel before the control is removed, because once it
            // is removed from the panel's children this.Parent no longer refers to that panel.
            WriteAgreedStatement(1.ToString(), _statementVerPath);
            DataCollector.SetStartFlag(true);
            (System.Windows.Window.GetWindow(App.Current.MainWindow) as MainWindow).SetMainGridVisibility(true);
            (this.Parent as Panel).Visibility = Visibility.Collapsed;
            (this.Parent as Panel).Children.Remove(this);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // At a width of 970 or less the first column collapses to zero; above that it is fixed
            // at 480.
            if (ActualWidth <= 970)
            {
                mainGrid.ColumnDefinitions[0].Width = new GridLength(0);
            }
            else
            {
                mainGrid.ColumnDefinitions[0].Width = new GridLength(480);
            }
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the system open the address with its default handler; marking
            // the event handled stops further navigation handling.
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared first so that a repeated Loaded event does not duplicate the text.
            txtblockPrivacyPolicy.Inlines.Clear();
            txtblockPrivacyPolicy.Inlines.Add(((System.Windows.Application.Current.FindResource("DataStatementContent5")).ToString()));
            // The inlines run in order: the statement text, then the link labelled from the
            // BRIVERIAPrivacyPolicy resource, then the closing text.
            Hyperlink _tmp = new Hyperlink { NavigateUri = new Uri("https://www.briveria.com/Terms_of_Use_Notice_Privacy_Policy/Privacy_Policy") };
            _tmp.Inlines.Add((System.Windows.Application.Current.FindResource("BRIVERIAPrivacyPolicy")).ToString());
            _tmp.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);
            txtblockPrivacyPolicy.Inlines.Add(_tmp);
            txtblockPrivacyPolicy.Inlines.Add(((System.Windows.Application.Current.FindResource("DataStatementEnding")).ToString()));
        }
    }
}
