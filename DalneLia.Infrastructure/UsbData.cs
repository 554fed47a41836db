/*
 * Immutable record of one logical partition on an accepted disk. The size is stored in gigabytes,
 * rounded to one decimal.
 */
using System;
using DalneLia.CCSystem.Extensions;

namespace DalneLia.Infrastructure
{
    public class UsbData
    {
        public UsbData(UInt32 realIndex, string name, UInt64 size, string partition, string interfaceType)
        {
            this.RealIndex          = realIndex;
            this.Label              = name;
            // BytesToGigabytes does the conversion. Math.Round with two arguments rounds midpoints
            // to even at one decimal place.
            this.DeviceSize         = Math.Round(((double)size).BytesToGigabytes(), 1);
            this.LogicPartitionLabel= partition;
            this.InterfaceType      = interfaceType;
        }

        public string LogicPartitionLabel { get; }
        public UInt32 RealIndex { get; }
        public double DeviceSize { get; }
        public string Label { get; }
        public string InterfaceType { get; }

        public override string ToString()
        {
            return $"USB device name: {Label}, Logic disk name: {LogicPartitionLabel}, Interface type: {InterfaceType}";
        }
    }
}
