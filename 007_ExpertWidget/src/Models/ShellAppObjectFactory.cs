using System.IO;
using ExpertWidget.Kernel.Enumeration;
using ExpertWidget.Models.ShellFolder;
using ExpertWidget.Models.ShellFolder.Interfaces;

namespace ExpertWidget.Models
{
    public class ShellAppObjectFactory : IShellAppObjFactory
    {
        /// <summary>
        /// The file name becomes Name and the full path becomes AppPath. The type is always AppExe.
        /// </summary>
        public ShellAppObj CreateShellAppObj(string absoluteFilePath)
        {
            return new ShellAppObj(System.IO.Path.GetFileName(absoluteFilePath),
                                FunctionCommandType.AppExe.ToString(),
                                System.IO.Path.GetFullPath(absoluteFilePath));
        }
    }
}
