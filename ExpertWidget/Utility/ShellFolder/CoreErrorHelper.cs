/*
 * Applies the HRESULT convention: any non-negative code, such as 0 or 1, is success, and any
 * negative code is failure.
 */
namespace ExpertWidget.Utility.ShellFolder
{
    internal static class CoreErrorHelper
    {
        public static bool Succeeded(int result)
        {
            return result >= 0;
        }

        public static bool Succeeded(HResult result)
        {
            return Succeeded((int)result);
        }

        public static bool Failed(HResult result)
        {
            return !Succeeded(result);
        }
    }
}
