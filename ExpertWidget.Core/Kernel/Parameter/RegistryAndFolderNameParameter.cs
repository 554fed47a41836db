/*
 * Holds shared names: a registry value name for display names and a folder name.
 */
namespace ExpertWidget.Kernel.Parameter
{
    public class RegistryAndFolderNameParameter
    {
        public RegistryAndFolderNameParameter()
        {

        }

        public static readonly string RegKeyForDisplayName = "DisplayName";
        public static readonly string MyBRIVERIAFolderName = "MyBRIVERIA";
    }
}
