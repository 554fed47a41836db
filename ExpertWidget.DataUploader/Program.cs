/*
 * Runs one upload pass. It computes the current time in seconds and stops early unless the
 * internet is reachable, the last upload is old enough and the expiry check passes. It then builds
 * a telemetry client, sends the four usage metrics and waits for them to leave.
 */
using ExpertWidget.DataUploader.Internet;
using Utility.Logger;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace ExpertWidget.DataUploader
{
    class Program
    {
        private static long _nowDate;

        static void Main(string[] args)
        {

            #region unhandled exception

            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionTrapper;

            #endregion

            #region NowDate

            DateTime dateTime = new DateTime(1970, 1, 1);
            // Local time, not UTC, in whole seconds since 1970; every check in this run uses this
            // single value.
            _nowDate = (long)DateTime.Now.Subtract(dateTime).TotalSeconds;

            #endregion

            Logger.Log(Logger.LogType.Info, "aewdu", "Process starts.");

            if (!InternetHelper.CheckIfInternetIsAvailable())
            {
                return;
            }

            if (!LastUploadChecker.CheckIfLastUploadIsOverThreeDays(_nowDate))
            {
                return;
            }

            if (ExpirationChecker.CheckIfIsExpired(_nowDate))
            {
                return;
            }

            ServiceCollection services = new ServiceCollection();
            TelemetryContextInitializer.ConfigureServices(services);

            var telemetryClient = services.BuildServiceProvider().GetRequiredService<TelemetryClient>();

            // Order matters: this sets fourteen context fields to "0", after which the next calls
            // overwrite User.Id and Device.Model and add Component.Version; if it ran later, it
            // would erase the first two.
            TelemetryContextInitializer.InitializeTelemetryClientContextWithSameValue(telemetryClient, Constant.DUMMY_VALUE);
            TelemetryContextInitializer.InitializeCustomerId(telemetryClient);
            TelemetryContextInitializer.SetAppVersionToTelemetryContext(telemetryClient);
            TelemetryContextInitializer.SetModelNameToTelemetryContext(telemetryClient);

            CustomMetricTracker.TrackMetricFnKeyCount(telemetryClient);
            CustomMetricTracker.TrackMetricSettingTypeCount(telemetryClient);
            CustomMetricTracker.TrackMetricAPPLaunch(telemetryClient);
            CustomMetricTracker.TrackMetricAPPLanguage(telemetryClient);

            telemetryClient.Flush();

            // Keeps the process alive for 30 seconds after Flush so queued telemetry can be
            // transmitted before exit.
            System.Threading.Tasks.Task.Delay(30000).Wait();

            Logger.Log(Logger.LogType.Info, "aewdu", "Process finished successfully.");
        }

        private static void UnhandledExceptionTrapper(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Log(Logger.LogType.Error, "UnhandledException", e.ExceptionObject.ToString());
            // Exit code 1 marks the run as failed after the exception is logged.
            Environment.Exit(1);
        }
    }
}
