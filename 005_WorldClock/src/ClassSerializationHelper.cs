/*
 * Converts a T to an XML string with XmlSerializer and back, so T must be a type XmlSerializer can
 * handle, such as a public class with a parameterless constructor; XML that doesn't describe a T
 * makes Deserialize throw.
 */
using System.IO;
using System.Xml.Serialization;

namespace ClassSerializationHelper
{
    /// <summary>
    /// Turns an object into an XML string and back.
    /// </summary>
    public static class ClassSerializationHelper<T>
    {
        public static string Serialize(T obj)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T Deserialize(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
