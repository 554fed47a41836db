// Stand-in for DalneLia.Registry, a library of the maker's that this repo does not hold.
using Microsoft.Win32;

namespace DalneLia.Registry
{
    public interface IRegistry
    {
        /// <summary>The value as text, or null when the key or value does not exist.</summary>
        string GetValue(string keyPath, string valueName);
    }

    /// <summary>Reads HKEY_LOCAL_MACHINE's 64-bit view.</summary>
    public class LocalMachine64Reigstry : IRegistry
    {
        public string GetValue(string keyPath, string valueName)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = baseKey.OpenSubKey(keyPath))
            {
                return key?.GetValue(valueName)?.ToString();
            }
        }
    }
}
