using System.Collections.Generic;

namespace ExpertWidget.Kernel.Parameter
{
    /// <summary>
    /// Static lists of model names the device check compares against. Both are mutable List
    /// instances, so a change made by any caller is seen by every later check in the process.
    /// </summary>
    public static class DeviceParameter
    {
        /// <summary>
        /// Family names that admit a device. Entries overlap ("ExpertBook" is contained in
        /// "BRIVERIA ExpertBook"), so a substring or prefix match would accept both through the
        /// shorter entry.
        /// </summary>
        public static readonly List<string> SupportedFamilyNames = new List<string>()
        {
            "BRIVERIA ExpertBook",    // RS480s/RS500s
            "ExpertBook",         // PM模式
            #region BR1402/BR1100
            "BRIVERIA BR1100CKA",
            "BRIVERIA BR1100FKA",
            "BRIVERIA BR1402",
            "BRIVERIA BR1102",
            #endregion
        };

        /// <summary>
        /// Model names excluded even when the family name matches. Every entry ends with an
        /// underscore, so a match on the full entry will not also catch a longer model code that
        /// shares the same stem.
        /// </summary>
        public static readonly List<string> NotSupportedDevices = new List<string>
        {
            // ExpertBook 9, Intel 12 start
            "B9400CEAS_",      // ExpertBook B9 (B9400CEA), 14-inch, Gold with Lighting Color KB
            "B9400CEA_",       // ExpertBook B9 (B9400CEA), 14-inch, Gold w/o Lighting Color KB
            "B9400CEAV_",      // ExpertBook B9 (B9400CEA), 14-inch, Gold with Lighting Color KB, vPro Ultra
            "B1400CEAE_",      // ExpertBook B1 (B1400CEAE), 14-inch, Black w/o Lighting Color KB
            "B1400CEPE_",      // ExpertBook B1 (B1400CEPE), 14-inch, Black w/o Lighting Color KB, vPro Enterprise
            "B1500CEAE_",      // ExpertBook B1 (B1500CEAE), 15-inch, Black w/o Lighting Color KB
            "B1500CEPE_",      // ExpertBook B1 (B1500CEPE), 15-inch, Black w/o Lighting Color KB, vPro Enterprise
            "B1400CEAES_",     // ExpertBook B1 (B1400CEAE), 14-inch, Black with Lighting Color KB
            "B1400CEPES_",     // ExpertBook B1 (B1400CEPE), 14-inch, Black with Lighting Color KB, vPro Enterprise
            "B1500CEAES_",     // ExpertBook B1 (B1500CEAE), 15-inch, Black with Lighting Color KB
            "B1500CEPES_",     // ExpertBook B1 (B1500CEPE), 15-inch, Black with Lighting Color KB, vPro Enterprise
            "B1400CEAEY_",     // ExpertBook B1 (B1400CEAE), 14-inch, Black in China with Lighting Color KB
            "B1400CEPEY_",     // ExpertBook B1 (B1400CEPE), 14-inch, Black in China with Lighting Color KB, vPro Enterprise
            "B1500CEAEY_",     // ExpertBook B1 (B1500CEAE), 15-inch, Black in China with Lighting Color KB
            "B1500CEPEY_",     // ExpertBook B1 (B1500CEPE), 15-inch, Black in China with Lighting Color KB, vPro Enterprise
            // ExpertBook 9, Intel 12 end

            // ExpertBook 3, Intel 12 start
            "L1500CDA_",      // ExpertBook L3, 15-inch, Low endpoint, Black in China without Lighting Color KB
            "L1400CDA_",      // ExpertBook L3, 14-inch, Low endpoint, Black in China without Lighting Color KB
            "L1500CDAY_",     // ExpertBook L3, 15-inch, Low endpoint, Black in China with Lighting Color KB
            "L1400CDAY_",     // ExpertBook L3, 14-inch, Low endpoint, Black in China with Lighting Color KB
            // ExpertBook 3, Intel 12 end

            // ExpertBook 9 RMA device, Intel 11, start
            "B9450FA_",       // ExpertBook B9, 14.0-inch, Black with Lighting Color KB, QWERTY English
            "B9450FAV_",      // ExpertBook B9, 14.0-inch, Black with Lighting Color KB, vPro Enterprise
                              // ExpertBook 9 RMA device, Intel 11, end
        };
    }
}
