/*
 * Contract for listing installed apps, fetching one by name and testing whether one exists by
 * parsing name.
 */
using System.Collections.Generic;

namespace ExpertWidget.Models.ShellFolder.Interfaces
{
    public interface IShellAppObjMgr
    {
        IEnumerable<ShellAppObj> GetInstallApps();

        ShellAppObj GetSpecifiedApp(string specifiedName);

        bool ExistsSpecifiedApp(string parsingName);
    }
}
