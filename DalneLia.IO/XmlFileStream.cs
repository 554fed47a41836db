/*
 * Saves and loads one T as XML through XmlSerializer, building a new serializer on each call;
 * unlike the JSON version, a missing file throws instead of returning default.
 */
using System.IO;
using System.Xml.Serialization;


namespace DalneLia.IO
{
    public class XmlFileStream<T> : IFileStream<T>
    {

        public virtual T ReadFile(string filePath)
        {
            // read the file and give it back somehow
            XmlSerializer deserializer = new XmlSerializer(typeof(T));
            using (FileStream stream = new FileStream(filePath, FileMode.Open))
            {
                return (T)deserializer.Deserialize(stream);
            }

        }

        public virtual T ReadFile(Stream stream)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(T));
            // The caller's stream is read from its current position and left open.
            return (T)deserializer.Deserialize(stream);
        }

        // Used to write a generic object to a file path
        public virtual void WriteFile(T objectToWrite, string filePath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // FileMode.Create truncates any existing file, but the folder must already exist.
            using (FileStream stream = new FileStream(filePath, FileMode.Create))
            {
                serializer.Serialize(stream, objectToWrite);
            }

        }
    }
}
