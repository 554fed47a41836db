/*
 * Turns a command type name into a SupportedDefaultFunctionCommandType and keeps the name it was
 * given. A name that doesn't parse maps to None and is logged as an error. Two providers are equal
 * when their original names match, whatever value was parsed.
 */
using ExpertWidget.Kernel.Enumeration;
using NLog;

namespace ExpertWidget.Models
{
    public class DefaultFunctionCommandTypeProvider
    {
        public DefaultFunctionCommandTypeProvider(string type)
        {
            OriginalTypeName = type;
            // This TryParse overload is case-sensitive, so a name that differs from a member only
            // in letter case falls to None. A null type ends there too.
            if (System.Enum.TryParse(type, out SupportedDefaultFunctionCommandType result))
            {
                SupportedDefaultType = result;
            }
            else
            {
                SupportedDefaultType = SupportedDefaultFunctionCommandType.None;
                _logger.Error($"FunctionCommand type: {type} NOT supported.");
            }
        }

        public string OriginalTypeName { get; private set; }
        public SupportedDefaultFunctionCommandType SupportedDefaultType { get; private set; }


        public override bool Equals(object obj)
        {
            var item = obj as DefaultFunctionCommandTypeProvider;
            return item != null && OriginalTypeName == item.OriginalTypeName;
        }

        public override int GetHashCode() => OriginalTypeName?.GetHashCode() ?? 0;

        private static ILogger _logger = LogManager.GetCurrentClassLogger();
    }
}
