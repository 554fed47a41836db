/*
 * Resolves a known-folder GUID to a shell folder object through the shell's known-folder manager,
 * logging and then throwing on failure.
 */
using ExpertWidget.Utility.Logger;
using System;
using System.Runtime.InteropServices;

namespace ExpertWidget.Utility.ShellFolder
{
    public static class KnownFolderHelper
    {
        /// <summary>
        /// Returns a ShellObject from a KnownFolder
        /// </summary>       
        /// <returns>ShellObject retreived from the known folder</returns>
        public static IKnownFolder FromKnownFolderId(Guid knownFolderId)
        {
            KnownFolderManagerClass kfMgr = new KnownFolderManagerClass();
            // Any nonzero HResult counts as failure here, positive success codes included, and it
            // is logged before the exception so that the code appears in the log.
            HResult hr = kfMgr.GetFolder(knownFolderId, out IKnownFolderNative knownFolderNative);

            if (hr != 0)
            {
                Logger.Logger.Log(Logger.Logger.LogType.Error, "ShellFolder", "Failed to get the KnownFolder, error code: " + hr);
                throw new Exception("Failed to get the KnownFolder, error code: " + hr);
            }
            // The wrapper's constructor asks the native folder for its IShellItem2, and the
            // wrapper releases the native folder when it is disposed.
            NonFileSystemKnownFolder knownFolder = new NonFileSystemKnownFolder(knownFolderNative);
            if (knownFolder == null)
            {
                Logger.Logger.Log(Logger.Logger.LogType.Error, "ShellFolder", "KnownFolder is null");
                throw new ArgumentException("KnownFolder is null");
            }

            return knownFolder;
        }
    }
}
