/*
 * A plain data shape with three settable numeric properties that a JSON deserializer can fill by
 * matching names.
 */
using ExpertWidget.DataUploader.Internet;
using Utility.Logger;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.PerfCounterCollector;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.Extensions.DependencyInjection;
using ExpertWidget.DataUploader;


namespace ExpertWidget.DataUploader
{
    public class ExpirationFromJson
    {
        public long Expired { get; set; }
        public int ScheduleFreq { get; set; }
        public int Refresh { get; set; }
    }
}
