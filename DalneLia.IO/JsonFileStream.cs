/*
 * Saves and loads one T as JSON text with Newtonsoft.Json; reads return default instead of
 * throwing when the stream is null or the file is absent.
 */
using System.IO;
using Newtonsoft.Json;


namespace DalneLia.IO
{
    public class JsonFileStream<T> : IFileStream<T>
    {
        public virtual T ReadFile(Stream stream)
        {
            if (stream != null)
            {
                string json;
                
                // Disposing the reader also closes the caller's stream, so that stream cannot be
                // used after this call.
                using (StreamReader sr = new StreamReader(stream))
                {
                    json = sr.ReadToEnd();
                }


                return JsonConvert.DeserializeObject<T>(json);
            }

            return default;
        }

        public virtual T ReadFile(string filePath)
        {
            // A missing path yields default rather than an exception.
            if (File.Exists(filePath))
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath));
            }

            return default;



        }

        public virtual void WriteFile(T objectToWrite, string filePath)
        {

            // Creates the parent folder first, because File.WriteAllText fails when it is absent;
            // an existing file is overwritten.
            var directoryPath = Directory.GetParent(filePath).FullName;
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            var objectJson = JsonConvert.SerializeObject(objectToWrite);

            File.WriteAllText(filePath, objectJson);

        }
    }
}
