/*
 * Contract that builds a ShellAppObj from an absolute file path.
 */
namespace ExpertWidget.Models
{
    public interface IShellAppObjFactory
    {
        ShellFolder.ShellAppObj CreateShellAppObj(string absoluteFilePath);
    }
}
