using System;
using System.Collections.Generic;
using System.IO;

namespace ExpertWidget.Kernel.Parameter
{
    /// <summary>
    /// Storage locations. The static values are fixed the first time they are read.
    /// </summary>
    public class PathParameter
    {
        /// <summary>
        /// %UserProfile% is expanded once and reused for every path built from it.
        /// </summary>
        public static string PathUserProfile { get; } = Environment.ExpandEnvironmentVariables("%UserProfile%");

        /// <summary>
        /// Fixed Windows paths of image version files. A new list is returned on each call.
        /// </summary>
        public static List<string> HDIPath()
        {
            return new List<string>
            {
                @"C:\Windows\BRIVERIA_IMAGE.Ver",
                @"C:\Windows\AsHDIVer.txt",
                @"C:\Windows\AsToolCDVer.txt"
            };
        }


        /// <summary>
        /// The full path to the folder that contains the JSON file storing the function-command list
        /// </summary>
        public static string PathFolder { get; } = Path.Combine(PathUserProfile, @"AppData\Local\BRIVERIA\BRIVERIAExpertWidget");


        /// <summary>
        /// The full path of the JSON file storing the function-command list
        /// </summary>
        public static string PathFunctionList { get; } = Path.Combine(PathFolder, "list.json");

        public static string PathTutorialInfoFile { get; } = Path.Combine(PathFolder, "AppInfo.json");

        /// <summary>
        /// Kept under the temp folder, so the cache can be deleted from outside at any time.
        /// </summary>
        public static string PathLanguageCache { get; } = Path.Combine(Path.GetTempPath(), @"BRIVERIA\ExpertWidget", "LanguageCache.json");

        /// <summary>
        /// Relative registry subkey path with no hive, so the caller chooses the root key.
        /// </summary>
        public static string BusinessUtilityPath { get; } = Path.Combine(@"SOFTWARE", @"BRIVERIA", @"BRIVERIA", @"BusinessUtility");

        public static string CustomizeCCCLLog { get; } = @"C:\Windows\Log\CustomizeCCCL.log";
    }
}
