/*
 * Reads Win32_ComputerSystem and Win32_BIOS through System.Management and starts WQL event
 * watchers. The two getters read only the first instance and flatten the field into a list: an
 * array property gives one entry per element, and any other value gives one entry from ToString.
 * SubscribeWqlEvent starts a watcher and returns without keeping a reference to it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace DalneLia.Infrastructure
{
    public static class WmiHelper
    {
        public static bool CheckWmiComputerSystemField(string field, string key)
        {
            var bRet = false;

            using var mgr = new ManagementClass("Win32_ComputerSystem");
            using var instances = mgr.GetInstances();

            foreach (var queryResult in instances)
            {
                var mo = (ManagementObject)queryResult;

                // Same substring test as MmiHelper's inner check, but with no retry or exception
                // handling. A null property value throws here instead of yielding false.
                if (mo[field].ToString().Contains(key))
                {
                    bRet = true;
                    break;
                }
            }

            return bRet;
        }
        public static IEnumerable<string> GetDeviceModelNames(string field)
        {
            using var mgr = new ManagementClass("Win32_ComputerSystem");
            using var instances = mgr.GetInstances();
            var modelObject = instances
                .OfType<ManagementObject>()
                .FirstOrDefault();
            var list = new List<string>();
            // A field holding {"A","B"} yields two entries. A scalar such as "X" yields one.
            if (modelObject[field] is string[] s)
            {
                foreach (var item in s)
                {
                    list.Add(item);
                }
            }
            else
            {
                list.Add(modelObject[field].ToString());
            } 
            return list;
        }

        public static IEnumerable<string> GetBiosInformation(string field)
        {
            using var mgr = new ManagementClass("Win32_BIOS");
            using var instances = mgr.GetInstances();
            var biosObj = instances
                .OfType<ManagementObject>()
                .FirstOrDefault();
            var list = new List<string>();
            if (biosObj[field] is string[] s)
            {
                foreach (var item in s)
                {
                    list.Add(item);
                }
            }
            else
            {
                list.Add(biosObj[field].ToString());
            }
            return list;
        }

        internal static void SubscribeWqlEvent(string wqlQuery, EventArrivedEventHandler eventArrived)
        {
            WqlEventQuery eventQuery = GetWqlEventQuery(wqlQuery);
            ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher();
            managementEventWatcher.EventArrived += eventArrived;
            managementEventWatcher.Query = eventQuery;
            // Start begins asynchronous delivery, and the handler runs once for each matching
            // event.
            managementEventWatcher.Start();
        }

        private static WqlEventQuery GetWqlEventQuery(string query)
        {
            return new WqlEventQuery(query);
        }
    }
}
