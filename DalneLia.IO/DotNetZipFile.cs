/*
 * Implements IZipFile by extracting an archive with the framework's ZipFile.ExtractToDirectory.
 */
namespace DalneLia.IO
{
    public class DotNetZipFile : IZipFile
    {
        public void UnzipToDirectory(string zipFilePath, string targetDirectory)
        {
            System.IO.Compression.ZipFile.ExtractToDirectory(zipFilePath, targetDirectory);
        }
    }
}
