using System;

namespace ExpertWidget.Kernel.Enumeration
{
    /// <summary>
    /// Enum values that can be specify to the dwNotifyFilter parameter of the RegNotifyChangeKeyValue() Win32 function.
    ///
    /// More details on these values are available from MSDN at:
    /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/sysinfo/base/regnotifychangekeyvalue.asp
    /// </summary>
    [Flags()]
    public enum RegChangeNotifyFilter
    {
        /// <summary>
        /// Notify the caller if a subkey is added or deleted.
        /// </summary>
        Key = 1,

        /// <summary>
        /// Notify the caller of changes to the attributes of the key,
        /// such as the security descriptor information.
        /// </summary>
        Attribute = 2,

        /// <summary>
        /// Notify the caller of changes to a value of the key. This can
        /// include adding or deleting a value, or changing an existing
        /// value.
        /// </summary>
        Value = 4,

        /// <summary>
        /// Notify the caller of changes to the security descriptor
        /// of the key.
        /// </summary>
        Security = 8
    }
}
