/*
 * Kinds of custom command target: a path, a URL or an application, numbered 0 to 2.
 */
namespace ExpertWidget.Kernel.Enumeration
{
    public enum CustomFunctionCommandOption
    {
        Path = 0,
        Url = 1,
        Application = 2
    }
}
