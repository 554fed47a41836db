// Stand-in for DalneLia.Shell.FileFolderPicker, the Windows shell's folder dialog of a library of
// the maker's that this repo does not hold. No dialog is shown: the folder "chosen" is the one
// named by EXPERTWIDGET_PICKED_FOLDER (relative to the initial folder), and an unset setting or a
// missing folder counts as a cancelled dialog.
using System;
using System.IO;

namespace DalneLia.Shell
{
    public class FileFolderPicker
    {
        public const string PickedFolderVariable = "EXPERTWIDGET_PICKED_FOLDER";

        /// <summary>The full path of the folder chosen, or null when the dialog was cancelled.</summary>
        public string SelectFolder(string title, string initialPath, IntPtr ownerHandle)
        {
            var picked = Environment.GetEnvironmentVariable(PickedFolderVariable);
            if (string.IsNullOrEmpty(picked))
            {
                return null;
            }

            var folder = Path.GetFullPath(Path.Combine(initialPath ?? string.Empty, picked));
            return Directory.Exists(folder) ? folder : null;
        }
    }
}
