/*
 * WMI class names passed to GetRelated; member names are used verbatim.
 */
namespace DalneLia.Infrastructure
{
    public enum WmiQueryPath
    {
        Win32_DiskPartition,
        Win32_LogicalDisk
    }
}
