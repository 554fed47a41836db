namespace ExpertWidget
{
    using DalneLia.Logging;
    using DalneLia.UI.Interface;
    using ExpertWidget.UI.Utilities;
    using ExpertWidget.Kernel.Parameter;
    using ExpertWidget.Views;
    using Microsoft.UI.Xaml;
    using NLog;
    using System.Diagnostics;
    using System;

    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : Application
    {
        // Application Uuid (do not change if you want to release updates)
        private static readonly string _mutexID = AppParameter.ExpertWidgetGuid;

        // Private fields
        private Window _window;

        // NLog provide interface for developer to use.
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// Initializes the singleton application object.  This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>
        public App()
        {
            InitializeComponent();
            // Logging is configured before the handler is attached and before OnLaunched writes
            // its first entries.
            CCEtwLoggingHelper.SetupLoggingConfiguration(AppParameter.AppName);

            // Exceptions reaching this handler are only logged as fatal. Handled is left unset, so
            // the app still terminates.
            UnhandledException += this.OnUnHandledException;
        }

        /// <summary>
        /// Invoked when the application is launched normally by the end user.  Other entry points
        /// will be used such as when the application is launched to open a specific file.
        /// </summary>
        /// <param name="args">Details about the launch request and process.</param>
        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            _logger.Info("ExpertWidget is opened");
            // Logs the command line that starts ExpertWidget
            string[] arguments = Environment.GetCommandLineArgs();
            _logger.Info("CommandArgument: " + string.Join(" ; ", arguments));

            // Only the launch for which this returns true for the shared ID creates a window.
            // Every other launch takes the else branch.
            if (ApplicationHelper.IsFirstTimeLaunch(_mutexID))
            {
                _logger.Info("The instance of " + _mutexID + " has not been executed. Execute a new instance.");

                _window = new MainWindow();
                _window.Activate();

                _logger.Trace("MainWindow is activated");
            }

            else
            {
                _logger.Info("The instance of " + _mutexID + " has been executed. Do Not executed again.");
                // Kill ends this second process at once, so it creates no window and runs no
                // further code.
                Process.GetCurrentProcess().Kill();
            }
        }

        // Unhandled exception handlers
        private void OnUnHandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            _logger.Fatal(e.Exception, "Unhandled exception happened: " + e.Message);
        }
    }
}
