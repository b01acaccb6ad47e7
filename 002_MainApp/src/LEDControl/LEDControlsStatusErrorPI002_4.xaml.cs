/*
 * Turns an error status word into sixteen indicator states. A decimal string assigned to Status is
 * parsed to an int; each set bit n makes LEDnState Critical and each clear bit makes it OFF. The
 * decode runs in the static SetValue callback, which WPF invokes on every change of the Status
 * dependency property, and again in the CLR Status setter after that setter stores the value. The
 * LEDnState setters raise PropertyChanged by explicit name, and only when the state differs. The
 * constructor attaches ErrorStatusFlags description text as tooltips to eight indicator elements,
 * each named for the bit of its flag.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace MainApp.LEDControl
{
    public partial class LEDControlsStatusErrorPI002_4 : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the sixteen indicator states, where field n follows bit n of the
        /// status word. Each field stays at the enum's zero default until the first decode.
        /// </summary>
        protected LEDControl.LEDState _led0State;
        protected LEDControl.LEDState _led1State;
        protected LEDControl.LEDState _led2State;
        protected LEDControl.LEDState _led3State;
        protected LEDControl.LEDState _led4State;
        protected LEDControl.LEDState _led5State;
        protected LEDControl.LEDState _led6State;
        protected LEDControl.LEDState _led7State;
        protected LEDControl.LEDState _led8State;
        protected LEDControl.LEDState _led9State;
        protected LEDControl.LEDState _led10State;
        protected LEDControl.LEDState _led11State;
        protected LEDControl.LEDState _led12State;
        protected LEDControl.LEDState _led13State;
        protected LEDControl.LEDState _led14State;
        protected LEDControl.LEDState _led15State;
        /// <summary>
        /// The string passed to RaisePropertyChanged must match the property name exactly, because
        /// listeners such as bindings identify the changed property by that string. Renaming a
        /// property without updating its literal stops its updates without any error.
        /// </summary>
        public LEDControl.LEDState LED0State
        {
            get
            {
                return _led0State;
            }
            set
            {
                if (_led0State != value)
                {
                    _led0State = value;
                    RaisePropertyChanged("LED0State");
                }
            }
        }

        /// <summary>
        /// Like every LEDnState setter, this one raises a notification only on a change. Setting
        /// Critical twice in a row therefore notifies once.
        /// </summary>
        public LEDControl.LEDState LED1State
        {
            get
            {
                return _led1State;
            }
            set
            {
                if (_led1State != value)
                {
                    _led1State = value;
                    RaisePropertyChanged("LED1State");
                }
            }
        }

        public LEDControl.LEDState LED2State
        {
            get
            {
                return _led2State;
            }
            set
            {
                if (_led2State != value)
                {
                    _led2State = value;
                    RaisePropertyChanged("LED2State");
                }
            }
        }

        public LEDControl.LEDState LED3State
        {
            get
            {
                return _led3State;
            }
            set
            {
                if (_led3State != value)
                {
                    _led3State = value;
                    RaisePropertyChanged("LED3State");
                }
            }
        }

        public LEDControl.LEDState LED4State
        {
            get
            {
                return _led4State;
            }
            set
            {
                if (_led4State != value)
                {
                    _led4State = value;
                    RaisePropertyChanged("LED4State");
                }
            }
        }

        public LEDControl.LEDState LED5State
        {
            get
            {
                return _led5State;
            }
            set
            {
                if (_led5State != value)
                {
                    _led5State = value;
                    RaisePropertyChanged("LED5State");
                }
            }
        }

        /// <summary>
        /// LED6State follows bit 6 (0x40, which is 64). That is the same single-bit value whose
        /// ErrorStatusFlags description the constructor puts on led6's tooltip.
        /// </summary>
        public LEDControl.LEDState LED6State
        {
            get
            {
                return _led6State;
            }
            set
            {
                if (_led6State != value)
                {
                    _led6State = value;
                    RaisePropertyChanged("LED6State");
                }
            }
        }

        /// <summary>
        /// LED7State follows bit 7 (0x80, which is 128), the value used for led7's tooltip.
        /// </summary>
        public LEDControl.LEDState LED7State
        {
            get
            {
                return _led7State;
            }
            set
            {
                if (_led7State != value)
                {
                    _led7State = value;
                    RaisePropertyChanged("LED7State");
                }
            }
        }

        /// <summary>
        /// LED8State follows bit 8 (0x100, which is 256), the value used for led8's tooltip.
        /// </summary>
        public LEDControl.LEDState LED8State
        {
            get
            {
                return _led8State;
            }
            set
            {
                if (_led8State != value)
                {
                    _led8State = value;
                    RaisePropertyChanged("LED8State");
                }
            }
        }

        /// <summary>
        /// LED9State follows bit 9 (0x200, which is 512), the value used for led9's tooltip.
        /// </summary>
        public LEDControl.LEDState LED9State
        {
            get
            {
                return _led9State;
            }
            set
            {
                if (_led9State != value)
                {
                    _led9State = value;
                    RaisePropertyChanged("LED9State");
                }
            }
        }

        /// <summary>
        /// LED10State follows bit 10 (0x400, which is 1024), the value used for led10's tooltip.
        /// </summary>
        public LEDControl.LEDState LED10State
        {
            get
            {
                return _led10State;
            }
            set
            {
                if (_led10State != value)
                {
                    _led10State = value;
                    RaisePropertyChanged("LED10State");
                }
            }
        }

        public LEDControl.LEDState LED11State
        {
            get
            {
                return _led11State;
            }
            set
            {
                if (_led11State != value)
                {
                    _led11State = value;
                    RaisePropertyChanged("LED11State");
                }
            }
        }

        /// <summary>
        /// LED12State follows bit 12 (0x1000, which is 4096), and LED13State below follows bit 13
        /// (0x2000, which is 8192). Both values are used for tooltips.
        /// </summary>
        public LEDControl.LEDState LED12State
        {
            get
            {
                return _led12State;
            }
            set
            {
                if (_led12State != value)
                {
                    _led12State = value;
                    RaisePropertyChanged("LED12State");
                }
            }
        }

        public LEDControl.LEDState LED13State
        {
            get
            {
                return _led13State;
            }
            set
            {
                if (_led13State != value)
                {
                    _led13State = value;
                    RaisePropertyChanged("LED13State");
                }
            }
        }

        public LEDControl.LEDState LED14State
        {
            get
            {
                return _led14State;
            }
            set
            {
                if (_led14State != value)
                {
                    _led14State = value;
                    RaisePropertyChanged("LED14State");
                }
            }
        }

        /// <summary>
        /// LED15State follows bit 15 (0x8000, which is 32768), the highest bit the decode reads, so
        /// any higher bits in the parsed number are ignored.
        /// </summary>
        public LEDControl.LEDState LED15State
        {
            get
            {
                return _led15State;
            }
            set
            {
                if (_led15State != value)
                {
                    _led15State = value;
                    RaisePropertyChanged("LED15State");
                }
            }
        }

        /// <summary>
        /// Raised from the LEDnState setters so that anything watching this control refreshes the
        /// matching indicator.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checks for subscribers before invoking, so a state change with no handler attached does
        /// nothing. The explicit names passed by the setters take precedence over CallerMemberName.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Change callback for StatusProperty: d is the control whose Status changed and e.NewValue
        /// is the new string. WPF calls it whether the change comes from the Status setter, a
        /// binding or XAML.
        /// </summary>
        private static void SetValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LEDControlsStatusErrorPI002_4 control = (LEDControlsStatusErrorPI002_4)d;
            string text = e.NewValue.ToString();
            int num = 0;
            // Only the exact empty string is turned into 0 and switches every LED OFF.
            // Whitespace-only or non-numeric text makes Convert.ToInt32 throw FormatException, and
            // numbers beyond the int range throw OverflowException.
            if (text != "")
            {
                num = Convert.ToInt32(text);
            }
            // Each LED gets Critical when its bit is set and OFF otherwise. For example, "768" is
            // 512 + 256, so LED9 and LED8 become Critical and the other fourteen become OFF.
            control.LED0State = ((num & 1) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED1State = ((num & 2) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED2State = ((num & 4) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED3State = ((num & 8) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            // From bit 4 on the masks are written in hex: 0x10 is 16 for bit 4, up to 0x8000,
            // which is 32768 for bit 15. The order of the sixteen assignments does not matter,
            // because each reads only num and writes only its own LED.
            control.LED4State = ((num & 0x10) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED5State = ((num & 0x20) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED6State = ((num & 0x40) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED7State = ((num & 0x80) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED8State = ((num & 0x100) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED9State = ((num & 0x200) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED10State = ((num & 0x400) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED11State = ((num & 0x800) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED12State = ((num & 0x1000) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED13State = ((num & 0x2000) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED14State = ((num & 0x4000) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            control.LED15State = ((num & 0x8000) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
        }

        /// <summary>
        /// Registers Status as a string with an empty default and AffectsRender, with the static
        /// SetValue above as its callback. WPF skips the callback when the new string equals the
        /// old one, so resending the same word does not re-decode it.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(string), typeof(LEDControlsStatusErrorPI002_4), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SetValue)));

        /// <summary>
        /// CLR wrapper over StatusProperty. Assigning through this setter runs the callback (inside
        /// SetValue) and then the decode below. Bindings write the dependency property directly and
        /// run only the callback.
        /// </summary>
        public string Status
        {
            get
            {
                return (string)GetValue(StatusProperty);
            }
            set
            {
                SetValue(StatusProperty, value);
                int num = 0;
                // A null value passes this check, and Convert.ToInt32 with a null string returns
                // 0, so every LED goes OFF.
                if (value != "")
                {
                    num = Convert.ToInt32(value);
                }
                // This mapping repeats the callback's, so with the same number each assignment
                // normally finds its state unchanged and raises nothing.
                LED0State = ((num & 1) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED1State = ((num & 2) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED2State = ((num & 4) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED3State = ((num & 8) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED4State = ((num & 0x10) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED5State = ((num & 0x20) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED6State = ((num & 0x40) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED7State = ((num & 0x80) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED8State = ((num & 0x100) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED9State = ((num & 0x200) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED10State = ((num & 0x400) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED11State = ((num & 0x800) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED12State = ((num & 0x1000) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED13State = ((num & 0x2000) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                LED14State = ((num & 0x4000) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
                // After the last line all sixteen LEDnState values reflect bits 0 to 15 of the
                // parsed number. For example, "-1" has every bit set and makes all sixteen
                // Critical.
                LED15State = ((num & 0x8000) != 0) ? LEDControl.LEDState.Critical : LEDControl.LEDState.OFF;
            }
        }

        /// <summary>
        /// Builds the XAML content first and then labels selected indicators. No LED state is set
        /// here, and the empty default never triggers the callback, so all LEDs stay at their zero
        /// default until Status is first given a different value.
        /// </summary>
        public LEDControlsStatusErrorPI002_4()
        {
            InitializeComponent();
            // These assignments need InitializeComponent to have run, because it creates the named
            // led elements. Each single-bit value is cast to ErrorStatusFlags, and that member's
            // description becomes the tooltip. For example, 32768 is bit 15 and labels led15.
            led15.ToolTip = HIDDevice.Params.Enums.GetDescription((HIDDevice.Params.Enums.ErrorStatusFlags)32768);
            led13.ToolTip = HIDDevice.Params.Enums.GetDescription((HIDDevice.Params.Enums.ErrorStatusFlags)8192);
            led12.ToolTip = HIDDevice.Params.Enums.GetDescription((HIDDevice.Params.Enums.ErrorStatusFlags)4096);
            led10.ToolTip = HIDDevice.Params.Enums.GetDescription((HIDDevice.Params.Enums.ErrorStatusFlags)1024);
            // The two lines for led9 (512, bit 9) and led8 (256, bit 8) extend the labelled set,
            // so eight indicators get a description in this control.
            led9.ToolTip = HIDDevice.Params.Enums.GetDescription((HIDDevice.Params.Enums.ErrorStatusFlags)512);
            led8.ToolTip = HIDDevice.Params.Enums.GetDescription((HIDDevice.Params.Enums.ErrorStatusFlags)256);
            led7.ToolTip = HIDDevice.Params.Enums.GetDescription((HIDDevice.Params.Enums.ErrorStatusFlags)128);
            // Only led15, led13, led12, led10, led9, led8, led7 and led6 get a tooltip from this
            // code. The remaining indicators keep whatever the XAML gives them.
            led6.ToolTip = HIDDevice.Params.Enums.GetDescription((HIDDevice.Params.Enums.ErrorStatusFlags)64);
        }
    }
}
