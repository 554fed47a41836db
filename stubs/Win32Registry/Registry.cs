// Stand-in for Microsoft.Win32.Registry and RegistryKey (the Windows registry), compiled as
// internal source into each project that calls it when not building on Windows. The keys live in
// the JSON file named by EXPERTWIDGET_REGISTRY_FILE, so that other processes (the device-service
// stand-in) see the same values:
//   { "HKEY_LOCAL_MACHINE\\SOFTWARE\\Vendor\\Key": { "ValueName": "text", "Other": 1 } }
// Both registry views share the one file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;

namespace Microsoft.Win32
{
    /// <summary>
    /// RegistryKey reads the whole JSON file on each call and writes it back whole through
    /// Registry.Update, so each read sees what other processes last wrote. Keys are matched
    /// case-insensitively by full path, and a key opens when its path or any path below it is
    /// listed.
    /// </summary>
    internal enum RegistryHive
    {
        CurrentUser = unchecked((int)0x80000001),
        LocalMachine = unchecked((int)0x80000002),
    }

    internal enum RegistryView
    {
        Default = 0,
        Registry64 = 0x100,
        Registry32 = 0x200,
    }

    internal static class Registry
    {
        public const string Variable = "EXPERTWIDGET_REGISTRY_FILE";

        public static readonly RegistryKey LocalMachine = new RegistryKey("HKEY_LOCAL_MACHINE");
        public static readonly RegistryKey CurrentUser = new RegistryKey("HKEY_CURRENT_USER");

        private static readonly Mutex FileLock = new Mutex(false);

        internal static JsonObject Load()
        {
            var path = Environment.GetEnvironmentVariable(Variable);
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return string.IsNullOrEmpty(path) || !File.Exists(path)
                        ? new JsonObject()
                        : JsonNode.Parse(File.ReadAllText(path))?.AsObject() ?? new JsonObject();
                }
                catch (Exception) when (attempt < 20)
                {
                    // The file is being replaced by another process.
                    Thread.Sleep(50);
                }
            }
        }

        internal static void Update(Action<JsonObject> change)
        {
            var path = Environment.GetEnvironmentVariable(Variable);
            if (string.IsNullOrEmpty(path))
            {
                throw new UnauthorizedAccessException($"{Variable} names no registry file.");
            }

            FileLock.WaitOne();
            try
            {
                var root = Load();
                change(root);
                var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllText(temp, root.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
                File.Move(temp, path, true);
            }
            finally
            {
                FileLock.ReleaseMutex();
            }
        }
    }

    internal sealed class RegistryKey : IDisposable
    {
        internal RegistryKey(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static RegistryKey OpenBaseKey(RegistryHive hKey, RegistryView view)
        {
            return hKey == RegistryHive.LocalMachine ? Registry.LocalMachine : Registry.CurrentUser;
        }

        /// <summary>null when the key does not exist, as on Windows.</summary>
        public RegistryKey OpenSubKey(string name, bool writable = false)
        {
            // writable is ignored, so SetValue also works on a key opened read-only, where Windows
            // throws UnauthorizedAccessException.
            var full = Name + "\\" + name.Trim('\\');
            var root = Registry.Load();
            var exists = root.Any(k => string.Equals(k.Key, full, StringComparison.OrdinalIgnoreCase)
                                       || k.Key.StartsWith(full + "\\", StringComparison.OrdinalIgnoreCase));
            return exists ? new RegistryKey(Find(root, full)?.Key ?? full) : null;
        }

        public RegistryKey CreateSubKey(string subkey)
        {
            var full = Name + "\\" + subkey.Trim('\\');
            Registry.Update(root =>
            {
                if (Find(root, full) == null)
                {
                    root[full] = new JsonObject();
                }
            });
            return new RegistryKey(full);
        }

        public object GetValue(string name)
        {
            var values = Find(Registry.Load(), Name)?.Value as JsonObject;
            var value = values?.FirstOrDefault(v => string.Equals(v.Key, name ?? "", StringComparison.OrdinalIgnoreCase)).Value as JsonValue;
            if (value == null)
            {
                return null;
            }
            return value.TryGetValue(out string text) ? text : value.TryGetValue(out int number) ? number : (object)value.ToJsonString();
        }

        public void SetValue(string name, object value)
        {
            Registry.Update(root =>
            {
                var key = Find(root, Name);
                var values = key?.Value as JsonObject;
                if (values == null)
                {
                    values = new JsonObject();
                    root[key?.Key ?? Name] = values;
                }
                var existing = values.FirstOrDefault(v => string.Equals(v.Key, name, StringComparison.OrdinalIgnoreCase)).Key;
                // Any value other than an int is stored as its ToString text, where Windows keeps
                // a byte array as a binary value and a string array as a multi-string value.
                values[existing ?? name] = value is int number ? JsonValue.Create(number) : JsonValue.Create(value?.ToString());
            });
        }

        public string[] GetValueNames()
        {
            return (Find(Registry.Load(), Name)?.Value as JsonObject)?.Select(v => v.Key).ToArray() ?? Array.Empty<string>();
        }

        public string[] GetSubKeyNames()
        {
            var prefix = Name + "\\";
            return Registry.Load()
                           .Where(k => k.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                           .Select(k => k.Key.Substring(prefix.Length).Split('\\')[0])
                           .Distinct(StringComparer.OrdinalIgnoreCase)
                           .ToArray();
        }

        public void Dispose() { }

        private static KeyValuePair<string, JsonNode>? Find(JsonObject root, string fullName)
        {
            foreach (var key in root)
            {
                if (string.Equals(key.Key, fullName, StringComparison.OrdinalIgnoreCase))
                {
                    return key;
                }
            }
            return null;
        }
    }
}
