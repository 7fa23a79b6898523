/*
 * Static helpers that turn objects into XML strings and back with XmlSerializer. Serializing uses
 * the object's runtime type, and deserializing uses the requested type T.
 */
using System.IO;
using System.Xml.Serialization;

namespace Nop.Plugin.Feed.XMLFeeder
{
    public static class XMLFeederHelper
    {
        public static string Serialize(object o)
        {

            XmlSerializer ser = new XmlSerializer(o.GetType());
            StringWriter writer = new StringWriter();
            ser.Serialize(writer, o);
            return writer.ToString();

        }

        public static T Deserialize<T>(string xml)
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            return (T)ser.Deserialize(new StringReader(xml));
        }
    }
}
