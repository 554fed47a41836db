/*
 * Contract for listing accepted disk partitions and getting change notifications.
 */
using System;
using System.Collections.Generic;

namespace DalneLia.Infrastructure
{
    public interface IUsbManager
    {
        event Action<IList<UsbData>> DeviceChanged;
        IList<UsbData> GetDeviceList();
    }
}
