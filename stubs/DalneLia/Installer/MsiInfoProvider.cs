// Stand-in for DalneLia.Installer, a library of the maker's that this repo does not hold.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace DalneLia.Installer
{
    public interface IMsiInfoProvider
    {
        /// <summary>The product codes of the installed MSI products; never null.</summary>
        IEnumerable<string> GetProductCodes();
    }

    /// <summary>Reads the product codes (GUID-named subkeys) of the Uninstall key, both views.</summary>
    public class MsiInfoProvider : IMsiInfoProvider
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public IEnumerable<string> GetProductCodes()
        {
            var codes = new List<string>();
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var key = baseKey.OpenSubKey(UninstallKey))
                {
                    if (key != null)
                    {
                        codes.AddRange(key.GetSubKeyNames().Where(n => Guid.TryParseExact(n, "B", out _)));
                    }
                }
            }
            return codes.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
