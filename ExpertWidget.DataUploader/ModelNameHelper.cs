/*
 * Returns the first device model name that contains any supported family name, ignoring case and
 * checking each model against all families before the next model, or "DebugMode" when none
 * matches.
 */
using DalneLia.Infrastructure;

namespace ExpertWidget.DataUploader
{
    class ModelNameHelper
    {
        public static string GetModelName()
        {
            foreach (var modelName in MmiHelper.GetDeviceModelNames())
            {
                foreach (var familyName in Constant.SUPPORTED_FAMILY_NAMES)
                {
                    if (modelName.Contains(familyName, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return modelName;
                    }
                }
            }
            return "DebugMode";
        }
    }
}
