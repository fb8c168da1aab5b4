using System.Windows.Media;

namespace Norrano.SkinColor
{
    /// <summary>
    /// Turns an accent colour into the colours that the skinned controls paint with.
    /// </summary>
    public static class GuiSkinInfoConverter
    {
        /// <summary>
        /// Gets the accent colour itself.
        /// </summary>
        /// <param name="accentColor">The accent colour.</param>
        /// <param name="alpha">The opacity, 0 to 255.</param>
        public static Color ToColor(GuiAccentColors accentColor, byte alpha)
        {
            switch (accentColor)
            {
                case GuiAccentColors.Blue:
                default:
                    return Color.FromArgb(alpha, 0, 165, 255);
            }
        }

        /// <summary>
        /// Gets the darker shade of the accent colour that the menu borders use.
        /// </summary>
        /// <param name="accentColor">The accent colour.</param>
        /// <param name="alpha">The opacity, 0 to 255.</param>
        public static Color ToMenuBorderColor(GuiAccentColors accentColor, byte alpha)
        {
            switch (accentColor)
            {
                case GuiAccentColors.Blue:
                default:
                    return Color.FromArgb(alpha, 0, 100, 160);
            }
        }
    }
}
