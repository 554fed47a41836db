/*
 * Runs WQL queries through CIM sessions on the local machine (null computer name) to read
 * Win32_ComputerSystem, Win32_BIOS and Win32_Tpm properties. Each method opens its own session and
 * materializes results with ToList or a loop before the using declaration disposes the session.
 * The field name is concatenated straight into the query text, so it must be a property name of
 * the queried class. CheckMmiComputerSystemField wraps a substring match in RetryHelper and turns
 * any exception into false.
 */
using System;
using System.Globalization;
using DalneLia.CCSystem;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Management.Infrastructure;

namespace DalneLia.Infrastructure
{
    public static class MmiHelper
    {
        #region --- Publics ---

        public static IEnumerable<string> GetDeviceModelNames() {
            var modelField = "Model";
            var queryStr = "SELECT " + modelField + " FROM " + "Win32_ComputerSystem";
            using CimSession session = CimSession.Create(null);
            IEnumerable<CimInstance> queryResults = session.QueryInstances(
                "root\\cimv2", "WQL", queryStr
            );
            // The query runs here, before the session is disposed, and a null property value
            // throws NullReferenceException.
            return queryResults.Select(x => x.CimInstanceProperties[modelField].Value.ToString()).ToList();
        }

        /// <summary>
        /// Returns one string per Win32_BIOS instance; Infrastructure.GetBiosInformation uses only
        /// the first.
        /// </summary>
        public static IEnumerable<string> GetBiosInformation(string field)
        {
            var queryStr = "SELECT " + field + " FROM " + "Win32_BIOS";
            using var session = CimSession.Create(null);
            var queryResults = session.QueryInstances(
                "root\\cimv2", "WQL", queryStr
            );
            return queryResults.Select(x => x.CimInstanceProperties[field].Value.ToString()).ToList();
        }

        /// <summary>
        /// The optional condition is appended after a space, for example a WHERE clause. Unlike the
        /// other queries, this returns the raw CimInstance objects.
        /// </summary>
        public static IEnumerable<CimInstance> GetComputerSystemData(string field, string condition = "")
        {
            var queryStr = "SELECT " + field + " FROM " + "Win32_ComputerSystem";
            if (!string.IsNullOrEmpty(condition))
            {
                queryStr += " " + condition;
            }
            using CimSession session = CimSession.Create(null);
            return session.QueryInstances("root\\cimv2", "WQL", queryStr).ToList();
        }

        public static bool CheckMmiComputerSystemField(string field, string expectedValue)
        {
            var bRet = false;
            try
            {
                // Any exception that escapes RetryHelper is swallowed below, so a failed query
                // reads as false, the same as no match.
                bRet = RetryHelper.DoAndRetryWhenFailed(() => CheckMmiComputerSystemFieldInner(field, expectedValue), null, 5);
            }
            catch (Exception)
            {
                //intentionally empty
            }

            return bRet;
        }

        /*
         * @brief queries tpm status to check if TPM is at correct version and ready to provide cryptographic services.
         * @returns true if tpm is ready to operate, otherwise false
         */
        public static bool IsTpmAvailable()
        {
            var bRet = false;

            var isActivated = "IsActivated_InitialValue";
            var isEnabled = "IsEnabled_InitialValue";
            var specVersion = "SpecVersion";

            // All three properties are requested in one query against the TPM provider's own
            // namespace, not root\cimv2.
            var tpmQuery = "SELECT " + isActivated + ", " + isEnabled + ", " + specVersion + " FROM " + "Win32_Tpm";
            var mgmtNamespace = "root\\cimv2\\Security\\MicrosoftTpm";
            //query
            using var session = CimSession.Create(null);
            var queryResults = session.QueryInstances(mgmtNamespace, "WQL", tpmQuery);
            // If there is no Win32_Tpm instance, the loop never runs and the result stays false.
            foreach (var result in queryResults)
            {

                // A null property value makes ToString throw here, and this method does not catch
                // it.
                var activatedStr = result.CimInstanceProperties[isActivated].Value.ToString();
                var enabledStr = result.CimInstanceProperties[isEnabled].Value.ToString();
                var specStr = result.CimInstanceProperties[specVersion].Value.ToString();

                // see if it's activated
                var isTpmActivated = activatedStr == "True";

                // see if it's enabled
                var isTpmEnabled = enabledStr == "True";

                // is at right version (for Win11)
                var specVersionNum = specStr.Split(',')[0];
                // For a SpecVersion of "2.0, 0, 1.59", Split gives "2.0", which parses to 2.0 and
                // passes. InvariantCulture keeps '.' as the decimal separator in every locale.
                var isRightSpecVersion = Convert.ToDouble(specVersionNum, CultureInfo.InvariantCulture) >= 2.0;

                bRet = isTpmActivated && isTpmEnabled && isRightSpecVersion;
            }

            return bRet;
        }

        #endregion

        #region -- Privates ---

        /// <summary>
        /// Contains makes this a substring test: expected "ABC" matches a value of "ABC-123". The
        /// first matching instance ends the loop.
        /// </summary>
        private static bool CheckMmiComputerSystemFieldInner(string field, string expectedValue)
        {
            var bRet = false;
            // query Win32_ComputerSystem
            using var cs = CimSession.Create(null);
            var queryResults = cs.QueryInstances(
                "root\\cimv2", "WQL",
                "SELECT " + field + " FROM " + "Win32_ComputerSystem"
            );
            foreach (var result in queryResults)
            {
                // validate expected value
                if (result.CimInstanceProperties[field].Value.ToString().Contains(expectedValue))
                {
                    bRet = true;
                    break;
                }
            }

            return bRet;
        }

        #endregion
    }
}
