/*
 * Reads and sets the application's primary language override, reports the current culture's name,
 * and looks up strings in the "Resources" resource map.
 */
#nullable enable

using System;
using System.Globalization;
using DalneLia.UI.Interface;
using Windows.ApplicationModel.Resources;
using Windows.Globalization;

namespace ExpertWidget.Models
{
    public class LanguageController : ILanguageService
    {
        /// <summary>
        /// The field is static but every constructor call reassigns it, so all instances share the
        /// loader created last.
        /// </summary>
        private static ResourceLoader _resourceLoader;

        public LanguageController()
        {
            _resourceLoader = ResourceLoader.GetForViewIndependentUse("Resources");
        }

        public string GetLanguage()
        {
            return ApplicationLanguages.PrimaryLanguageOverride;
        }

        public void SetLanguage(string selectedItemID)
        {
            ApplicationLanguages.PrimaryLanguageOverride = selectedItemID;
        }

        public string GetCurrentCultureName()
        {
            return CultureInfo.CurrentCulture.Name;
        }

        public string GetCurrentLanguageString(string key)
        {
            // Any exception from the lookup is swallowed and the empty string is returned, so
            // callers cannot tell a failure from an empty resource.
            var result = "";
            try
            {
                result = _resourceLoader.GetString(key);
            }
            catch(Exception)
            {
            }

            return result;
        }

    }
}
