// Stand-in for System.Management (WMI), which only works on Windows: the members that
// DalneLia.Infrastructure calls, answering from the file of WmiInstanceFile. Compiled in instead of
// the package when not building on Windows.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementBaseObject : IDisposable
    {
        internal readonly Dictionary<string, object> Properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            Properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                if (!Properties.TryGetValue(propertyName, out var value))
                {
                    throw new ManagementException("Not found: " + propertyName);
                }
                return value is List<Dictionary<string, object>> ? null : value;
            }
        }

        public override string ToString() => string.Join(", ", Properties.Keys);

        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object> properties) : base(properties) { }

        /// <summary>The related instances of <paramref name="relatedClass"/> listed in this instance.</summary>
        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            // Related instances are only a list stored under the class name here;
            // System.Management runs an associators query against WMI.
            var related = Properties.TryGetValue(relatedClass, out var value) ? value as List<Dictionary<string, object>> : null;
            return new ManagementObjectCollection(related ?? new List<Dictionary<string, object>>());
        }
    }

    public class ManagementClass : ManagementObject
    {
        private readonly string _className;

        public ManagementClass(string path) : base(new Dictionary<string, object>())
        {
            // The whole path is the class name here, so a namespaced path finds nothing, whereas
            // System.Management parses the namespace out.
            _className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(WmiInstanceFile.Instances(_className));
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(IEnumerable<Dictionary<string, object>> instances)
        {
            _objects = instances.Select(i => new ManagementObject(i)).ToList();
        }

        public int Count => _objects.Count;

        public IEnumerator GetEnumerator() => _objects.GetEnumerator();

        public void Dispose() { }
    }

    public class WqlEventQuery
    {
        public WqlEventQuery(string queryOrEventClassName)
        {
            QueryString = queryOrEventClassName;
        }

        public string QueryString { get; }
    }

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent { get; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>Raises EventArrived whenever the instance file changes.</summary>
    public class ManagementEventWatcher : IDisposable
    {
        // Started watchers run for the life of the process, as WMI's do, even when the caller
        // keeps no reference.
        private static readonly List<ManagementEventWatcher> Running = new List<ManagementEventWatcher>();
        private FileSystemWatcher _fileWatcher;

        public event EventArrivedEventHandler EventArrived;

        public WqlEventQuery Query { get; set; }

        public void Start()
        {
            var path = WmiInstanceFile.Path;
            if (string.IsNullOrEmpty(path) || _fileWatcher != null)
            {
                return;
            }

            var full = Path.GetFullPath(path);
            _fileWatcher = new FileSystemWatcher(Path.GetDirectoryName(full), Path.GetFileName(full))
            {
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName
            };
            _fileWatcher.Changed += OnFileChanged;
            _fileWatcher.Created += OnFileChanged;
            _fileWatcher.Renamed += OnFileChanged;
            _fileWatcher.EnableRaisingEvents = true;
            lock (Running)
            {
                Running.Add(this);
            }
        }

        public void Stop()
        {
            if (_fileWatcher == null)
            {
                return;
            }
            _fileWatcher.Dispose();
            _fileWatcher = null;
            lock (Running)
            {
                Running.Remove(this);
            }
        }

        public void Dispose() => Stop();

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            // The query is never evaluated: any change to the instance file raises the event,
            // holding only the query text, while a WMI watcher fires only for matching events.
            var properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { ["Query"] = Query?.QueryString };
            EventArrived?.Invoke(this, new EventArrivedEventArgs(new ManagementBaseObject(properties)));
        }
    }
}
