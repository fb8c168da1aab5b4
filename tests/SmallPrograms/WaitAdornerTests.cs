/*
 * Writes a temporary German language pack under the program's Language folder and checks the
 * WaitAdorner caption lookup in three cases: a pack for the culture, no pack for the culture, and
 * a pack without the node. Caption sets the UI culture, asks MultiLanguagePath for the language
 * code and reads the caption through MultiLanguagePack, with the default text as the fallback.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

using Norrano.MultiLanguage;

namespace Tests.SmallPrograms
{
    public class WaitAdornerTests
    {
        private const string STR_DEFAULT_CAPTION = "Loading, please wait...";

        /// <summary>
        /// The caption as WaitAdorner's Loaded handler looks it up, for the user interface culture.
        /// </summary>
        private static string Caption(string culture, out string pLanguageCode)
        {
            string caption = string.Empty;

            // GetLanguage runs after the culture is set, and the assertions show that the returned
            // code follows that culture: de-DE stays de-DE and fr-FR falls back to en-US.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            new MultiLanguagePath().GetLanguage(out pLanguageCode);
            new MultiLanguagePack(pLanguageCode, MultiLanguagePath.STR_DEFAULT_FILE_NAME).GetString(MessageType.Caption, "WaitAdorner", STR_DEFAULT_CAPTION, out caption);
            return caption;
        }

        [Fact]
        public void CaptionComesFromThePackOfTheLanguageElseTheDefaultText()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", "de-DE");
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            string languageCode = string.Empty;

            Directory.CreateDirectory(folder);
            // The pack is expected to be found under the name data.xml, which Caption reaches
            // through MultiLanguagePath.STR_DEFAULT_FILE_NAME.
            File.WriteAllText(Path.Combine(folder, "data.xml"), "<Language><Caption><WaitAdorner>Bitte warten...</WaitAdorner></Caption></Language>");
            try
            {
                Assert.Equal("Bitte warten...", Caption("de-DE", out languageCode));

                // No pack of its own: the English pack is read.
                Assert.Equal(STR_DEFAULT_CAPTION, Caption("fr-FR", out languageCode));
                Assert.Equal("en-US", languageCode);

                // A pack without the node gives the default text.
                File.WriteAllText(Path.Combine(folder, "data.xml"), "<Language><Caption/></Language>");
                Assert.Equal(STR_DEFAULT_CAPTION, Caption("de-DE", out languageCode));
                Assert.Equal("de-DE", languageCode);
            }
            finally
            {
                // Restoring the culture and deleting the folder in finally means a failed
                // assertion cannot leave the thread on German or leave the pack behind for later
                // tests.
                Thread.CurrentThread.CurrentUICulture = culture;
                Directory.Delete(folder, true);
            }
        }
    }
}
