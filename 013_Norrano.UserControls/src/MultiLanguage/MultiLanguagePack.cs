using System.IO;
using System.Xml;

namespace Norrano.MultiLanguage
{
    /// <summary>
    /// The strings of one language pack file, by section (MessageType) and node name:
    /// &lt;Language&gt;&lt;Caption&gt;&lt;WaitAdorner&gt;Loading, please wait...&lt;/WaitAdorner&gt;...
    /// </summary>
    public class MultiLanguagePack
    {
        #region Variables

        private XmlDocument m_document = new XmlDocument();

        #endregion

        /// <summary>
        /// Reads the pack file of the language; a language without one gives an empty pack.
        /// </summary>
        public MultiLanguagePack(string languageCode, string fileName)
        {
            string filePath = new MultiLanguagePath().GetFilePath(languageCode, fileName);

            if (File.Exists(filePath))
            {
                m_document.Load(filePath);
            }
        }

        public MultiLanguagePack(XmlDocument document)
        {
            m_document = document;
        }

        #region Properties

        public XmlDocument Document
        {
            get { return m_document; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The text of the node in the section, or defaultText when the pack has no such node.
        /// </summary>
        public void GetString(MessageType type, string node, string defaultText, out string pText)
        {
            XmlNode textNode = (m_document.DocumentElement == null) ? null : m_document.DocumentElement.SelectSingleNode(type + "/" + node);

            pText = (textNode == null) ? defaultText : textNode.InnerText;
        }

        #endregion
    }
}
