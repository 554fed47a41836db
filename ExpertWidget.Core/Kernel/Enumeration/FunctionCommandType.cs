/*
 * Kinds of function command, from Default and Url to files and folders.
 */
namespace ExpertWidget.Kernel.Enumeration
{
    public enum FunctionCommandType
    {
        Default = 0,
        Url = 1,
        App = 2,
        AppExe = 3,
        File = 4,
        Folder = 5,
    }
}
