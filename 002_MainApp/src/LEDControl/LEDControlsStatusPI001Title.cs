using System.Windows;
using System.Windows.Controls;

namespace MainApp.LEDControl
{
    /// <summary>
    /// One titled lamp, as the LoRa T/Ti form sets it: TriggerLed lights led0 in the Color given
    /// ("Red", else the On colour), LedTitle is written beside it and the other seven lamps are
    /// hidden.
    /// </summary>
    public partial class LEDControlsStatusPI001
    {
        public static readonly DependencyProperty TriggerLedProperty = DependencyProperty.Register(
            "TriggerLed", typeof(bool), typeof(LEDControlsStatusPI001),
            new FrameworkPropertyMetadata(false, (d, e) => ((LEDControlsStatusPI001)d).Status = (bool)e.NewValue ? 1 : 0));

        public bool TriggerLed
        {
            get { return (bool)GetValue(TriggerLedProperty); }
            set { SetValue(TriggerLedProperty, value); }
        }

        public string LedTitle
        {
            get { return _ledTitle.Text; }
            set
            {
                _ledTitle.Text = value;
                if (_ledTitle.Parent == null)
                {
                    foreach (UIElement led in new UIElement[] { led1, led2, led3, led4, led5, led6, led7 })
                        led.Visibility = Visibility.Collapsed;
                    ((Panel)led0.Parent).Children.Add(_ledTitle);
                }
            }
        }
        private readonly TextBlock _ledTitle = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0) };

        public string Color
        {
            get { return LED0ActiveState == LEDControl.LEDState.Red ? "Red" : "On"; }
            set { LED0ActiveState = value == "Red" ? LEDControl.LEDState.Red : LEDControl.LEDState.On; Status = Status; }
        }
    }
}
