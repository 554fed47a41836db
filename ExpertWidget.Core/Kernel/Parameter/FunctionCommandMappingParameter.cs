/*
 * Maps function commands to their icon URIs. Built-in commands are keyed by the string name of a
 * SupportedDefaultFunctionCommandType member, and custom ones by a FunctionCommandType value. Both
 * maps are expression-bodied properties, so each read builds a fresh dictionary and any change
 * made to one is lost on the next read.
 */
using System.Collections.Generic;
using ExpertWidget.Kernel.Enumeration;

namespace ExpertWidget.Kernel.Parameter
{
    public static class FunctionCommandMappingParameter
    {
        /// <summary>
        /// ArcSoft and Morpho have no entry, so a caller looking them up must handle a missing key;
        /// PowerMode shares the power-scheme icon and AcoverLED shares the ConfLedService icon.
        /// </summary>
        public static Dictionary<string, string> DefaultFunctionCommandIconPathMap => new Dictionary<string, string>()
        {
            { nameof(SupportedDefaultFunctionCommandType.None), IconParameter.AssetsIconNone },
            { nameof(SupportedDefaultFunctionCommandType.WIFIController), IconParameter.AssetsIconWifiController },
            { nameof(SupportedDefaultFunctionCommandType.MobileController), IconParameter.AssetsIconMobileController },
            { nameof(SupportedDefaultFunctionCommandType.BTController), IconParameter.AssetsIconBtController },
            { nameof(SupportedDefaultFunctionCommandType.PowerScheme), IconParameter.AssetsIconPowerScheme },
            { nameof(SupportedDefaultFunctionCommandType.PrivacyPanel), IconParameter.AssetsIconPrivacyPanel },
            { nameof(SupportedDefaultFunctionCommandType.ConfLedService), IconParameter.AssetsIconConfLEDService },
            { nameof(SupportedDefaultFunctionCommandType.MiniLED), IconParameter.AssetsIconMiniLED },
            { nameof(SupportedDefaultFunctionCommandType.OverDrive), IconParameter.AssetsIconOverDrive },
            { nameof(SupportedDefaultFunctionCommandType.NumberPadLock), IconParameter.AssetsIconNumberPadLock },
            { nameof(SupportedDefaultFunctionCommandType.PowerMode), IconParameter.AssetsIconPowerScheme },
            { nameof(SupportedDefaultFunctionCommandType.AcoverLED), IconParameter.AssetsIconConfLEDService },
        };

        /// <summary>
        /// Only Folder, File and Url are covered; Default, App and AppExe have no entry here.
        /// </summary>
        public static Dictionary<FunctionCommandType, string> CustomFunctionCommandIconPathMap => new Dictionary<FunctionCommandType, string>()
        {
            { FunctionCommandType.Folder, IconParameter.AssetsIconFolder },
            { FunctionCommandType.File, IconParameter.AssetsIconFile },
            { FunctionCommandType.Url, IconParameter.AssetsIconURL }
        };
    }
}
