// Stand-in for DalneLia.Registry.RegistryMonitors, a library of the maker's that this repo does not
// hold.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace DalneLia.Registry.RegistryMonitors
{
    public interface IRegistryMonitor
    {
        /// <summary>Hive, key path and value name, e.g. HKEY_LOCAL_MACHINE\SOFTWARE\Vendor\Key\Value.</summary>
        string RegistryFullPath { get; set; }

        /// <summary>The key path below the hive.</summary>
        string Directory { get; }

        /// <summary>The value name.</summary>
        string Key { get; }

        event EventHandler RegChanged;

        event ErrorEventHandler Error;

        void Start();

        void Stop();
    }

    /// <summary>Raises RegChanged when a value of the watched key changes.</summary>
    public class RegistryMonitor : IRegistryMonitor
    {
        private const int PollMilliseconds = 200;
        private Timer _timer;
        private string _lastValues;

        public string RegistryFullPath { get; set; }

        public string Directory => Parts.Length > 2 ? string.Join("\\", Parts.Skip(1).Take(Parts.Length - 2)) : string.Empty;

        public string Key => Parts.Length > 1 ? Parts[Parts.Length - 1] : string.Empty;

        public event EventHandler RegChanged;

        public event ErrorEventHandler Error;

        private string[] Parts => (RegistryFullPath ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

        public void Start()
        {
            if (_timer != null)
            {
                return;
            }
            _lastValues = ReadValues();
            _timer = new Timer(_ => Poll(), null, PollMilliseconds, PollMilliseconds);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void Poll()
        {
            try
            {
                var values = ReadValues();
                if (values != _lastValues)
                {
                    _lastValues = values;
                    RegChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                Error?.Invoke(this, new ErrorEventArgs(e));
            }
        }

        private string ReadValues()
        {
            var hive = Parts.FirstOrDefault() == "HKEY_CURRENT_USER" ? RegistryHive.CurrentUser : RegistryHive.LocalMachine;
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
            using (var key = baseKey.OpenSubKey(Directory))
            {
                return key == null ? null : string.Join("\n", key.GetValueNames().Select(n => n + "=" + key.GetValue(n)));
            }
        }
    }
}
