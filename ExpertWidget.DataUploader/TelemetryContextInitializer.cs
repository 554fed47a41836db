/*
 * Builds and labels the Application Insights client used for the upload. ConfigureServices
 * registers the worker-service SDK with sampling, heartbeats and collector modules turned off,
 * then strips its initializers and listed modules. The remaining methods stamp the client context
 * with a fixed value, a persisted customer id, the assembly version and the device model. Main
 * calls ConfigureServices before resolving the client, then calls the context methods in an order
 * where later ones overwrite earlier ones.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.PerfCounterCollector;
using Microsoft.ApplicationInsights.DependencyCollector;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationInsights.Extensibility.PerfCounterCollector.QuickPulse;
using Microsoft.ApplicationInsights.WindowsServer;
using Microsoft.ApplicationInsights.WorkerService;
using System.Reflection;

namespace ExpertWidget.DataUploader
{
    internal class TelemetryContextInitializer
    {
        /// <summary>
        /// Reads the stored customer id, taking the first non-empty Guid; read errors are swallowed
        /// and treated as no id. When none is found, a new Guid is generated and inserted after the
        /// table is created if missing, so later runs reuse the same id.
        /// </summary>
        public static void InitializeCustomerId(TelemetryClient telemetryClient)
        {
            string customerGuid = null;
            try
            {
                foreach (var value in DbHelper.ReadStringsFromDb(Constant.DB_PATH, Constant.TABLE_CUSTOMERID, Constant.COLUMN_GUID, "", ""))
                {
                    customerGuid = value[0];

                    if (!string.IsNullOrEmpty(customerGuid))
                    {
                        break;
                    }
                }
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(customerGuid))
            {
                customerGuid = Guid.NewGuid().ToString();

                DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "CREATE TABLE IF NOT EXISTS " + Constant.TABLE_CUSTOMERID
                                                                    + "( [" + Constant.COLUMN_INDEX + "] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT," 
                                                                    + "[" + Constant.COLUMN_GUID + "] VARCHAR(100) NOT NULL )");
                DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "INSERT INTO " + Constant.TABLE_CUSTOMERID
                                                                    + "(" + Constant.COLUMN_GUID + ") VALUES( " + Constant.ADD_VALUE_1 + ")", customerGuid);
            }

            telemetryClient.Context.User.Id = customerGuid;
        }

        /// <summary>
        /// Overwrites identity, location, device, operation and session fields with one value, so
        /// the values set afterward by the other methods are the ones that remain.
        /// </summary>
        public static void InitializeTelemetryClientContextWithSameValue(TelemetryClient telemetryClient, string value)
        {
            telemetryClient.Context.Cloud.RoleInstance = value;
            telemetryClient.Context.Cloud.RoleName = value;
            telemetryClient.Context.Location.Ip = value;
            telemetryClient.Context.Device.Model = value;
            telemetryClient.Context.Device.OperatingSystem = value;
            telemetryClient.Context.Device.OemName = value;
            telemetryClient.Context.Operation.Id = value;
            telemetryClient.Context.Operation.Name = value;
            telemetryClient.Context.Operation.ParentId = value;
            telemetryClient.Context.Operation.SyntheticSource = value;
            telemetryClient.Context.User.Id = value;
            telemetryClient.Context.User.AccountId = value;
            telemetryClient.Context.User.AuthenticatedUserId = value;
            telemetryClient.Context.Session.Id = value;
        }

        public static void SetAppVersionToTelemetryContext(TelemetryClient telemetryClient)
        {
            // Version.ToString gives the four-part assembly version of this executable.
            telemetryClient.Context.Component.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static void SetModelNameToTelemetryContext(TelemetryClient telemetryClient)
        {
            // Called after InitializeTelemetryClientContextWithSameValue, this replaces the "0" it
            // wrote.
            telemetryClient.Context.Device.Model = ModelNameHelper.GetModelName();
        }

        /// <summary>
        /// Module implementations whose service registrations ConfigureServices removes after the
        /// SDK has added them.
        /// </summary>
        private static readonly List<Type> TypesOfModules = new List<Type>
        {
            typeof(PerformanceCollectorModule),
            typeof(DependencyTrackingTelemetryModule),
            typeof(QuickPulseTelemetryModule),
            typeof(AppServicesHeartbeatTelemetryModule),
            typeof(AzureInstanceMetadataTelemetryModule)
        };

        //services
        public static void ConfigureServices(IServiceCollection services)
        {
            var serviceOptions = new ApplicationInsightsServiceOptions();
            // Sampling is off so each tracked metric is kept rather than thinned, and the listed
            // modules and heartbeats are disabled so the explicit metrics are not mixed with
            // automatic telemetry from these sources.
            serviceOptions.EnableAdaptiveSampling = false;
            serviceOptions.EnableQuickPulseMetricStream = false;
            serviceOptions.EnableDiagnosticsTelemetryModule = false;
            serviceOptions.EnableAzureInstanceMetadataTelemetryModule = false;
            serviceOptions.EnableAppServicesHeartbeatTelemetryModule = false;
            serviceOptions.EnableHeartbeat = false;
            serviceOptions.EnableDependencyTrackingTelemetryModule = false;
            serviceOptions.EnableEventCounterCollectionModule = false;
            serviceOptions.EnablePerformanceCounterCollectionModule = false;
            serviceOptions.InstrumentationKey = Constant.INSTRUMENTATION_KEY;
            // Keeps the SDK default when no override host is configured.
            serviceOptions.EndpointAddress = Constant.TELEMETRY_ENDPOINT ?? serviceOptions.EndpointAddress;

            services.AddApplicationInsightsTelemetryWorkerService(serviceOptions);

            // Removes every registered ITelemetryInitializer, so none adds context values on top
            // of those set on the client.
            services.RemoveAll<ITelemetryInitializer>();

            foreach (Type typeOfModule in TypesOfModules)
            {
                // Only the first matching descriptor per type is removed; a second registration of
                // the same type would stay.
                ServiceDescriptor descriptorToRemove = services.FirstOrDefault(t => t.ImplementationType == typeOfModule);
                if (descriptorToRemove != null)
                {
                    services.Remove(descriptorToRemove);
                }
            }
        }
    }
}
