using System;
using System.IO;
using Xunit;

namespace ExpertWidget.Tests
{
    /// <summary>Tests that set process-wide stand-in files (WMI, registry, ...) run one at a time.</summary>
    [CollectionDefinition("Machine", DisableParallelization = true)]
    public class MachineCollection { }

    public static class MachineState
    {
        /// <summary>Writes the WMI stand-in's instance file and points EXPERTWIDGET_WMI_FILE at it.</summary>
        public static string UseWmi(TempFolder dir, string json)
        {
            var path = dir.File("wmi.json");
            File.WriteAllText(path, json);
            Environment.SetEnvironmentVariable("EXPERTWIDGET_WMI_FILE", path);
            return path;
        }

        public static string ComputerSystem(string model, string manufacturer = "ObroDor COMPUTER INC.") =>
            "{ \"Win32_ComputerSystem\": [ { \"Model\": \"" + model + "\", \"Manufacturer\": \"" + manufacturer + "\" } ]," +
            "  \"Win32_BIOS\": [ { \"SMBIOSBIOSVersion\": \"BR1101C.305\" } ] }";
    }
}
