/*
 * Extensions that read WMI properties and related objects, using enum member names as property and
 * class names.
 */
using System;
using System.Management;

namespace DalneLia.Infrastructure
{
    public static class ManagementBaseObjectExtension
    {
        public static string GetDiskDriveValue(this ManagementBaseObject obj, Win32DiskDriveKey key)
        {
            // A missing or null property throws ArgumentException, which GetDeviceList catches for
            // each disk.
            if (obj[$"{key}"] == null) 
                throw new ArgumentException($"WmiObject Access Error => ({key}) ,{obj}");

            return obj[$"{key}"].ToString();
        }

        public static ManagementObjectCollection WmiGetRelate(this ManagementObject obj, WmiQueryPath key)
        {
            return obj.GetRelated($"{key}");
        }
 
    }

}
