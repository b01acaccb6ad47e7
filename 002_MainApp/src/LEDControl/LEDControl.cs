/*
 * Draws one round status lamp whose colour follows State. Setting State triggers two things: a
 * re-render, through AffectsRender, which picks the fill in OnRender, and OnStateChanged, which
 * starts or stops the blinking opacity animation. The two paths are independent, so Critical both
 * draws red and blinks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MainApp.LEDControl
{
    /// <summary>
    /// Одна лампа строки состояния: серая (Off), зелёная (On), красная (Red, Error) или мигающая
    /// красная (Critical). The status rows bind State to their LEDnState properties.
    /// </summary>
    public class LEDControl : Control
    {
        /// <summary>
        /// OFF is an alias of Off with the same value 0, so On..Critical are 1..4 and both
        /// spellings compare equal.
        /// </summary>
        public enum LEDState
        {
            Off = 0,
            OFF = Off,
            On,
            Red,
            Error,
            Critical
        }

        /// <summary>
        /// The default is Off, so a new lamp draws grey and does not blink.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(LEDState), typeof(LEDControl),
                new FrameworkPropertyMetadata(LEDState.Off, FrameworkPropertyMetadataOptions.AffectsRender, OnStateChanged));

        public LEDState State
        {
            get { return (LEDState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public LEDControl()
        {
            // The default size is 14x14; a style or a local value set in XAML can replace it.
            Width = 14;
            Height = 14;
            Margin = new Thickness(2);
        }

        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LEDControl led = (LEDControl)d;
            if ((LEDState)e.NewValue == LEDState.Critical)
            {
                // For Critical, opacity fades from 1 to 0.2 in 0.5 s, then back, without end.
                led.BeginAnimation(OpacityProperty, new DoubleAnimation(1, 0.2, TimeSpan.FromSeconds(0.5)) { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever });
            }
            else
            {
                // Passing null removes the running animation, so opacity returns to its base value
                // when leaving Critical.
                led.BeginAnimation(OpacityProperty, null);
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            Brush fill;
            switch (State)
            {
                case LEDState.On: fill = Brushes.LimeGreen; break;
                // Red, Error and Critical share the same fill; only Critical differs, by blinking.
                case LEDState.Red:
                case LEDState.Error:
                case LEDState.Critical: fill = Brushes.Red; break;
                default: fill = Brushes.LightGray; break;
            }
            // The radius is cut by half the 1-px pen width so the outline stays inside the
            // control. For example, a 14x14 lamp gets r = 7 and an ellipse of radius 6.5 centred
            // at (7, 7).
            double r = Math.Min(ActualWidth, ActualHeight) / 2;
            dc.DrawEllipse(fill, new Pen(Brushes.DimGray, 1), new Point(ActualWidth / 2, ActualHeight / 2), r - 0.5, r - 0.5);
        }
    }
}
