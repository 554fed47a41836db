/*
 * Identifies which dialog message to show, from error and confirmation cases to a fallback
 * Default, with values running 0 to 9.
 */
namespace ExpertWidget.Kernel.Enumeration
{
    public enum DialogMessageType
    {
        InternalProcessError = 0,
        Reset = 1,
        Clear = 2,
        FunctionCommandAlreadyExists = 3,
        CouldNotLaunchApp = 4,
        AppNotSupported = 5,
        CloseWithoutSaving = 6,
        UninstallWPF = 7,
        Unexpected = 8,
        Default = 9
    }
}
