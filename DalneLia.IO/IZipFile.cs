/*
 * Contract for extracting a zip archive's contents into a target directory.
 */
namespace DalneLia.IO
{
    public interface IZipFile
    {
        void UnzipToDirectory(string zipFilePath, string targetDirectory);
    }
}
