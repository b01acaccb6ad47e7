/*
 * Shows an eight-bit device status word as eight LED indicators. A numeric string assigned to
 * Status is parsed as an integer, and bit n sets LEDnState to On or Off. Each LED property raises
 * PropertyChanged only when its value actually changes, which lets the XAML bind to the states.
 * Decoding happens both in the Status setter and in the dependency property callback, because
 * bindings and styles write the dependency property directly and skip the CLR setter. The
 * constructor gives each LED a tooltip taken from the matching device status flag's description.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using HIDDevice.Params;
using static MainApp.LEDControl.LEDControl;

namespace MainApp.LEDControl
{
    /// <summary>
    /// Логика взаимодействия для LEDControlsStatusPI002.xaml
    /// </summary>
    public partial class LEDControlsStatusPI002 : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The empty-string default decodes to 0, so every LED starts Off. The change callback
        /// fires on any change, whether it comes from a binding, a style or a direct SetValue call.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(string), typeof(LEDControlsStatusPI002), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, SetValue));

        /// <summary>
        /// Backing fields for the eight LEDs, indexed by bit position: _led0State is bit 0 (value
        /// 1) and _led7State is bit 7 (value 128).
        /// </summary>
        protected LEDState _led0State;
        protected LEDState _led1State;
        protected LEDState _led2State;
        protected LEDState _led3State;
        protected LEDState _led4State;
        protected LEDState _led5State;
        protected LEDState _led6State;
        protected LEDState _led7State;

        public LEDState LED0State
        {
            get => _led0State;
            set
            {
                // The equality check means a repeated decode of the same status raises no
                // notifications for LEDs that kept their state.
                if (_led0State != value)
                {
                    _led0State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED1State
        {
            get => _led1State;
            set
            {
                if (_led1State != value)
                {
                    _led1State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED2State
        {
            get => _led2State;
            set
            {
                if (_led2State != value)
                {
                    _led2State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED3State
        {
            get => _led3State;
            set
            {
                if (_led3State != value)
                {
                    _led3State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED4State
        {
            get => _led4State;
            set
            {
                if (_led4State != value)
                {
                    _led4State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED5State
        {
            get => _led5State;
            set
            {
                if (_led5State != value)
                {
                    _led5State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED6State
        {
            get => _led6State;
            set
            {
                if (_led6State != value)
                {
                    _led6State = value;
                    RaisePropertyChanged();
                }
            }
        }

        public LEDState LED7State
        {
            get => _led7State;
            set
            {
                if (_led7State != value)
                {
                    _led7State = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string Status
        {
            get => (string)GetValue(StatusProperty);
            set
            {
                // This call resolves to DependencyObject.SetValue(DependencyProperty, object), not
                // to the static callback of the same name. It stores the value, which also runs
                // the change callback when the value differs.
                SetValue(StatusProperty, value);
                // An empty or null string counts as 0, which turns all LEDs off. A non-numeric
                // string makes Convert.ToInt32 throw a FormatException.
                int raw = string.IsNullOrEmpty(value) ? 0 : System.Convert.ToInt32(value);
                // Only the low eight bits are read, so "300" (binary 100101100) lights LED2, LED3
                // and LED5, and "-1" lights all eight through two's complement.
                LED0State = (raw & 1) != 0 ? LEDState.On : LEDState.Off;
                LED1State = (raw & 2) != 0 ? LEDState.On : LEDState.Off;
                LED2State = (raw & 4) != 0 ? LEDState.On : LEDState.Off;
                LED3State = (raw & 8) != 0 ? LEDState.On : LEDState.Off;
                LED4State = (raw & 16) != 0 ? LEDState.On : LEDState.Off;
                LED5State = (raw & 32) != 0 ? LEDState.On : LEDState.Off;
                LED6State = (raw & 64) != 0 ? LEDState.On : LEDState.Off;
                LED7State = (raw & 128) != 0 ? LEDState.On : LEDState.Off;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, for example "LED3State", so the
        /// bindings update the right indicator.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The callback behind StatusProperty repeats the setter's decoding for values that arrive
        /// without passing through the CLR setter.
        /// </summary>
        private static void SetValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LEDControlsStatusPI002 ledControl = (LEDControlsStatusPI002)d;
            // An empty string leaves raw at 0. Otherwise "5" gives raw 5 (binary 101), which sets
            // LED0 and LED2 On and the others Off.
            string value = e.NewValue.ToString();
            int raw = 0;
            if (value != "")
            {
                raw = System.Convert.ToInt32(value);
            }
            ledControl.LED0State = (raw & 1) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED1State = (raw & 2) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED2State = (raw & 4) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED3State = (raw & 8) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED4State = (raw & 16) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED5State = (raw & 32) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED6State = (raw & 64) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED7State = (raw & 128) != 0 ? LEDState.On : LEDState.Off;
        }

        /// <summary>
        /// InitializeComponent has to run first, because led0 to led7 are the named elements that
        /// it creates from the XAML.
        /// </summary>
        public LEDControlsStatusPI002()
        {
            InitializeComponent();
            // Tooltips are assigned from the highest bit down. Each LED's tooltip is the
            // description of the status flag that its bit stands for.
            led7.ToolTip = (Enums.DeviceStatusFlags.Malfuunction.GetDescription());
            led6.ToolTip = (Enums.DeviceStatusFlags.IsCharging.GetDescription());
            led5.ToolTip = (Enums.DeviceStatusFlags.RadioNotConnected.GetDescription());
            led4.ToolTip = (Enums.DeviceStatusFlags.WriteProtect.GetDescription());
            led3.ToolTip = (Enums.DeviceStatusFlags.PressureSaturated.GetDescription());
            led2.ToolTip = (Enums.DeviceStatusFlags.TemperatureSaturated.GetDescription());
            led1.ToolTip = (Enums.DeviceStatusFlags.HumiditySaturated.GetDescription());
            led0.ToolTip = (Enums.DeviceStatusFlags.OK2.GetDescription());
        }
    }
}
