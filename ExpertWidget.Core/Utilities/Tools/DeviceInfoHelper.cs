/*
 * Answers two startup questions about the device. The first is whether its model name fits the
 * supported families and avoids the excluded models. The second is whether CheckPureOS holds.
 * CheckPureOS returns true on Arm64 or when the CustomizeCCCLLog file exists. Otherwise it returns
 * true only when three markers are all absent: an app named MyBRIVERIAFolderName, any file from
 * PathParameter.HDIPath, and a non-empty registry display name under BusinessUtilityPath. The
 * checks run in that order, and each stops at the first one that decides.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using ExpertWidget.Kernel.Parameter;
using ExpertWidget.Models.DeviceInfoHelper;
using ExpertWidget.Models.ShellFolder.Interfaces;
using DalneLia.Infrastructure;
using DalneLia.Registry;
using DalneLia.Win32;
using NLog;

namespace ExpertWidget.Utilities.Tools
{
    public class DeviceInfoHelper : IDeviceInfoHelper
    {
        private readonly ILogger _logger;
        private readonly IInfrastructure _infrastructure;
        private readonly IShellAppObjMgr _shellAppObjMgr;
        private readonly ISystemService _systemService;
        private readonly IRegistry _registry;
        private readonly IFileSystem _fileSystem;

        public DeviceInfoHelper(ILogger logger,
                                IInfrastructure infrastructure,
                                IShellAppObjMgr shellAppObjMgr,
                                ISystemService systemService,
                                IRegistry registry,
                                IFileSystem fileSystem)
        {
            _logger = logger;
            _infrastructure = infrastructure;
            _shellAppObjMgr = shellAppObjMgr;
            _systemService = systemService;
            _registry = registry;
            _fileSystem = fileSystem;
        }

        public bool CheckDeviceModelValid(IEnumerable<string> notSupportedModels, IEnumerable<string> supportedFamilyNames)
        {
            var support = false;

            string modelName = _infrastructure.GetDeviceModelName();

            // Example: for model "Alpha Pro 14" with families ["alpha"] and excluded ["Pro 13"],
            // the result is true; with excluded ["pro"], it is false. An empty family list gives
            // false.
            foreach (var familyName in supportedFamilyNames)
            {
                // The excluded list is checked only for a family that matches. Any excluded
                // substring rejects the model under every family, so the other families in the
                // loop can't undo a rejection.
                if (CheckDeviceModel(familyName, notSupportedModels, modelName))
                {
                    support = true;
                    _logger.Info($"modelName: {modelName}");
                    return support;
                }
            }

            return support;
        }

        public bool CheckPureOS()
        {
            if (_systemService.IsArm64())
            {
                _logger.Trace($"Is PureOS with arm64");
                return true;
            }

            if (_fileSystem.File.Exists(PathParameter.CustomizeCCCLLog))
            {
                _logger.Trace($"Is PureOS with CustomizeCCCLLog");
                return true;
            }

            return CheckOPK();
        }

        private static bool CheckDeviceModel(string familyName, IEnumerable<string> notSupportedModels, string modelName)
        {
            var support = true;

            // Matching is a case-insensitive substring test, so an empty family name matches any
            // model.
            if (!modelName.Contains(familyName, System.StringComparison.OrdinalIgnoreCase))
            {
                support = false;
            }
            else
            {
                foreach (var name in notSupportedModels)
                {
                    if (modelName.Contains(name, System.StringComparison.OrdinalIgnoreCase))
                    {
                        support = false;
                        break;
                    }
                }
            }

            return support;
        }

        /// <summary>
        /// Returns true only when none of the three markers is found. The lookups stop at the first
        /// marker that is present.
        /// </summary>
        private bool CheckOPK()
        {
            bool isOPK = IsInstalledMyBRIVERIA();
            if (!isOPK)
            {
                isOPK = HaveHDIPath();
                if (!isOPK)
                {
                    isOPK = HaveBusinessUtilityDisplayName();
                }
            }

            if (!isOPK)
            {
                _logger.Trace($"Is PureOS(OPK)");
                return true;
            }

            return false;
        }

        private bool IsInstalledMyBRIVERIA()
        {
            bool isOPK = _shellAppObjMgr.ExistsSpecifiedApp(RegistryAndFolderNameParameter.MyBRIVERIAFolderName);
            if (isOPK)
            {
                _logger.Trace($"Is standard OS with installed MyBRIVERIA");
            }

            return isOPK;
        }

        private bool HaveHDIPath()
        {
            bool isOPK = false;

            // Every path is checked even after one is found, and each hit is logged. One existing
            // file is enough for true.
            foreach (var pathHDI in PathParameter.HDIPath())
            {
                if (_fileSystem.File.Exists(pathHDI))
                {
                    _logger.Trace($"Is standard OS with having HDI path");
                    isOPK = true;
                }
            }

            return isOPK;
        }

        private bool HaveBusinessUtilityDisplayName()
        {
            var keyInStringFrmt = PathParameter.BusinessUtilityPath;
            var valueName = RegistryAndFolderNameParameter.RegKeyForDisplayName;

            var isOPK = false;
            try
            {
                // Only ArgumentNullException is caught and read as false. Other exceptions from
                // the registry lookup reach the caller of CheckPureOS.
                var value = _registry.GetValue(keyInStringFrmt, valueName);
                if (!string.IsNullOrEmpty(value))
                {
                    isOPK = true;

                    _logger.Trace($"Is standard OS with having registry BusinessUtilityDisplayName");
                }
            }
            catch (System.ArgumentNullException)
            {
                isOPK = false;
            }

            return isOPK;
        }
    }
}
