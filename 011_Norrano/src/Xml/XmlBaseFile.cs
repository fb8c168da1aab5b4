using System;
using System.IO;

namespace Norrano.Xml
{
    /// <summary>
    /// The base of the classes that keep their data in one XML file.
    /// </summary>
    public class XmlBaseFile
    {
        public String FilePath { get; set; }

        public Boolean Exists
        {
            get { return File.Exists(this.FilePath); }
        }

        public void Delete()
        {
            File.Delete(this.FilePath);
        }
    }
}
