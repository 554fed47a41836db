/*
 * Wraps one value as a MetricTelemetry whose namespace and operation name both carry the category,
 * and sends it through the given client.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;

namespace ExpertWidget.DataUploader
{
    internal class TelemetryHelper
    {
        public static void TrackCustomMetric(TelemetryClient telemetryClient, string category, string name, double sum, string subProperty = null)
        {
            MetricTelemetry metric = new MetricTelemetry();

            metric.MetricNamespace = category;
            metric.Name = name;
            metric.Sum = sum;
            metric.Context.Operation.Name = category;

            // A null or empty subProperty leaves the operation id unset.
            if (!string.IsNullOrEmpty(subProperty))
            {
                metric.Context.Operation.Id = subProperty;
            }

            telemetryClient.TrackMetric(metric);
        }
    }
}
