/*
 * Holds application-wide constants: an identifier GUID string and the application name.
 */
namespace ExpertWidget.Kernel.Parameter
{
    public class AppParameter
    {
        public static readonly string ExpertWidgetGuid = "19f9f6c1-c37f-5314-09d7-2d00c2bfd3ee";
        public static readonly string AppName = "BRIVERIAExpertWidget";
    }
}
