/*
 * Lists the partitions of disk drives whose interface type is in a supported set, producing one
 * UsbData per logical disk. It republishes that list whenever WMI reports a volume arrival or a
 * USB hub removal. Disks are walked Win32_DiskDrive, then Win32_DiskPartition, then
 * Win32_LogicalDisk through GetRelated. The constructor stores the supported set and starts both
 * event watchers at once, so DeviceChanged can fire as soon as a handler is attached.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Management;

namespace DalneLia.Infrastructure
{
    public class UsbManager : IUsbManager
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private List<DiskInterfaceType> _supported = new List<DiskInterfaceType>();

        public UsbManager(List<DiskInterfaceType> supportedInterface)
        {
            // The caller's list is kept by reference, so later changes to it change which disks
            // are accepted.
            _supported = supportedInterface;
            SubscribeUsbAddAndRemoveEvents();
        }

        public event Action<IList<UsbData>> DeviceChanged;

        public IList<UsbData> GetDeviceList()
        {
            using var mgr = new ManagementClass("Win32_Diskdrive");
            using var disks = mgr.GetInstances();
            var list = new List<UsbData>();
            
            foreach (ManagementObject disk in disks)
            {
                // Marks where this disk's entries begin, so the catch can roll back only those
                // entries.
                var diskStart = list.Count;
                try {
                    var interfaceType = disk.GetDiskDriveValue(Win32DiskDriveKey.InterfaceType);
                    if (!CheckDeviceType(interfaceType)) continue;

                    var name = disk.GetDiskDriveValue(Win32DiskDriveKey.Model);
                    var size = disk.GetDiskDriveValue(Win32DiskDriveKey.Size);
                    _logger.Info("Start to list all USB device.");

                    foreach (ManagementObject partition in disk.WmiGetRelate(WmiQueryPath.Win32_DiskPartition)) {
                        var deviceId = partition.GetDiskDriveValue(Win32DiskDriveKey.DeviceID);
                        // A DeviceID of "Disk #1, Partition #0" loses "Disk", "Partition", '#' and
                        // spaces, becoming "1,0", then ["1","0"]; indexArr[0] is the disk index.
                        var indexArr = UsbDiskInfoSplit(deviceId);

                        foreach (ManagementBaseObject logical in partition.WmiGetRelate(WmiQueryPath.Win32_LogicalDisk)) {
                            var logicalPartitionName = logical.GetDiskDriveValue(Win32DiskDriveKey.Name);

                            // A disk with two lettered partitions gives two entries that share
                            // RealIndex, name and size. A partition with no logical disk gives
                            // none.
                            var data = new UsbData(Convert.ToUInt32(indexArr[0]), name, Convert.ToUInt64(size), logicalPartitionName, interfaceType);
                            _logger.Trace($"Detect USB {data}");
                            list.Add(data);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure on one disk drops that disk only, including entries already
                    // added for it.
                    list.RemoveRange(diskStart, list.Count - diskStart);
                    _logger.Warn(e, "Cannot read a disk drive.");
                    continue;
                }
            }

            return list;
        }

        private string[] UsbDiskInfoSplit(string s)
        {
            return s.Replace("Disk", "")
                    .Replace("Partition", "")
                    .Replace("#", "")
                    .Replace(" ", "")
                    .Split(',');
        }

        private bool CheckDeviceType(string interfaceType)
        {
            // TryParse here is case-sensitive, so "USB" matches but "usb" does not. Unparsable
            // types are rejected.
            if (Enum.TryParse(interfaceType, out DiskInterfaceType diskInterfaceType))
            {
                return _supported.Contains(diskInterfaceType);
            }
            return false;
        }

        private void SubscribeUsbAddAndRemoveEvents()
        {
            var eventArrived = new EventArrivedEventHandler((sender, e) =>
            {
                // Runs on the WMI event thread, not the constructor's caller. Each event triggers
                // a full rescan, and the new list goes to subscribers.
                DeviceChanged?.Invoke(GetDeviceList());
            });

            // EventType 2 selects volume arrival. Removals are detected by polling for deleted
            // Win32_USBHub instances every 2 seconds.
            WmiHelper.SubscribeWqlEvent("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2", eventArrived);
            WmiHelper.SubscribeWqlEvent("SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'", eventArrived);
        }
    }
}
