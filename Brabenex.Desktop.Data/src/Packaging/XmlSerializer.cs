using System.IO;

namespace Brabenex.Data.Packaging
{
    /// <summary>
    /// Сохраняет объект в XML-файл и считывает его оттуда.
    /// </summary>
    public static class XmlSerializer<T>
    {
        public static T Deserialize(string path)
        {
            using (var input = File.OpenRead(path))
                return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(input);
        }

        public static void Serialize(T value, string path)
        {
            // File.Create replaces an existing file at path before serializing.
            using (var output = File.Create(path))
                new System.Xml.Serialization.XmlSerializer(typeof(T)).Serialize(output, value);
        }
    }
}
