/*
 * Checks two shared helpers. XmlGenerater's file route and XElement route must both produce XML
 * that reads back to the same object. RegistryKeyHandle must keep a full 32-bit DWORD and leave
 * the caller's value untouched when the named value is missing.
 */
using System.IO;
using System.Xml.Serialization;

using Microsoft.Win32;
using Xunit;

using Norrano.WinRegistry;
using Norrano.Xml;

namespace Tests.Foundation
{
    public class FoundationTests
    {
        /// <summary>
        /// Public type with public read/write properties and a parameterless constructor, as
        /// XmlSerializer needs in order to read and write it.
        /// </summary>
        public class Sample
        {
            public string Title { get; set; }
            public uint Value { get; set; }
        }

        [Fact]
        public void XmlGeneraterWritesWhatXmlSerializerReadsBack()
        {
            string path = Path.GetTempFileName();
            Sample sample = new Sample { Title = "CPU Vcore", Value = 1200 };

            XmlGenerater.SerializeObjectToXML(sample, path);
            Sample fromFile;
            using (FileStream stream = File.OpenRead(path))
            {
                // Reading the file with a plain XmlSerializer shows that the written XML follows
                // the standard serializer's layout.
                fromFile = (Sample)new XmlSerializer(typeof(Sample)).Deserialize(stream);
            }
            Sample fromElement = XmlGenerater.FromXElement<Sample>(XmlGenerater.ToXElement(sample));

            Assert.Equal(new[] { "CPU Vcore", "CPU Vcore" }, new[] { fromFile.Title, fromElement.Title });
            Assert.Equal(new[] { 1200u, 1200u }, new[] { fromFile.Value, fromElement.Value });
        }

        [Fact]
        public void RegistryDwordKeepsAllBitsAndAMissingValueKeepsTheDefault()
        {
            const string subkey = @"SOFTWARE\NORRANO\EasyTune";
            RegistryKeyHandle registry = new RegistryKeyHandle();
            uint missing = 7;
            uint read = 0;

            TestMachine.ClearRegistry();
            // Signature is absent after clearing, so the ref value 7 is expected to come back
            // unchanged.
            registry.ReadDwordValue(RegistryHive.LocalMachine, subkey, "Signature", ref missing);
            // 0xFFFFFFFE has its top bit set, so it would turn negative if read as a signed int;
            // reading back the exact value shows that every bit survives.
            registry.WriteDwordValue(RegistryHive.LocalMachine, subkey, "Signature", 0xFFFFFFFE);
            registry.ReadDwordValue(RegistryHive.LocalMachine, subkey, "Signature", ref read);

            Assert.Equal(7u, missing);
            Assert.Equal(0xFFFFFFFEu, read);
        }
    }
}
