using System;
using Norrano.SkinColor;

namespace EasyTune.Themes.Buttons.AppFuncButtons
{
    /// <summary>
    /// Finds the style of each app function button for a motherboard product type.
    /// </summary>
    public static class AppFuncButtonConverter
    {
        /// <summary>
        /// Gets the resource key of the style of an app function button.
        /// </summary>
        /// <param name="appFeature">The feature that the button opens.</param>
        /// <param name="motherboardProductType">The product type that decides the look.</param>
        /// <returns>The key, or an empty string for an unknown feature.</returns>
        public static string GetResourceKeyword(AppFeatures appFeature, MotherboardProductTypes motherboardProductType)
        {
            string strSkin = String.Empty;

            if (appFeature == AppFeatures.Unknown)
            {
                return String.Empty;
            }

            switch (motherboardProductType)
            {
                case MotherboardProductTypes.IsSelteviaUnit:
                case MotherboardProductTypes.IsXLiteUnit:
                case MotherboardProductTypes.IsGamingUnit:
                    strSkin = "Gaming";
                    break;
                default:
                    strSkin = "Standard";
                    break;
            }

            return String.Format("{0}{1}AppFuncButtonStyle", appFeature, strSkin);
        }
    }
}
