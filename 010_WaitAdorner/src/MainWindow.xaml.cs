/*
 * Shows a localized wait message under a spinner, coloured to the installed skin. On load, the
 * window reads the user's language code, loads that language pack and puts the translated caption
 * in lab_Msg. It then reads the skin colour and maps the same enum value twice: once to a Brush
 * for the label text and once to a Color for the spinner ticks, so both match.
 */
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Norrano.MultiLanguage;
using Norrano.SkinColor;
using Norrano.UserControls;

namespace WaitAdorner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // The language and skin work runs on Loaded, once per window, after
            // InitializeComponent has created lab_Msg and sprocketControl1.
            this.Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            string languageCode = string.Empty;
            string message = string.Empty;

            MultiLanguagePath multilPth = new MultiLanguagePath();
            MultiLanguageResource mulRes = new MultiLanguageResource(this);

            // 언어 정보를 얻어옴.
            multilPth.GetLanguage(out languageCode);

            // 해당 언어팩을 읽어옴
            bool refresh = false;
            // Order matters here: the language code must be fetched before the pack is loaded, and
            // the pack must be loaded before GetString reads the caption from it.
            mulRes.LoadResource(languageCode, refresh);

            // 문자열을 얻어온다
            mulRes.GetString(MessageType.Caption, "WaitAdorner", 
                "Loading, please wait...", out message);
            lab_Msg.Content = message;

            // skin color
            GuiSkinColor skinColor = GuiSkinColor.Normal;
            GuiSkinInfo skinInfo = new GuiSkinInfo();

            skinInfo.GetColor(out skinColor);
            // The same skinColor feeds both helpers, so the label and the spinner always get the
            // same colour.
            lab_Msg.Foreground = RetrieveColorBrush(skinColor);

            sprocketControl1.TickColor = RetrieveColor(skinColor);
        }

        private Brush RetrieveColorBrush(GuiSkinColor skinColor)
        {
            string strcolor = string.Empty;
            Brush brush;

            BrushConverter converter = new BrushConverter();

            // Any enum value not listed falls to the default case, so a colour string is always
            // set.
            switch (skinColor)
            {
                case GuiSkinColor.Amd:
                    strcolor = "#FF7DFF00";       // for AMD
                    break;

                case GuiSkinColor.Intel:
                    strcolor = "#FFFF6400";       // for Intel
                    break;

                case GuiSkinColor.Partners:
                    strcolor = "#FFFF0000";       // for Partners
                    break;

                case GuiSkinColor.Normal:
                default:
                    strcolor = "#FF00A5FF";       // default
                    break;
            }

            // BrushConverter parses "#AARRGGBB" strings. For example, "#FF7DFF00" gives alpha 255,
            // red 0x7D = 125, green 255 and blue 0.
            brush = (Brush)converter.ConvertFrom(strcolor);

            return brush;
        }

        private Color RetrieveColor(GuiSkinColor skinColor)
        {
            byte A = 0;
            byte R = 0;
            byte G = 0;
            byte B = 0;

            // Each byte set equals the hex string for the same case in RetrieveColorBrush, so the
            // spinner colour matches the label brush.
            switch (skinColor)
            {
                case GuiSkinColor.Amd:
                    A = 255; R = 125; G = 255; B = 0;     // for AMD
                    break;

                case GuiSkinColor.Intel:
                    A = 255; R = 255; G = 100; B = 0;     // for Intel
                    break;

                case GuiSkinColor.Partners:
                    A = 255; R = 255; G = 0; B = 0;       // for Partners
                    break;

                case GuiSkinColor.Normal:
                default:
                    A = 255; R = 0; G = 165; B = 255;     // default
                    break;
            }

            return System.Windows.Media.Color.FromArgb(A, R, G, B); 
        }
    }
}
