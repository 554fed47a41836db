/*
 * Checks the DalneLia.Infrastructure queries against WMI data that MachineState.UseWmi writes as
 * JSON into a TempFolder. The queries cover model and BIOS strings, the manufacturer check, TPM
 * availability and the USB disk list. Disks describes three drives: a USB stick with two lettered
 * partitions, a SCSI drive, and a USB drive with no Size. The last test shows that UsbManager
 * watches the written file and raises DeviceChanged with a new list when the file changes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DalneLia.Infrastructure;
using Xunit;

namespace ExpertWidget.Tests
{
    [Collection("Machine")]
    public class InfrastructureTests
    {
        private const string Disks = @"{ ""Win32_DiskDrive"": [
            { ""InterfaceType"": ""USB"", ""Model"": ""Stick"", ""Size"": 32212254720,
              ""Win32_DiskPartition"": [ { ""DeviceID"": ""Disk #2, Partition #0"",
                  ""Win32_LogicalDisk"": [ { ""Name"": ""E:"" }, { ""Name"": ""F:"" } ] } ] },
            { ""InterfaceType"": ""SCSI"", ""Model"": ""Ssd"", ""Size"": 1073741824,
              ""Win32_DiskPartition"": [ { ""DeviceID"": ""Disk #0, Partition #1"",
                  ""Win32_LogicalDisk"": [ { ""Name"": ""C:"" } ] } ] },
            { ""InterfaceType"": ""USB"", ""Model"": ""NoSize"",
              ""Win32_DiskPartition"": [ { ""DeviceID"": ""Disk #3, Partition #0"",
                  ""Win32_LogicalDisk"": [ { ""Name"": ""G:"" } ] } ] } ] }";

        [Fact]
        public void Infrastructure_AnswersModelBiosAndManufacturerQueries()
        {
            // Disposing TempFolder at the end of the test removes the WMI JSON written into it.
            using var dir = new TempFolder();
            MachineState.UseWmi(dir, MachineState.ComputerSystem("BR1101C_BR1101CG/BR1101CG"));
            var infrastructure = new Infrastructure();

            Assert.Equal("BR1101C_BR1101CG/BR1101CG", infrastructure.GetDeviceModelName());
            // The primary name drops the underscore suffix from the part before the slash.
            Assert.Equal("BR1101C/BR1101CG", infrastructure.GetDevicePrimaryModelName());
            Assert.Equal("BR1101C.305", infrastructure.GetBiosInformation("SMBIOSBIOSVersion"));
            Assert.True(infrastructure.IsBriveriaProduct());
            // A match on any one listed model is enough, and B9400 alone does not match.
            Assert.True(infrastructure.IsCertainModel(new[] { "B9400", "BR1101C" }));
            Assert.False(infrastructure.IsCertainModel(new[] { "B9400" }));

            // Passing a second argument sets another manufacturer, and the same instance reads the
            // new data and reports false.
            MachineState.UseWmi(dir, MachineState.ComputerSystem("Other", "Another Maker"));
            Assert.False(infrastructure.IsBriveriaProduct());
        }

        [Fact]
        public void MmiHelper_TpmIsAvailableOnlyForAnActivatedEnabledTpm2()
        {
            using var dir = new TempFolder();
            MachineState.UseWmi(dir, @"{ ""Win32_Tpm"": [ { ""IsActivated_InitialValue"": true, ""IsEnabled_InitialValue"": true, ""SpecVersion"": ""2.0, 0, 1.38"" } ] }");
            Assert.True(MmiHelper.IsTpmAvailable());

            // Being activated and enabled is not enough; a SpecVersion starting with 1.2 is
            // refused.
            MachineState.UseWmi(dir, @"{ ""Win32_Tpm"": [ { ""IsActivated_InitialValue"": true, ""IsEnabled_InitialValue"": true, ""SpecVersion"": ""1.2, 2, 3"" } ] }");
            Assert.False(MmiHelper.IsTpmAvailable());
        }

        [Fact]
        public void UsbManager_ListsEachLetteredPartition_AndSkipsUnsupportedOrIncompleteDisks()
        {
            using var dir = new TempFolder();
            MachineState.UseWmi(dir, Disks);

            var usbOnly = new UsbManager(new List<DiskInterfaceType> { DiskInterfaceType.USB }).GetDeviceList();
            // Both of the stick's logical disks are listed; NoSize is skipped for lacking a Size,
            // and the SCSI disk is not a requested type.
            Assert.Equal(new[] { "E:", "F:" }, usbOnly.Select(d => d.LogicPartitionLabel));
            // RealIndex comes from the partition DeviceID, Disk #2, for both entries.
            Assert.All(usbOnly, d => Assert.Equal(2u, d.RealIndex));
            // 32212254720 bytes divided by 1024³ gives 30.0, so DeviceSize is measured in
            // gibibytes.
            Assert.Equal(30.0, usbOnly[0].DeviceSize);

            var withScsi = new UsbManager(new List<DiskInterfaceType> { DiskInterfaceType.USB, DiskInterfaceType.SCSI }).GetDeviceList();
            Assert.Equal(new[] { "E:", "F:", "C:" }, withScsi.Select(d => d.LogicPartitionLabel));
        }

        [Fact]
        public void UsbManager_RaisesDeviceChangedWithTheNewListWhenTheInstanceFileChanges()
        {
            using var dir = new TempFolder();
            var path = MachineState.UseWmi(dir, @"{ ""Win32_DiskDrive"": [] }");
            var manager = new UsbManager(new List<DiskInterfaceType> { DiskInterfaceType.USB });
            IList<UsbData> received = null;
            using var changed = new ManualResetEventSlim();
            // Empty lists are ignored, so only the list from the rewritten file sets the event.
            manager.DeviceChanged += list =>
            {
                if (list.Count > 0)
                {
                    received = list;
                    changed.Set();
                }
            };

            File.WriteAllText(path, Disks);

            // Waits up to ten seconds for the watcher to notice the rewritten file.
            Assert.True(changed.Wait(10000));
            Assert.Equal(new[] { "E:", "F:" }, received.Select(d => d.LogicPartitionLabel));
        }
    }
}
