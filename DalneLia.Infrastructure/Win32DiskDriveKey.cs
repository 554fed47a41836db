/*
 * Property names read from WMI disk objects; member names are used verbatim.
 */
namespace DalneLia.Infrastructure
{
    public enum Win32DiskDriveKey
    {
        InterfaceType,
        DeviceID,
        Size,
        Model,
        Name
    }
}
