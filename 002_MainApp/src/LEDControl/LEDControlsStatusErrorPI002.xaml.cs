/*
 * Shows a 16-bit status word as sixteen on/off indicator states. A decimal string arrives through
 * the Status dependency property and is parsed to an int, and bit n of that int sets LEDnState to
 * On or Off. The decode runs in the static property-changed callback, which WPF calls whenever the
 * dependency value changes, including through bindings. It runs again in the CLR Status setter
 * after that setter stores the value. Each LEDnState setter raises PropertyChanged only when its
 * state actually changes, so decoding the same word twice produces no extra notifications.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using static MainApp.LEDControl.LEDControl;

namespace MainApp.LEDControl
{
    /// <summary>
    /// Логика взаимодействия для LEDControlsStatusErrorPI002.xaml
    /// </summary>
    public partial class LEDControlsStatusErrorPI002 : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registers Status as a string with an empty default and AffectsRender, and wires the
        /// static SetValue below as its change callback. WPF invokes the callback only when the
        /// stored string differs from the previous one, so a binding that pushes an unchanged value
        /// does not decode it again.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(string), typeof(LEDControlsStatusErrorPI002), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, SetValue));

        /// <summary>
        /// Backing fields for the sixteen indicator states, where field n holds the state for bit n
        /// of the status word. Each field keeps the enum's zero default until Status is first
        /// assigned.
        /// </summary>
        protected LEDState _led0State;
        protected LEDState _led1State;
        protected LEDState _led2State;
        protected LEDState _led3State;
        protected LEDState _led4State;
        protected LEDState _led5State;
        protected LEDState _led6State;
        protected LEDState _led7State;
        protected LEDState _led8State;
        protected LEDState _led9State;
        protected LEDState _led10State;
        protected LEDState _led11State;
        protected LEDState _led12State;
        protected LEDState _led13State;
        protected LEDState _led14State;
        protected LEDState _led15State;

        /// <summary>
        /// Every LEDnState property compares before it assigns, so PropertyChanged fires only on a
        /// real transition. RaisePropertyChanged is called without an argument, so CallerMemberName
        /// supplies the property name, here "LED0State".
        /// </summary>
        public LEDState LED0State
        {
            get => _led0State;
            set
            {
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
        /// <summary>
        /// LED8State through LED15State carry the upper byte of the status word, which is masks 256
        /// through 32768 in the decode.
        /// </summary>
        public LEDState LED8State
        {
            get => _led8State;
            set
            {
                if (_led8State != value)
                {
                    _led8State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED9State
        {
            get => _led9State;
            set
            {
                if (_led9State != value)
                {
                    _led9State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED10State
        {
            get => _led10State;
            set
            {
                if (_led10State != value)
                {
                    _led10State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED11State
        {
            get => _led11State;
            set
            {
                if (_led11State != value)
                {
                    _led11State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED12State
        {
            get => _led12State;
            set
            {
                if (_led12State != value)
                {
                    _led12State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED13State
        {
            get => _led13State;
            set
            {
                if (_led13State != value)
                {
                    _led13State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED14State
        {
            get => _led14State;
            set
            {
                if (_led14State != value)
                {
                    _led14State = value;
                    RaisePropertyChanged();
                }
            }
        }
        public LEDState LED15State
        {
            get => _led15State;
            set
            {
                if (_led15State != value)
                {
                    _led15State = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// CLR wrapper over StatusProperty. When code assigns Status directly, both the callback
        /// (triggered inside SetValue) and the decode below run. WPF bindings and XAML write the
        /// dependency property directly, so they run only the callback.
        /// </summary>
        public string Status
        {
            get => (string)GetValue(StatusProperty);
            set
            {
                SetValue(StatusProperty, value);
                // Null or empty text decodes as 0 and turns every indicator Off. Text that is not
                // a decimal integer makes Convert.ToInt32 throw FormatException, and a number
                // outside the int range throws OverflowException.
                int raw = string.IsNullOrEmpty(value) ? 0 : System.Convert.ToInt32(value);
                // Mask 1 << n drives LEDnState. For example, "5" is binary 101, so LED0 and LED2
                // turn On and the other fourteen turn Off. Only bits 0 to 15 are read, so "65536"
                // lights nothing, while "-1" has all bits set and lights all sixteen.
                LED0State = (raw & 1) != 0 ? LEDState.On : LEDState.Off;
                LED1State = (raw & 2) != 0 ? LEDState.On : LEDState.Off;
                LED2State = (raw & 4) != 0 ? LEDState.On : LEDState.Off;
                LED3State = (raw & 8) != 0 ? LEDState.On : LEDState.Off;
                LED4State = (raw & 16) != 0 ? LEDState.On : LEDState.Off;
                LED5State = (raw & 32) != 0 ? LEDState.On : LEDState.Off;
                LED6State = (raw & 64) != 0 ? LEDState.On : LEDState.Off;
                LED7State = (raw & 128) != 0 ? LEDState.On : LEDState.Off;
                LED8State = (raw & 256) != 0 ? LEDState.On : LEDState.Off;
                LED9State = (raw & 512) != 0 ? LEDState.On : LEDState.Off;
                LED10State = (raw & 1024) != 0 ? LEDState.On : LEDState.Off;
                LED11State = (raw & 2048) != 0 ? LEDState.On : LEDState.Off;
                LED12State = (raw & 4096) != 0 ? LEDState.On : LEDState.Off;
                LED13State = (raw & 8192) != 0 ? LEDState.On : LEDState.Off;
                LED14State = (raw & 16384) != 0 ? LEDState.On : LEDState.Off;
                // The callback has already applied the same word through SetValue, so these
                // assignments normally find equal values and raise no notifications.
                LED15State = (raw & 32768) != 0 ? LEDState.On : LEDState.Off;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name. The ?. operator reads the delegate once and
        /// skips the call when no handler is attached.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Change callback for StatusProperty: d is the control whose Status changed and e.NewValue
        /// is the new string. It decodes the value with the same bit mapping as the Status setter.
        /// </summary>
        private static void SetValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LEDControlsStatusErrorPI002 ledControl = (LEDControlsStatusErrorPI002)d;
            string value = e.NewValue.ToString();
            int raw = 0;
            // Only the exact empty string is skipped here. Any other text, including
            // whitespace-only text, goes to Convert.ToInt32, which throws FormatException when it
            // cannot parse a decimal integer.
            if (value != "")
            {
                raw = System.Convert.ToInt32(value);
            }
            // Same mapping as in the setter. For example, "2560" is 2048 + 512, so LED11 and LED9
            // turn On and every other LED turns Off.
            ledControl.LED0State = (raw & 1) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED1State = (raw & 2) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED2State = (raw & 4) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED3State = (raw & 8) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED4State = (raw & 16) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED5State = (raw & 32) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED6State = (raw & 64) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED7State = (raw & 128) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED8State = (raw & 256) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED9State = (raw & 512) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED10State = (raw & 1024) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED11State = (raw & 2048) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED12State = (raw & 4096) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED13State = (raw & 8192) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED14State = (raw & 16384) != 0 ? LEDState.On : LEDState.Off;
            ledControl.LED15State = (raw & 32768) != 0 ? LEDState.On : LEDState.Off;
        }

        /// <summary>
        /// InitializeComponent builds the XAML content. No state is set here, and WPF does not run
        /// the callback for the empty default, so each LEDnState keeps its zero default until
        /// Status is first assigned a different value.
        /// </summary>
        public LEDControlsStatusErrorPI002()
        {
            InitializeComponent();
        }
    }
}
