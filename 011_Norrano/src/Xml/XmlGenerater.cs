/*
 * Converts objects to and from XML with XmlSerializer, passing through an XElement for strings and
 * files. A file written by SerializeObjectToXML reads back with SerializeObjectFromXML of the same
 * type.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Norrano.Xml
{
    /// <summary>
    /// Turns objects into XML and back through XmlSerializer, so that an XmlSerializer of the
    /// same type reads what these methods write.
    /// </summary>
    public static class XmlGenerater
    {
        public static XElement ToXElement<T>(T source)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            XDocument document = new XDocument();

            // Mapping an empty prefix to an empty namespace stops the serializer from adding the
            // xsi and xsd declarations to the root.
            namespaces.Add(String.Empty, String.Empty);
            // The writer is disposed before document.Root is read, so the serialized content is
            // complete in the document by then.
            using (XmlWriter writer = document.CreateWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, source, namespaces);
            }

            return document.Root;
        }

        public static T FromXElement<T>(XElement element)
        {
            using (XmlReader reader = element.CreateReader())
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static String ToXmlString<T>(T source)
        {
            return ToXElement<T>(source).ToString();
        }

        public static void SerializeObjectToXML<T>(T source, String filePath)
        {
            ToXElement<T>(source).Save(filePath);
        }

        public static T SerializeObjectFromXML<T>(String filePath)
        {
            return FromXElement<T>(XElement.Load(filePath));
        }
    }
}
