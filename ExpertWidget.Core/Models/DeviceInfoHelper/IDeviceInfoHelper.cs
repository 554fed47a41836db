using System.Collections.Generic;

namespace ExpertWidget.Models.DeviceInfoHelper
{
    /// <summary>
    /// Checks the model and image of the current device.
    /// </summary>
    public interface IDeviceInfoHelper
    {
        /// <summary>
        ///     The device that X-Wing apps Installed has to be in valid device list
        /// </summary>
        bool CheckDeviceModelValid(IEnumerable<string> notSupportedModels, IEnumerable<string> supportedFamilyNames);

        /// <summary>
        /// Checks if the device was produced without being bundled
        /// with BRIVERIA DTS APO.
        /// </summary>
        /// <returns>True indicates the device is pure OS.</returns>
        bool CheckPureOS();
    }
}
