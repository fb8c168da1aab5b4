/*
 * Carries the mainboard model and BIOS version strings as a plain settable object. It converts
 * that object to XML text and back through XmlGenerater, parsing incoming text into an XElement
 * first.
 */
using Norrano.Xml;
using System;
using System.Xml.Linq;

namespace Norrano.EnvironemntControl.Mainboard
{
    public class MotherboardInfo
    {
        //==================================================================================================================
        //  Interface Function Definition
        //==================================================================================================================
        public MotherboardInfo()
        {
        }

        public String Model
        {
            get;
            set;
        }

        public String BiosVersion
        {
            get;
            set;
        }
    }

    public static class MotherboardInfoConverter
    {
        //==================================================================================================================
        //  Function Name   : ToXml
        //  Description     : Convert object to XML text.
        //  Date            : 2014/5/15
        //  Parameters      : information          [in]    :   Motherboard information.
        //                    pXmlText             [out]   :   XML text.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public static void ToXml(MotherboardInfo information, ref String pXmlText)
        {
            // The output is cleared first, so a null object yields empty text instead of the
            // caller's previous string.
            pXmlText = String.Empty;
            if (information == null)
                return;

            try
            {
                pXmlText = XmlGenerater.ToXmlString<MotherboardInfo>(information);
            }
            catch (Exception)
            {
                throw;
            }
        }

        //==================================================================================================================
        //  Function Name   : ToObject
        //  Description     : Convert XML text to object.
        //  Date            : 2014/5/15
        //  Parameters      : xmlText              [in]    :   XML text.
        //                    pInformation         [out]   :   Motherboard information.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public static void ToObject(String xmlText, ref MotherboardInfo pInformation)
        {
            // Empty text returns without assigning, which leaves the caller's object unchanged.
            // Malformed XML makes XElement.Parse throw an XmlException, which is rethrown.
            if (xmlText.Length == 0)
                return;

            try
            {
                XElement element = XElement.Parse(xmlText);
                pInformation = XmlGenerater.FromXElement<MotherboardInfo>(element);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
