using System;
using System.Globalization;
using System.IO;
using Norrano.SystemManagement;

namespace Norrano.MultiLanguage
{
    /// <summary>
    /// The user's language, the code of the user interface culture (e.g. "en-US"), and where its
    /// language packs lie: Language\&lt;code&gt;\&lt;file&gt; beside the program.
    /// </summary>
    public class MultiLanguagePath
    {
        #region Constants

        public const string STR_DEFAULT_LANGUAGE = "en-US";
        public const string STR_DEFAULT_FILE_NAME = "data.xml";
        private const string STR_LANGUAGE_FOLDER_NAME = "Language";

        #endregion

        #region Variables

        private bool m_bInstalledOnly;

        #endregion

        #region Constructors

        public MultiLanguagePath()
            : this(true)
        {
        }

        /// <summary>
        /// bInstalledOnly: GetLanguage gives the default language when the user's language has no
        /// pack installed.
        /// </summary>
        public MultiLanguagePath(bool bInstalledOnly)
        {
            m_bInstalledOnly = bInstalledOnly;
        }

        #endregion

        #region Public Methods

        public void GetLanguage(out string pLanguageCode)
        {
            pLanguageCode = CultureInfo.CurrentUICulture.Name;
            if (m_bInstalledOnly && !File.Exists(GetFilePath(pLanguageCode, STR_DEFAULT_FILE_NAME)))
            {
                pLanguageCode = STR_DEFAULT_LANGUAGE;
            }
        }

        /// <summary>
        /// Whether the language is written from right to left, such as "ar-SA".
        /// </summary>
        public bool IsFlowDirectionRightToLeft(string languageCode)
        {
            return CultureInfo.GetCultureInfo(languageCode).TextInfo.IsRightToLeft;
        }

        public string GetFilePath(string languageCode, string fileName)
        {
            return Path.Combine(WorkingDirectory.GetCurrentDirectory(true), STR_LANGUAGE_FOLDER_NAME, languageCode, fileName);
        }

        #endregion
    }
}
