using System.Linq;
using System.Text.RegularExpressions;

namespace DalneLia.Infrastructure
{
    public class Infrastructure : IInfrastructure
    {
        /**
        * @brief convenient method to determine if it's on an briveria pc
        */
        public bool IsBriveriaProduct()
        {
            return InfrastructureHelper.IsBriveriaProduct();
        }

        /**
         * @brief convenient method to determine if it's on certain models
         */
        public bool IsCertainModel(string[] modelNames)
        {
            return InfrastructureHelper.IsCertainModel(modelNames);
        }

        /*
       * @brief get device full model name, like "BR1101C_BR1101CG/BR1101CG"
       */
        public string GetDeviceModelName()
        {
            // First() throws InvalidOperationException when the query returns no
            // Win32_ComputerSystem instance.
            return MmiHelper.GetDeviceModelNames().First();
        }

        /*
         * @brief get device primary model name
         */
        public string GetDevicePrimaryModelName()
        {
            // Uses the first model string only; see GetModelNameFromMmiModelName for the trimming.
            return GetModelNameFromMmiModelName(MmiHelper.GetDeviceModelNames().First());
        }

        /**
         * @brief query system active bios product information
         */
        public string GetBiosInformation(string field)
        {
            return MmiHelper.GetBiosInformation(field).First();
        }


        /// <summary>
        /// Drops every "_word" run, then every word followed by whitespace:
        /// "BR1101C_BR1101CG/BR1101CG" becomes "BR1101C/BR1101CG".
        /// </summary>
        private static string GetModelNameFromMmiModelName(string modelName)
        {
            return Regex.Replace(Regex.Replace(modelName, @"[_]\w+", string.Empty), @"\w*\s", string.Empty);
        }
    }

    public static class InfrastructureHelper
    {
        public static bool IsCertainModel(string[] modelNames)
        {
            var field = "Model";
            var bRet = false;

            // Stops at the first name that matches; an empty array returns false without querying.
            foreach (var model in modelNames)
            {
                bRet = MmiHelper.CheckMmiComputerSystemField(field, model);
                if (bRet)
                {
                    break;
                }
            }

            return bRet;
        }

        public static bool IsBriveriaProduct()
        {
            var field = "Manufacturer";
            var expectedValue = "ObroDor COMPUTER INC";
            // Substring match, so any manufacturer string containing this text counts.
            return MmiHelper.CheckMmiComputerSystemField(field, expectedValue);
        }
    }
}
