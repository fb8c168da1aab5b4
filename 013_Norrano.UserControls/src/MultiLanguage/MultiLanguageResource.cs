using System.Windows;
using System.Windows.Data;
using System.Xml;

namespace Norrano.MultiLanguage
{
    /// <summary>
    /// A language pack as a resource of a window: the XmlDataProvider under the resource key holds
    /// the pack, for the window's bindings (XPath "EasyTune/...") and for GetString.
    /// </summary>
    public class MultiLanguageResource
    {
        #region Constants

        private const string STR_DEFAULT_RESOURCE_KEY = "_xmlLanguage";

        #endregion

        #region Variables

        private FrameworkElement m_element;
        private string m_resourceKey;
        private string m_fileName;
        private MultiLanguagePack m_pack = new MultiLanguagePack(new XmlDocument());

        #endregion

        #region Constructors

        /// <summary>
        /// LoadResource loads the pack.
        /// </summary>
        public MultiLanguageResource(FrameworkElement element)
        {
            m_element = element;
            m_resourceKey = STR_DEFAULT_RESOURCE_KEY;
            m_fileName = MultiLanguagePath.STR_DEFAULT_FILE_NAME;
        }

        /// <summary>
        /// Loads the pack file of the user's language at once.
        /// </summary>
        public MultiLanguageResource(FrameworkElement element, string resourceKey, string fileName)
        {
            string languageCode = string.Empty;

            m_element = element;
            m_resourceKey = resourceKey;
            m_fileName = fileName;

            new MultiLanguagePath().GetLanguage(out languageCode);
            LoadResource(languageCode, false);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Puts the language's pack into the element's provider; a pack the provider already holds
        /// is kept unless refresh is set.
        /// </summary>
        public void LoadResource(string languageCode, bool refresh)
        {
            XmlDataProvider provider = m_element.TryFindResource(m_resourceKey) as XmlDataProvider;

            if (provider == null)
            {
                provider = new XmlDataProvider();
                m_element.Resources[m_resourceKey] = provider;
            }

            if (provider.Document == null || refresh)
            {
                provider.Document = new MultiLanguagePack(languageCode, m_fileName).Document;
            }

            m_pack = new MultiLanguagePack(provider.Document);
        }

        /// <summary>
        /// The text of the node in the section, or defaultText when the pack has none.
        /// </summary>
        public void GetString(MessageType type, string node, string defaultText, out string pText)
        {
            m_pack.GetString(type, node, defaultText, out pText);
        }

        public void GetString(MessageType type, string node, out string pText)
        {
            GetString(type, node, string.Empty, out pText);
        }

        #endregion
    }
}
