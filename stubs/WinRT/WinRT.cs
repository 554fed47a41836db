// Stand-ins for the WinRT APIs that ExpertWidget.Core calls (Windows.System.VirtualKey,
// Windows.Globalization.ApplicationLanguages, Windows.ApplicationModel.Resources.ResourceLoader),
// compiled into it when not building on Windows, where the Windows SDK projection is missing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Windows.System
{
    /// <summary>Windows' virtual-key codes of the function keys.</summary>
    public enum VirtualKey
    {
        F1 = 112, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        F13, F14, F15, F16, F17, F18, F19, F20, F21, F22, F23, F24,
    }
}

namespace Windows.Globalization
{
    public static class ApplicationLanguages
    {
        /// <summary>The app's chosen language; empty when none was chosen. Kept for the process.</summary>
        public static string PrimaryLanguageOverride { get; set; } = string.Empty;
    }
}

namespace Windows.ApplicationModel.Resources
{
    /// <summary>
    /// Reads the app's string resources from Strings/&lt;language&gt;/&lt;name&gt;.resw beside the
    /// program, in the language override (else the UI culture), falling back to en-US.
    /// </summary>
    public class ResourceLoader
    {
        private const string FallbackLanguage = "en-US";
        private static readonly ConcurrentDictionary<string, Dictionary<string, string>> Files = new ConcurrentDictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private readonly string _name;

        private ResourceLoader(string name)
        {
            _name = name;
        }

        public static ResourceLoader GetForViewIndependentUse(string name) => new ResourceLoader(name);

        /// <summary>The string in the current language; "" when no file holds the key.</summary>
        public string GetString(string resource)
        {
            var key = resource.Replace('/', '.');
            var language = Windows.Globalization.ApplicationLanguages.PrimaryLanguageOverride;
            if (string.IsNullOrEmpty(language))
            {
                language = CultureInfo.CurrentUICulture.Name;
            }

            foreach (var candidate in new[] { language, language.Split('-')[0], FallbackLanguage })
            {
                if (Load(candidate).TryGetValue(key, out var value))
                {
                    return value;
                }
            }
            return string.Empty;
        }

        private Dictionary<string, string> Load(string language)
        {
            return Files.GetOrAdd(language + "/" + _name, _ =>
            {
                var path = Path.Combine(AppContext.BaseDirectory, "Strings", language, _name + ".resw");
                if (string.IsNullOrEmpty(language) || !File.Exists(path))
                {
                    return new Dictionary<string, string>();
                }
                return XDocument.Load(path).Root.Elements("data")
                                .ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value") ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            });
        }
    }
}
