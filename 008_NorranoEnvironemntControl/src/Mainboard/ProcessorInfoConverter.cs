/*
 * Converts a ProcessorInfo to XML text with XmlGenerater and parses such text back into a
 * ProcessorInfo. Both results come back through ref parameters, and any exception reaches the
 * caller.
 */
using System;
using System.Xml;
using System.Xml.Linq;

using Norrano.Xml;

namespace Norrano.EnvironemntControl.Mainboard
{
    public static class ProcessorInfoConverter
    {
        public static void ToXml(ProcessorInfo information, ref String pXmlText)
        {
            // The output is cleared first, so a null input returns an empty string rather than the
            // caller's previous text.
            pXmlText = String.Empty;
            if (null == information)
            {
                return;
            }

            try
            {
                pXmlText = Norrano.Xml.XmlGenerater.ToXmlString<ProcessorInfo>(information);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static void ToObject(String xmlText, ref ProcessorInfo pinformation)
        {
            // Empty text leaves pinformation untouched; malformed XML throws from XElement.Parse.
            if (xmlText.Length == 0)
            {
                return;
            }

            try
            {
                XElement xElement = XElement.Parse(xmlText);
                pinformation = Norrano.Xml.XmlGenerater.FromXElement<ProcessorInfo>(xElement);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
