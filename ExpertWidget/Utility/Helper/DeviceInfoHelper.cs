/*
 * Decides whether the device is supported by matching each reported model name against the
 * supported family names and a list of excluded model substrings, all compared case-insensitively.
 * The list overload stops at the first model that passes the single-model overload, then logs
 * logModelName and returns the result.
 */
using System.Collections.Generic;
using ExpertWidget.Utility.Logger;
using DalneLia.Infrastructure;
using System;

namespace ExpertWidget.Utility.Helper
{
    static class DeviceInfoHelper
    {
        public static string logModelName = "";  
        
        /// <summary>
        /// BRIVERIA Check
        /// </summary>        
        public static bool BRIVERIABrandCheck(List<string> notSupportedModels, List<string> supportedFamilyNames)
        {
            // Stays false when there are no model names or no family names, so empty input means
            // unsupported.
            bool isSupported = false;
            foreach (string device in MmiHelper.GetDeviceModelNames())
            {
                foreach(string family in supportedFamilyNames)
                {
                    if (BRIVERIABrandCheck(family, notSupportedModels, device))
                    {
                        isSupported = true;
                        break;
                    }
                }
                if (isSupported)
                {
                    break;
                }
            }

            Logger.Logger.Log(Logger.Logger.LogType.Info, "ModelName", logModelName);

            return isSupported;
        }

        public static bool BRIVERIABrandCheck(string sFamilyName, List <string> notSupportedModels, string sModelName)
        {
            bool isSupported = true;

            // A model passes only if it contains the family name and none of the excluded
            // substrings; e.g. family "Book" with exclusion "Lite" rejects "Book Lite 3" but
            // accepts "book 3".
            if (!sModelName.Contains(sFamilyName, StringComparison.OrdinalIgnoreCase))
            {
                isSupported = false;
            }
            else
            {
                foreach (string str in notSupportedModels)
                {
                    if (sModelName.Contains(str, StringComparison.OrdinalIgnoreCase))
                    {
                        isSupported = false;
                        break;
                    }
                }
            }
               

            return isSupported;
        }

    }
}
