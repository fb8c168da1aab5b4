/*
 * Draws a spinning busy indicator itself, with no template: a DispatcherTimer advances the leading
 * tick index, and each advance redraws the ticks through OnRender. The timer runs only between
 * Loaded and Unloaded, so a control that is not in the visual tree stops redrawing.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Norrano.UserControls
{
    /// <summary>
    /// A busy spinner: ticks on a circle in TickColor, the leading tick solid and the ones behind
    /// it fading, turning one tick on every timer beat while the control is loaded.
    /// </summary>
    public class SprocketControl : FrameworkElement
    {
        #region Constants

        /// <summary>
        /// Twelve ticks at 80 ms each make one full turn in about 960 ms.
        /// </summary>
        private const int VAL_TICK_COUNT = 12;
        private const int VAL_INTERVAL_MILLISECONDS = 80;

        #endregion

        #region Variables

        public static readonly DependencyProperty TickColorProperty = DependencyProperty.Register("TickColor", typeof(Color), typeof(SprocketControl),
            new FrameworkPropertyMetadata(Colors.Gray, FrameworkPropertyMetadataOptions.AffectsRender));

        private DispatcherTimer m_timer;
        private int m_leadingTick = 0;

        #endregion

        public SprocketControl()
        {
            m_timer = new DispatcherTimer();
            m_timer.Interval = TimeSpan.FromMilliseconds(VAL_INTERVAL_MILLISECONDS);
            m_timer.Tick += Timer_Tick;

            this.Loaded += (sender, e) => m_timer.Start();
            this.Unloaded += (sender, e) => m_timer.Stop();
        }

        #region Properties

        public Color TickColor
        {
            get { return (Color)GetValue(TickColorProperty); }
            set { SetValue(TickColorProperty, value); }
        }

        #endregion

        #region Protected Methods

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The ticks fit the smaller side: a 60 by 40 control gets radius 20, pens 20/6 wide,
            // and ticks from 10 to 18 units from the centre.
            double radius = Math.Min(this.ActualWidth, this.ActualHeight) / 2;
            Point centre = new Point(this.ActualWidth / 2, this.ActualHeight / 2);

            for (int i = 0; i < VAL_TICK_COUNT; i++)
            {
                // Tick i sits i steps behind the leading one, measured clockwise from the top
                // because y grows downwards.
                double angle = 2 * Math.PI * (m_leadingTick - i) / VAL_TICK_COUNT;
                Vector direction = new Vector(Math.Sin(angle), -Math.Cos(angle));
                // Alpha falls in integer steps: with A of 255, tick 0 is 255, tick 1 is 233 and
                // tick 11 is 21.
                Color color = Color.FromArgb((byte)(TickColor.A * (VAL_TICK_COUNT - i) / VAL_TICK_COUNT), TickColor.R, TickColor.G, TickColor.B);
                Pen pen = new Pen(new SolidColorBrush(color), radius / 6) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round };

                drawingContext.DrawLine(pen, centre + direction * radius * 0.5, centre + direction * radius * 0.9);
            }
        }

        #endregion

        #region Private Methods

        private void Timer_Tick(object sender, EventArgs e)
        {
            // After 11 the leading tick wraps back to 0; InvalidateVisual then makes OnRender draw
            // the new position.
            m_leadingTick = (m_leadingTick + 1) % VAL_TICK_COUNT;
            InvalidateVisual();
        }

        #endregion
    }
}
