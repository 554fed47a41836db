using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ExpertWidget.Utility.ShellFolder
{
    /// <summary>
    /// Class representing a non-file system known folder.
    /// e.g. Libraries(Documents, Music, Pictures etc.), Computer, Network, Control Panel etc.
    /// </summary>
    public class NonFileSystemKnownFolder : ShellNonFileSystemFolder, IKnownFolder, IDisposable, IEnumerable<ShellObject>, IEnumerable
    {
        IKnownFolderNative knownFolderNative;
        /// <summary>
        /// Takes ownership of kf, which is released only in Dispose.
        /// </summary>
        internal NonFileSystemKnownFolder(IKnownFolderNative kf) : base()
        {
            knownFolderNative = kf;

            // Requests the folder's shell item as IShellItem2 into the base field nativeShellItem;
            // flag 0 passes no options.
            Guid guidShellItem2 = new Guid(ShellIIDGuid.IShellItem2);
            knownFolderNative.GetShellItem(0,
                   ref guidShellItem2,
                   out nativeShellItem);
        }

        protected override void Dispose(bool disposing)
        {
            // The null check and reset stop a repeated Dispose from releasing the COM object
            // twice.
            if (knownFolderNative != null)
            {
                Marshal.ReleaseComObject(knownFolderNative);
                knownFolderNative = null;
            }

            // Dispose the base concrete class
            base.Dispose(disposing);
        }
    }
}
