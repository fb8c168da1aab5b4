using System;
using System.IO;
using System.Xml.Linq;
using Norrano.SystemManagement;

namespace Norrano.SkinColor
{
    /// <summary>
    /// The skin colours of the product lines, also named by their colour: blue, green and orange.
    /// </summary>
    public enum GuiSkinColor
    {
        Normal,
        Blue = Normal,
        Amd,
        Green = Amd,
        Intel,
        Orange = Intel,
        Partners
    }

    /// <summary>
    /// The skin that the product was installed with, kept in GuiSkin.xml beside the program:
    /// &lt;GuiSkin Color="Intel"/&gt;.
    /// </summary>
    public class GuiSkinInfo
    {
        #region Constants

        private const string STR_SKIN_FILE_NAME = "GuiSkin.xml";
        private const string STR_COLOR_ATTRIBUTE = "Color";

        #endregion

        #region Public Methods

        /// <summary>
        /// Normal when the file, or a colour that it names, is missing.
        /// </summary>
        public void GetColor(out GuiSkinColor pColor)
        {
            string filePath = Path.Combine(WorkingDirectory.GetCurrentDirectory(true), STR_SKIN_FILE_NAME);

            pColor = GuiSkinColor.Normal;
            if (File.Exists(filePath))
            {
                Enum.TryParse((string)XElement.Load(filePath).Attribute(STR_COLOR_ATTRIBUTE), out pColor);
            }
        }

        #endregion
    }
}
