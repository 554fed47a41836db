// Stand-in store for WMI/CIM (System.Management, Microsoft.Management.Infrastructure), which only
// work on Windows. Compiled into DalneLia.Infrastructure instead of those packages when not
// building on Windows. Instances come from the JSON file named by EXPERTWIDGET_WMI_FILE:
//   { "Win32_ComputerSystem": [ { "Model": "...", ... } ],
//     "Win32_DiskDrive": [ { "InterfaceType": "USB", ..., "Win32_DiskPartition": [ { ... } ] } ] }
// A property whose value is a list of objects holds the related instances of the class it names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace System.Management
{
    internal static class WmiInstanceFile
    {
        public const string Variable = "EXPERTWIDGET_WMI_FILE";

        public static string Path => Environment.GetEnvironmentVariable(Variable);

        /// <summary>The instances of the class named after FROM in <paramref name="wql"/>, with
        /// only the selected properties (all of them for *).</summary>
        public static List<Dictionary<string, object>> Query(string wql)
        {
            var match = Regex.Match(wql, @"^\s*SELECT\s+(.+?)\s+FROM\s+(\w+)", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new ManagementException("Invalid query: " + wql);
            }

            var fields = match.Groups[1].Value.Split(',').Select(f => f.Trim()).ToList();
            var instances = Instances(match.Groups[2].Value);
            if (fields.Contains("*"))
            {
                return instances;
            }

            return instances.Select(i => i.Where(p => fields.Contains(p.Key, StringComparer.OrdinalIgnoreCase))
                                          .ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase))
                            .ToList();
        }

        public static List<Dictionary<string, object>> Instances(string className)
        {
            var path = Path;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return new List<Dictionary<string, object>>();
            }

            using var document = Read(path);
            foreach (var cls in document.RootElement.EnumerateObject())
            {
                if (string.Equals(cls.Name, className, StringComparison.OrdinalIgnoreCase))
                {
                    return ToInstances(cls.Value);
                }
            }

            return new List<Dictionary<string, object>>();
        }

        /// <summary>A file being rewritten is read again shortly, as its writer finishes.</summary>
        private static JsonDocument Read(string path)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return JsonDocument.Parse(File.ReadAllText(path));
                }
                catch (Exception e) when ((e is JsonException || e is IOException) && attempt < 20)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }
        }

        private static List<Dictionary<string, object>> ToInstances(JsonElement list)
        {
            return list.EnumerateArray()
                       .Select(o => o.EnumerateObject().ToDictionary(p => p.Name, p => ToValue(p.Value), StringComparer.OrdinalIgnoreCase))
                       .ToList();
        }

        private static object ToValue(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String: return value.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number:
                    return value.TryGetUInt64(out var u) ? u : value.TryGetInt64(out var l) ? l : value.GetDouble();
                case JsonValueKind.Array:
                    if (value.EnumerateArray().All(e => e.ValueKind == JsonValueKind.Object))
                    {
                        return ToInstances(value);
                    }
                    return value.EnumerateArray().Select(e => e.ToString()).ToArray();
                default: return null;
            }
        }
    }
}
