/*
 * Converts a function-command type name into the setting-type id used for database storage. Keys
 * mirror the member names of FunctionCommandType and SupportedDefaultFunctionCommandType plus
 * "Other". Several names collapse onto one id, so the map cannot be inverted: File and Folder give
 * Path, App and AppExe give App, and ConfLedService and AcoverLED give StatusLight.
 */
using System.Collections.Generic;

namespace ExpertWidget.Kernel.Parameter
{
    /// <summary>
    /// Keys are case-sensitive, and FunctionCommandType.Default has no entry.
    /// </summary>
    public static class SettingTypeDbParameter
    {
        /// <summary>
        /// 功能與DB storage id的關聯性
        /// </summary>
        public static readonly Dictionary<string, SettingTypeId> SettingTypeIdForDB = new Dictionary<string, SettingTypeId>()
        {
            { "File",               SettingTypeId.Path },
            { "Folder",             SettingTypeId.Path },
            { "Url",                SettingTypeId.URL },
            { "App",                SettingTypeId.App },
            { "AppExe",             SettingTypeId.App },
            { "None",               SettingTypeId.None },
            { "ConfLedService",     SettingTypeId.StatusLight },
            { "PrivacyPanel",       SettingTypeId.PrivacyPanel },
            { "BTController",       SettingTypeId.BT },
            { "WIFIController",     SettingTypeId.WiFi },
            { "PowerScheme",        SettingTypeId.PowerScheme },
            { "MobileController",   SettingTypeId.Mobile },
            { "MiniLED",            SettingTypeId.MiniLED },
            { "OverDrive",          SettingTypeId.OverDrive },
            { "ArcSoft",            SettingTypeId.ArcSoft },
            { "PowerMode",          SettingTypeId.PowerMode },
            { "NumberPadLock",      SettingTypeId.NumberPadLock },
            { "Morpho",             SettingTypeId.Morpho },
            { "Other",              SettingTypeId.Other },
            { "AcoverLED",          SettingTypeId.StatusLight },
        };

        /// <summary>
        /// 支援功能與DB storage id的關聯性
        /// </summary>
        public enum SettingTypeId
        {
            /// <summary>
            /// Path through Morpho take implicit values 0 to 15, and these numbers differ from
            /// SupportedDefaultFunctionCommandType (WIFIController is 1 there, WiFi is 7 here), so
            /// convert by name through the dictionary rather than by casting.
            /// </summary>
            Path,
            URL,
            App,
            None,
            StatusLight,
            PrivacyPanel,

            /// <summary>
            /// BT Controller
            /// </summary>
            BT,
            WiFi,
            PowerScheme,
            Mobile,
            MiniLED,
            OverDrive,
            ArcSoft,
            PowerMode,
            NumberPadLock,
            Morpho,
            /// <summary>
            /// Fixed at 100, so members added before it leave its value unchanged.
            /// </summary>
            Other = 100
        }
    }
}
