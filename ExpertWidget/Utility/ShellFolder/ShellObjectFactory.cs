/*
 * Builds shell object wrappers either from a native shell item or from an item ID list relative to
 * a parent container.
 */
using System;

namespace ExpertWidget.Utility.ShellFolder
{
    internal static class ShellObjectFactory
    {
        internal static ShellObject Create(IShellItem nativeShellItem)
        {
            return new ShellNonFileSystemItem(nativeShellItem as IShellItem2);
        }

        internal static ShellObject Create(IntPtr idListPtr, ShellContainer parent)
        {
            var parentNativeShellFolder = parent.NativeShellFolder;
            // The parent's native shell folder resolves the relative ID list; a failed HRESULT
            // returns null instead of throwing, so callers must check for null.
            int hr = ShellNativeMethods.SHCreateShellItem(IntPtr.Zero, parentNativeShellFolder, idListPtr, out IShellItem nativeShellItem);

            if (!CoreErrorHelper.Succeeded(hr))
            {
                return null;
            }
            else
            {
                return Create(nativeShellItem);
            }
        }
    }
}
