/*
 * Disk interface kinds, matched by exact, case-sensitive name against WMI InterfaceType text.
 */
namespace DalneLia.Infrastructure
{
    public enum DiskInterfaceType
    {
        USB, SCSI
    }
}
