/*
 * Chooses window brushes and logo visuals from the motherboard product type. Each method maps the
 * type to a resource key, looks it up with TryFindResource on the given element, which searches
 * that element's resource chain and the application resources, and applies its own fallback when
 * the lookup fails. The three performance types get a black or cross-pattern background, an accent
 * glow, image title strips and the Aorus-style banner, while Basic and unknown types get the plain
 * white look. Background and title methods return ready brushes; the logo and banner methods wrap
 * a Canvas resource in a VisualBrush and report a fixed size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Norrano.SkinColor;

namespace AutoTune.Themes
{
    internal static class AppColorThemeFinder
    {
        /// <summary>
        /// Resource keys are matched by exact string at run time, so renaming a key here without
        /// renaming its resource sends that lookup to its fallback.
        /// </summary>
        const string STR_RESOURCE_KEY_CROSSLINE = "CrossLineTileImageBrush";
        const string STR_RESOURCE_KEY_CROSSLINE_NARROW = "CrossLineNarrowTileImageBrush";
        const string STR_RESOURCE_KEY_CROSSLINE_NARROW_WIDE = "CrossLineNarrowWideTileImageBrush";
        const string STR_RESOURCE_KEY_APP_LOGO_WINDOW_TITLE = "AppBarTitleEasyTuneSymbolCanvas";
        const string STR_RESOURCE_KEY_APP_AORUS_LOGO_WINDOW_TITLE = "AppBarTitleEasyTuneAorusSymbolCanvas";
        const string STR_RESOURCE_KEY_APP_GAMING_LOGO_WINDOW_TITLE = "AppBarTitleEasyTuneGamingSymbolCanvas";
        const string STR_RESOURCE_KEY_APP_NORRANO_TITLE_SYMBOL = "AppBarTitleNorranoSymbolCanvas";
        const string STR_RESOURCE_KEY_APP_AORUS_TITLE_SYMBOL = "AppBarTitleAorusSymbolCanvas";
        const string STR_RESOURCE_KEY_APP_BANNER = "AutoTuneBannerCanvas";
        const string STR_RESOURCE_KEY_APP_AORUS_BANNER = "AutoTuneAorusBannerCanvas";

        /// <summary>
        /// For performance types the flag picks between the CrossPatternTileImageBrush resource,
        /// falling back to WhiteColorBrush, and a new black brush; every other type gets
        /// WhiteColorBrush. The result is null if the white brush resource is missing as well.
        /// </summary>
        public static Brush FindWindowBackgroundBrush(FrameworkElement windowObject, MotherboardProductTypes newMotherboardProductType, bool bCrossPatternTileImageBrush = false)
        {
            Brush tWindowBackgroundBrush = null;
            switch (newMotherboardProductType)
            {
                case MotherboardProductTypes.Norrano_Performance:
                case MotherboardProductTypes.Norrano_Gaming_Performance:
                case MotherboardProductTypes.Norrano_Aorus_Performance:
                    {
                        if (bCrossPatternTileImageBrush == true)
                        {
                            // A missing key gives null and triggers the fallback, but a resource
                            // under this key that is not a Brush makes the cast throw
                            // InvalidCastException.
                            tWindowBackgroundBrush = (Brush)windowObject.TryFindResource("CrossPatternTileImageBrush");
                            if (tWindowBackgroundBrush == null)
                            {
                                tWindowBackgroundBrush = (Brush)windowObject.TryFindResource("WhiteColorBrush");
                            }
                        }
                        else
                        {
                            // A new brush is built on each call, so no instance is shared between
                            // windows.
                            tWindowBackgroundBrush = new SolidColorBrush(Colors.Black);
                        }
                        break;
                    }
                default:
                    {
                        // Basic and any other type, including an unlisted enum value, land here;
                        // the result is null if WhiteColorBrush is absent.
                        tWindowBackgroundBrush = (Brush)windowObject.TryFindResource("WhiteColorBrush");
                        break;
                    }
            }
            return tWindowBackgroundBrush;
        }

        /// <summary>
        /// Performance types use the AccentColorBrush resource, which is null if it is missing;
        /// other types get a new opaque dark gray with red, green and blue all 48.
        /// </summary>
        public static Brush FindWindowGlowBrush(FrameworkElement windowObject, MotherboardProductTypes newMotherboardProductType, bool bOnlyFindStandard = true)
        {
            Brush tWindowGlowBrush = null;
            switch (newMotherboardProductType)
            {
                case MotherboardProductTypes.Norrano_Performance:
                case MotherboardProductTypes.Norrano_Gaming_Performance:
                case MotherboardProductTypes.Norrano_Aorus_Performance:
                    {
                        tWindowGlowBrush = (Brush)windowObject.TryFindResource("AccentColorBrush");
                        break;
                    }
                default:
                    {
                        tWindowGlowBrush = new SolidColorBrush(Color.FromArgb(255, 48, 48, 48));
                        break;
                    }
            }
            return tWindowGlowBrush;
        }

        /// <summary>
        /// Only performance types look up LeftSideTileImageBrush; Basic and unknown types, as well
        /// as a missing resource, get a new transparent brush, so this method never returns null.
        /// </summary>
        public static Brush FindLeftBackgroundWindowTitleBrush(FrameworkElement windowObject, MotherboardProductTypes newMotherboardProductType)
        {
            String tFindResourceKeyName = String.Empty;
            Brush tTitleBrush = null;
            switch (newMotherboardProductType)
            {
                case MotherboardProductTypes.Norrano_Basic:
                    {
                        tFindResourceKeyName = String.Empty;
                        break;
                    }
                case MotherboardProductTypes.Norrano_Performance:
                case MotherboardProductTypes.Norrano_Gaming_Performance:
                case MotherboardProductTypes.Norrano_Aorus_Performance:
                    {
                        tFindResourceKeyName = "LeftSideTileImageBrush";
                        break;
                    }
                default:
                    tFindResourceKeyName = String.Empty;
                    break;
            }
            if (!string.IsNullOrEmpty(tFindResourceKeyName) && !string.IsNullOrWhiteSpace(tFindResourceKeyName))
            {
                // Cast to ImageBrush rather than Brush, so any other kind of brush stored under
                // this key makes the cast throw.
                tTitleBrush = (ImageBrush)windowObject.TryFindResource(tFindResourceKeyName);
                if (tTitleBrush == null)
                {
                    // Unlike the window background, a missing resource ends as transparent rather
                    // than null.
                    tTitleBrush = new SolidColorBrush(Colors.Transparent);
                }
            }
            else
            {
                tTitleBrush = new SolidColorBrush(Colors.Transparent);
            }
            return tTitleBrush;
        }

        /// <summary>
        /// Same pattern as the left strip but with the cross-line tile; the result is never null.
        /// </summary>
        public static Brush FindRightBackgroundWindowTitleBrush(FrameworkElement windowObject, MotherboardProductTypes newMotherboardProductType)
        {
            String tFindResourceKeyName = String.Empty;
            Brush tTitleBrush = null;
            switch (newMotherboardProductType)
            {
                case MotherboardProductTypes.Norrano_Basic:
                    {
                        tFindResourceKeyName = String.Empty;
                        break;
                    }
                case MotherboardProductTypes.Norrano_Performance:
                case MotherboardProductTypes.Norrano_Gaming_Performance:
                case MotherboardProductTypes.Norrano_Aorus_Performance:
                    {
                        tFindResourceKeyName = STR_RESOURCE_KEY_CROSSLINE;
                        break;
                    }
                default:
                    tFindResourceKeyName = String.Empty;
                    break;
            }
            if (!string.IsNullOrEmpty(tFindResourceKeyName) && !string.IsNullOrWhiteSpace(tFindResourceKeyName))
            {
                tTitleBrush = (Brush)windowObject.TryFindResource(tFindResourceKeyName);
                if (tTitleBrush == null)
                {
                    tTitleBrush = new SolidColorBrush(Colors.Transparent);
                }
            }
            else
            {
                tTitleBrush = new SolidColorBrush(Colors.Transparent);
            }
            return tTitleBrush;
        }

        /// <summary>
        /// Same as the right strip but with the narrow-wide cross-line key; Basic and unknown types
        /// stay transparent.
        /// </summary>
        public static Brush FindRightNarrowBackgroundWindowTitleBrush(FrameworkElement windowObject, MotherboardProductTypes newMotherboardProductType)
        {
            String tFindResourceKeyName = String.Empty;
            Brush tTitleBrush = null;
            switch (newMotherboardProductType)
            {
                case MotherboardProductTypes.Norrano_Basic:
                    {
                        tFindResourceKeyName = String.Empty;
                        break;
                    }
                case MotherboardProductTypes.Norrano_Performance:
                case MotherboardProductTypes.Norrano_Gaming_Performance:
                case MotherboardProductTypes.Norrano_Aorus_Performance:
                    {
                        tFindResourceKeyName = STR_RESOURCE_KEY_CROSSLINE_NARROW_WIDE;
                        break;
                    }
                default:
                    tFindResourceKeyName = String.Empty;
                    break;
            }
            if (!string.IsNullOrEmpty(tFindResourceKeyName) && !string.IsNullOrWhiteSpace(tFindResourceKeyName))
            {
                tTitleBrush = (Brush)windowObject.TryFindResource(tFindResourceKeyName);
                if (tTitleBrush == null)
                {
                    tTitleBrush = new SolidColorBrush(Colors.Transparent);
                }
            }
            else
            {
                tTitleBrush = new SolidColorBrush(Colors.Transparent);
            }
            return tTitleBrush;
        }

        /// <summary>
        /// Aorus maps to the Aorus logo, Gaming and plain Performance to the gaming logo, and Basic
        /// and unknown types to the plain logo. The size starts at 405 by 42; when the canvas
        /// resource is missing, the method returns null and both sizes are 0, so callers can test
        /// either one.
        /// </summary>
        public static VisualBrush FindAppLogoWindowTitleBrush(FrameworkElement windowObject, MotherboardProductTypes newMotherboardProductType, out double pBrushWidth, out double pBrushHeight)
        {
            String tFindResourceKeyName = String.Empty;
            Canvas tVisualCanvas = null;
            VisualBrush tTitleBrush = null;
            pBrushWidth = 405.0;
            pBrushHeight = 42.0;

            switch (newMotherboardProductType)
            {
                case MotherboardProductTypes.Norrano_Aorus_Performance:
                    tFindResourceKeyName = STR_RESOURCE_KEY_APP_AORUS_LOGO_WINDOW_TITLE;
                    break;
                case MotherboardProductTypes.Norrano_Gaming_Performance:
                case MotherboardProductTypes.Norrano_Performance:
                    tFindResourceKeyName = STR_RESOURCE_KEY_APP_GAMING_LOGO_WINDOW_TITLE;
                    break;
                case MotherboardProductTypes.Norrano_Basic:
                default:
                    tFindResourceKeyName = STR_RESOURCE_KEY_APP_LOGO_WINDOW_TITLE;
                    break;
            }

            // A missing key gives null and takes the early return; a resource under this key that
            // is not a Canvas makes the cast throw.
            tVisualCanvas = (Canvas)windowObject.TryFindResource(tFindResourceKeyName);
            if (tVisualCanvas == null)
            {
                pBrushWidth = 0.0;
                pBrushHeight = 0.0;
                return tTitleBrush;
            }

            // Stretch.None draws the canvas at its own size instead of scaling it to the painted
            // area; the reported width and height are fixed per method, not measured from the
            // canvas.
            tTitleBrush = new VisualBrush();
            tTitleBrush.Visual = tVisualCanvas;
            tTitleBrush.Stretch = Stretch.None;
            return tTitleBrush;
        }

        /// <summary>
        /// Only Aorus gets its own company symbol, and every other type, including unknown values,
        /// uses the Norrano symbol; sizes are 160 by 44, or 0 with a null brush when the canvas is
        /// missing.
        /// </summary>
        public static VisualBrush FindCompanyLogoWindowTitleBrush(FrameworkElement windowObject, MotherboardProductTypes newMotherboardProductType, out double pBrushWidth, out double pBrushHeight)
        {
            String tFindResourceKeyName = String.Empty;
            Canvas tVisualCanvas = null;
            VisualBrush tTitleBrush = null;
            pBrushWidth = 160.0;
            pBrushHeight = 44.0;

            switch (newMotherboardProductType)
            {
                case MotherboardProductTypes.Norrano_Aorus_Performance:
                    tFindResourceKeyName = STR_RESOURCE_KEY_APP_AORUS_TITLE_SYMBOL;
                    break;
                case MotherboardProductTypes.Norrano_Gaming_Performance:
                case MotherboardProductTypes.Norrano_Performance:
                case MotherboardProductTypes.Norrano_Basic:
                default:
                    tFindResourceKeyName = STR_RESOURCE_KEY_APP_NORRANO_TITLE_SYMBOL;
                    break;
            }

            tVisualCanvas = (Canvas)windowObject.TryFindResource(tFindResourceKeyName);
            if (tVisualCanvas == null)
            {
                pBrushWidth = 0.0;
                pBrushHeight = 0.0;
                return tTitleBrush;
            }

            tTitleBrush = new VisualBrush();
            tTitleBrush.Visual = tVisualCanvas;
            tTitleBrush.Stretch = Stretch.None;
            return tTitleBrush;
        }

        /// <summary>
        /// All three performance types share the Aorus banner, while Basic and unknown types get
        /// the plain banner; sizes are 512 by 65, or 0 with a null brush when the canvas is
        /// missing.
        /// </summary>
        public static VisualBrush FindAppBannerBrush(FrameworkElement windowObject, MotherboardProductTypes newMotherboardProductType, out double pBrushWidth, out double pBrushHeight)
        {
            String tFindResourceKeyName = String.Empty;
            Canvas tVisualCanvas = null;
            VisualBrush tTitleBrush = null;
            pBrushWidth = 512.0;
            pBrushHeight = 65.0;

            switch (newMotherboardProductType)
            {
                case MotherboardProductTypes.Norrano_Performance:
                case MotherboardProductTypes.Norrano_Gaming_Performance:
                case MotherboardProductTypes.Norrano_Aorus_Performance:
                    tFindResourceKeyName = STR_RESOURCE_KEY_APP_AORUS_BANNER;
                    break;
                case MotherboardProductTypes.Norrano_Basic:
                default:
                    tFindResourceKeyName = STR_RESOURCE_KEY_APP_BANNER;
                    break;
            }

            tVisualCanvas = (Canvas)windowObject.TryFindResource(tFindResourceKeyName);
            if (tVisualCanvas == null)
            {
                pBrushWidth = 0.0;
                pBrushHeight = 0.0;
                return tTitleBrush;
            }

            tTitleBrush = new VisualBrush();
            tTitleBrush.Visual = tVisualCanvas;
            tTitleBrush.Stretch = Stretch.None;
            return tTitleBrush;
        }
    }
}
