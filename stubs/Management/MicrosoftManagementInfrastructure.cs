// Stand-in for Microsoft.Management.Infrastructure (CIM), which only works on Windows: the
// members that DalneLia.Infrastructure calls, answering WQL queries from the file of
// System.Management.WmiInstanceFile. Compiled in instead of the package when not building on Windows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Microsoft.Management.Infrastructure
{
    public class CimSession : IDisposable
    {
        public static CimSession Create(string computerName) => new CimSession();

        /// <summary>The namespace is not looked at: class names are unique in the instance file.</summary>
        public IEnumerable<CimInstance> QueryInstances(string namespaceName, string queryDialect, string queryExpression)
        {
            return WmiInstanceFile.Query(queryExpression).Select(i => new CimInstance(i)).ToList();
        }

        public void Dispose() { }
    }

    public class CimInstance
    {
        internal CimInstance(Dictionary<string, object> properties)
        {
            CimInstanceProperties = new CimKeyedCollection<CimProperty>(
                properties.ToDictionary(p => p.Key, p => new CimProperty(p.Key, p.Value), StringComparer.OrdinalIgnoreCase));
        }

        public CimKeyedCollection<CimProperty> CimInstanceProperties { get; }
    }

    public class CimProperty
    {
        internal CimProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }

    public class CimKeyedCollection<T> where T : class
    {
        private readonly Dictionary<string, T> _items;

        internal CimKeyedCollection(Dictionary<string, T> items)
        {
            _items = items;
        }

        /// <summary>null for a property the instance does not have.</summary>
        public T this[string propertyName] => _items.TryGetValue(propertyName, out var item) ? item : null;
    }
}
