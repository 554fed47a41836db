/*
 * Contract for writing one object of type T and reading it back from a path or stream.
 */
using System.IO;


namespace DalneLia.IO
{
    public interface IFileStream<T>
    {
        void WriteFile(T objectToWrite, string filePath);
        T ReadFile(string filePath);
        T ReadFile(Stream stream);
    }
}
