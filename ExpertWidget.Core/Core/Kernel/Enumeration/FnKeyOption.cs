/*
 * Two states for the Fn key: locked or unlocked.
 */
namespace ExpertWidget.Core.Kernel.Enumeration
{
    public enum FnKeyOption
    {
        LockFn,
        UnlockFn,
    }
}
