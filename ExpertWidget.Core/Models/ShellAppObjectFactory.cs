/*
 * Builds a ShellAppObj for an executable file. The file name becomes Name, "AppExe" becomes the Id
 * for every object made here, and the full path becomes AppPath.
 */
using System.IO;
using ExpertWidget.Kernel.Enumeration;
using ExpertWidget.Models.ShellFolder;

namespace ExpertWidget.Models
{
    public class ShellAppObjectFactory : IShellAppObjFactory
    {
        public ShellAppObj CreateShellAppObj(string absoluteFilePath)
        {
            return new ShellAppObj(Path.GetFileName(absoluteFilePath),
                                FunctionCommandType.AppExe.ToString(),
                                Path.GetFullPath(absoluteFilePath));
        }
    }
}
