/*
 * Stand-ins for the vendor's EasyTable and EasySmartFan COM components. The SMI table file is
 * EasySetupTable.xml beside the state file; UpdateFile writes the state's tuning items into it.
 * The language pack support and the board's fan group number are Board attributes (DeviceState).
 */
using System;
using System.IO;
using System.Xml.Linq;

using Norrano.NativeStructure;

namespace Norrano.EasyFunctions
{
    public class EasyTableComWrapper
    {
        private const String STR_TABLE_FILE_NAME = "EasySetupTable.xml";

        public String FilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DeviceState.FilePath)), STR_TABLE_FILE_NAME); }
        }

        public Boolean FileExists
        {
            get { return File.Exists(FilePath); }
        }

        public void UpdateFile()
        {
            new XElement("EasySetupTable", DeviceState.Root.Elements("Item")).Save(FilePath);
        }

        public Boolean IsLanguagePackSupported()
        {
            XElement board = DeviceState.Element("Board", false);
            return board != null && ((Boolean?)board.Attribute("LanguagePack") ?? false);
        }
    }

    public class EasySmartFanComWrapper
    {
        /// <summary>
        /// The board's health group number; 0 when the board has none.
        /// </summary>
        public void GetGroupNumber(out UInt32 pGroupNumber)
        {
            pGroupNumber = (UInt32)DeviceState.Number(DeviceState.Element("Board", false), "Group");
        }
    }
}
