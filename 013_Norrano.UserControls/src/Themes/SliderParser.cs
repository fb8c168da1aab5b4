using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Norrano.Themes
{
    /// <summary>
    /// The parts of a slider drawn with SliderStyleEx (Themes/Sliders.xaml): the track's decrease
    /// side, its background and the thumb, and the colours that mark a changed value (alter) and
    /// the stored one (normal).
    /// </summary>
    public static class SliderParser
    {
        #region Public Methods

        public static RepeatButton GetDecreaseRepeatButton(Slider slider)
        {
            return GetTrack(slider).DecreaseRepeatButton;
        }

        public static Border GetTrackBackground(Slider slider)
        {
            return (Border)slider.Template.FindName("TrackBackground", slider);
        }

        public static Ellipse GetThumbBackground(Slider slider)
        {
            Thumb thumb = GetTrack(slider).Thumb;

            return (Ellipse)thumb.Template.FindName("ThumbBackground", thumb);
        }

        public static Color GetAlterColor()
        {
            return Color.FromRgb(0xFF, 0x64, 0x00);
        }

        public static Color GetNormalColor()
        {
            return Color.FromRgb(0x00, 0xA5, 0xFF);
        }

        #endregion

        #region Private Methods

        private static Track GetTrack(Slider slider)
        {
            return (Track)slider.Template.FindName("PART_Track", slider);
        }

        #endregion
    }
}
