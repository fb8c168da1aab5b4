/*
 * Loads and saves a FanSpeedDataCollection as an XML file. The root element FanSpeedDatas holds
 * one child element per reading, and each element is converted through XmlGenerater. Read replaces
 * the caller's collection contents, Write replaces the whole file and Delete removes it. All three
 * act on FilePath, which the default constructor leaves empty.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;

using Norrano.Xml;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    class FanSpeedDataFile
    {
        private string m_filePath = string.Empty;

        public FanSpeedDataFile()
        {
            m_filePath = string.Empty;
        }

        public FanSpeedDataFile(string filePath)
        {
            m_filePath = filePath;
        }


        public string FilePath
        {
            get
            {
                return m_filePath;
            }
            set
            {
                m_filePath = value;
            }
        }

        /// <summary>
        /// An empty path counts as missing, so Read throws before touching the file system.
        /// FilePath must not be null, because its Length is read directly.
        /// </summary>
        public bool FileExist
        {
            get
            {
                if( FilePath.Length == 0)
                {
                    return false;
                }
                return File.Exists(FilePath);
            }
        }


        /// <summary>
        /// The collection is cleared before parsing, so a load that fails partway leaves it holding
        /// only the elements read so far. Every child of the root is treated as a reading, whatever
        /// its element name.
        /// </summary>
        public void Read(ref FanSpeedDataCollection pFanSpeedDatas)
        {
            if (!FileExist)
            {
                throw new System.IO.FileNotFoundException();
            }

            if (pFanSpeedDatas.Count > 0)
            {
                pFanSpeedDatas.Clear();
            }

            try
            {
                XElement _root = XElement.Load(this.FilePath);

                foreach (XElement _ChildNode in _root.Elements())
                {
                    FanSpeedData _fanSpeedData = XmlGenerater.FromXElement<FanSpeedData>(_ChildNode);
                    pFanSpeedDatas.Add(_fanSpeedData);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The new XML is saved to a temporary file that then replaces any existing file, so an
        /// exception during conversion or saving leaves the earlier file in place. An empty collection still produces a
        /// file with an empty FanSpeedDatas root.
        /// </summary>
        public void Write(ref FanSpeedDataCollection pFanSpeedDatas)
        {
            if (FilePath.Length == 0)
            {
                throw new System.IO.FileNotFoundException();
            }

            try
            {
                XElement _root = new XElement("FanSpeedDatas");
                foreach (FanSpeedData _fanSpeedData in pFanSpeedDatas)
                {
                    XElement _ChildNode = XmlGenerater.ToXElement<FanSpeedData>(_fanSpeedData);
                    _root.Add(_ChildNode);
                }
                string _tempPath = FilePath + ".tmp";
                _root.Save(_tempPath);
                if (File.Exists(FilePath))
                {
                    File.Replace(_tempPath, this.FilePath, null);
                }
                else
                {
                    File.Move(_tempPath, FilePath);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing for an empty path or a file that does not exist.
        /// </summary>
        public void Delete()
        {
            if (FilePath.Length == 0)
            {
                return;
            }

            if (!File.Exists(FilePath))
            {
                return;
            }

            File.Delete(FilePath);
        }
    }
}
