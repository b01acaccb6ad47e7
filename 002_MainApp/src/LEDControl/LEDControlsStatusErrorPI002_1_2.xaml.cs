/*
 * Shows a device error and status word as sixteen On/Off indicator states. A numeric string
 * assigned to Status, through the dependency property or the CLR setter, is parsed to an int. Each
 * of sixteen ErrorStatusFlags values is tested against it to set one LEDnState property On or Off.
 * Each LEDnState setter raises PropertyChanged only on a real change. The constructor must call
 * InitializeComponent before it attaches tooltips to led0 to led15; LEDs 7, 8, 9, 11 and 14
 * receive none.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using HIDDevice.Params;
using LEDState = MainApp.LEDControl.LEDControl.LEDState;
using ErrorStatusFlags = HIDDevice.Params.Enums.ErrorStatusFlags;

namespace MainApp.LEDControl
{
    /// <summary>
    /// Interaction logic for LEDControlsStatusErrorPI002_1_2.xaml
    /// </summary>
    public partial class LEDControlsStatusErrorPI002_1_2 : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registers Status as a string dependency property with an empty default and SetValue
        /// below as its change callback. Values set by bindings, styles or XAML skip the CLR Status
        /// setter, so this callback is what updates the LEDs for them. It does not run for the
        /// default value itself.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(String), typeof(LEDControlsStatusErrorPI002_1_2), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, SetValue));

        /// <summary>
        /// Backing state for LED0State to LED15State. All start Off, which matches an empty or "0"
        /// status. Direct writes to these fields raise no PropertyChanged; use the properties.
        /// </summary>
        protected LEDState _led0State = LEDState.Off;
        protected LEDState _led1State = LEDState.Off;
        protected LEDState _led2State = LEDState.Off;
        protected LEDState _led3State = LEDState.Off;
        protected LEDState _led4State = LEDState.Off;
        protected LEDState _led5State = LEDState.Off;
        protected LEDState _led6State = LEDState.Off;
        protected LEDState _led7State = LEDState.Off;
        protected LEDState _led8State = LEDState.Off;
        protected LEDState _led9State = LEDState.Off;
        protected LEDState _led10State = LEDState.Off;
        protected LEDState _led11State = LEDState.Off;
        protected LEDState _led12State = LEDState.Off;
        protected LEDState _led13State = LEDState.Off;
        protected LEDState _led14State = LEDState.Off;
        protected LEDState _led15State = LEDState.Off;

        public LEDControlsStatusErrorPI002_1_2()
        {
            // Builds the XAML-named elements led0 to led15; the tooltip lines below would throw
            // null references without it.
            InitializeComponent();
            // Tooltips come from Enums.GetDescription for the flag that drives each LED in the
            // mapping below. LED 11 (Link) gets no tooltip, nor do LEDs 7, 8, 9 and 14.
            led15.ToolTip = Enums.GetDescription(ErrorStatusFlags.ExternalPower);
            led13.ToolTip = Enums.GetDescription(ErrorStatusFlags.ExternalPower9V);
            led12.ToolTip = Enums.GetDescription(ErrorStatusFlags.BadBattery);
            led10.ToolTip = Enums.GetDescription(ErrorStatusFlags.GerkonShock);
            // LED 6 is driven by BadSensorInfo but uses this fixed literal text rather than that
            // flag's description.
            led6.ToolTip = "Подключен сенсор не из комплекта с прибором";
            led5.ToolTip = Enums.GetDescription(ErrorStatusFlags.BadLM75);
            led4.ToolTip = Enums.GetDescription(ErrorStatusFlags.BadTDC);
            led3.ToolTip = Enums.GetDescription(ErrorStatusFlags.BadPCI2C);
            led2.ToolTip = Enums.GetDescription(ErrorStatusFlags.BadKI2C);
            led1.ToolTip = Enums.GetDescription(ErrorStatusFlags.OverflowStack);
            led0.ToolTip = Enums.GetDescription(ErrorStatusFlags.SaveMemoryFault);
        }

        /// <summary>
        /// Indicator for the SaveMemoryFault flag. As with every LEDnState property, the setter
        /// changes the field and notifies only when the new state differs, so reapplying a status
        /// is silent.
        /// </summary>
        public LEDState LED0State
        {
            get { return _led0State; }
            set
            {
                if (_led0State != value)
                {
                    _led0State = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Indicator for the OverflowStack flag.
        /// </summary>
        public LEDState LED1State
        {
            get { return _led1State; }
            set
            {
                if (_led1State != value)
                {
                    _led1State = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Indicator for the BadKI2C flag.
        /// </summary>
        public LEDState LED2State
        {
            get { return _led2State; }
            set
            {
                if (_led2State != value)
                {
                    _led2State = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Indicator for the BadPCI2C flag.
        /// </summary>
        public LEDState LED3State
        {
            get { return _led3State; }
            set
            {
                if (_led3State != value)
                {
                    _led3State = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Indicator for the BadTDC flag.
        /// </summary>
        public LEDState LED4State
        {
            get { return _led4State; }
            set
            {
                if (_led4State != value)
                {
                    _led4State = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Indicator for the BadLM75 flag.
        /// </summary>
        public LEDState LED5State
        {
            get { return _led5State; }
            set
            {
                if (_led5State != value)
                {
                    _led5State = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Indicator for the BadSensorInfo flag; its tooltip is the fixed text from the
        /// constructor.
        /// </summary>
        public LEDState LED6State
        {
            get { return _led6State; }
            set
            {
                if (_led6State != value)
                {
                    _led6State = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Indicator for the BadBat flag; no tooltip.
        /// </summary>
        public LEDState LED7State
        {
            get { return _led7State; }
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
        /// Indicator for the BadADC flag; no tooltip.
        /// </summary>
        public LEDState LED8State
        {
            get { return _led8State; }
            set
            {
                if (_led8State != value)
                {
                    _led8State = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Indicator for the BadKHIPI002_1_2 flag; no tooltip.
        /// </summary>
        public LEDState LED9State
        {
            get { return _led9State; }
            set
            {
                if (_led9State != value)
                {
                    _led9State = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Indicator for the GerkonShock flag.
        /// </summary>
        public LEDState LED10State
        {
            get { return _led10State; }
            set
            {
                if (_led10State != value)
                {
                    _led10State = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Indicator for the Link flag; it is still switched by the status even though it has no
        /// tooltip.
        /// </summary>
        public LEDState LED11State
        {
            get { return _led11State; }
            set
            {
                if (_led11State != value)
                {
                    _led11State = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Indicator for the BadBattery flag.
        /// </summary>
        public LEDState LED12State
        {
            get { return _led12State; }
            set
            {
                if (_led12State != value)
                {
                    _led12State = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Indicator for the ExternalPower9V flag.
        /// </summary>
        public LEDState LED13State
        {
            get { return _led13State; }
            set
            {
                if (_led13State != value)
                {
                    _led13State = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Indicator for the NotPlace flag; no tooltip.
        /// </summary>
        public LEDState LED14State
        {
            get { return _led14State; }
            set
            {
                if (_led14State != value)
                {
                    _led14State = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Indicator for the ExternalPower flag.
        /// </summary>
        public LEDState LED15State
        {
            get { return _led15State; }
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
        /// Raised by the LEDnState setters. CallerMemberName fills in the property name, e.g.
        /// "LED11State" from inside LED11State's setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            // Without subscribers the event is null and no event is raised.
            if (PropertyChanged != null) PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
        }


        /// <summary>
        /// Change callback for StatusProperty. The cast assumes d is this control, the owner the
        /// property is registered for. Because its parameters differ from
        /// DependencyObject.SetValue(DependencyProperty, object), the Status setter's SetValue call
        /// resolves to the inherited method.
        /// </summary>
        private static void SetValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var led = (LEDControlsStatusErrorPI002_1_2)d;

            // A null new value is handled the same as an empty string.
            string newValue = e.NewValue == null ? "" : e.NewValue.ToString();
            // Empty text leaves value at 0, so every LED goes Off. Any other text must be a
            // decimal Int32, or Convert.ToInt32 throws before any LED changes: "abc" or "0x10"
            // give a FormatException, and "3000000000" gives an OverflowException.
            int value = 0;
            if (newValue != "")
                value = Convert.ToInt32(newValue);

            {
                // Each line ANDs the parsed value with one flag; non-zero means at least one of
                // its bits is set, giving On. "-1" has all 32 bits set and lights every LED whose
                // flag is non-zero; "0" turns all Off. Only LEDs whose state actually changes
                // raise PropertyChanged.
                led.LED0State = ((value & (int)ErrorStatusFlags.SaveMemoryFault) != 0) ? LEDState.On : LEDState.Off;
                led.LED1State = ((value & (int)ErrorStatusFlags.OverflowStack) != 0) ? LEDState.On : LEDState.Off;
                led.LED2State = ((value & (int)ErrorStatusFlags.BadKI2C) != 0) ? LEDState.On : LEDState.Off;
                led.LED3State = ((value & (int)ErrorStatusFlags.BadPCI2C) != 0) ? LEDState.On : LEDState.Off;
                led.LED4State = ((value & (int)ErrorStatusFlags.BadTDC) != 0) ? LEDState.On : LEDState.Off;
                led.LED5State = ((value & (int)ErrorStatusFlags.BadLM75) != 0) ? LEDState.On : LEDState.Off;
                led.LED6State = ((value & (int)ErrorStatusFlags.BadSensorInfo) != 0) ? LEDState.On : LEDState.Off;
                led.LED7State = ((value & (int)ErrorStatusFlags.BadBat) != 0) ? LEDState.On : LEDState.Off;
                led.LED8State = ((value & (int)ErrorStatusFlags.BadADC) != 0) ? LEDState.On : LEDState.Off;
                led.LED9State = ((value & (int)ErrorStatusFlags.BadKHIPI002_1_2) != 0) ? LEDState.On : LEDState.Off;
                led.LED10State = ((value & (int)ErrorStatusFlags.GerkonShock) != 0) ? LEDState.On : LEDState.Off;
                led.LED11State = ((value & (int)ErrorStatusFlags.Link) != 0) ? LEDState.On : LEDState.Off;
                led.LED12State = ((value & (int)ErrorStatusFlags.BadBattery) != 0) ? LEDState.On : LEDState.Off;
                led.LED13State = ((value & (int)ErrorStatusFlags.ExternalPower9V) != 0) ? LEDState.On : LEDState.Off;
                led.LED14State = ((value & (int)ErrorStatusFlags.NotPlace) != 0) ? LEDState.On : LEDState.Off;
                led.LED15State = ((value & (int)ErrorStatusFlags.ExternalPower) != 0) ? LEDState.On : LEDState.Off;
            }
        }

        /// <summary>
        /// CLR wrapper for StatusProperty. The getter returns the stored string, empty until set.
        /// </summary>
        public string Status
        {
            get { return (String)GetValue(StatusProperty); }
            set
            {
                // Calls the inherited DependencyObject.SetValue. When the value differs from the
                // stored one, the change callback has already updated all sixteen LEDs by the time
                // this returns.
                SetValue(StatusProperty, value);

                // Null and empty give 0. The mapping repeats the callback's mapping; since the LED
                // setters ignore equal values, this pass raises no extra events after the callback
                // has applied the same status.
                int statusValue = string.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value);

                LED0State = ((statusValue & (int)ErrorStatusFlags.SaveMemoryFault) != 0) ? LEDState.On : LEDState.Off;
                LED1State = ((statusValue & (int)ErrorStatusFlags.OverflowStack) != 0) ? LEDState.On : LEDState.Off;
                LED2State = ((statusValue & (int)ErrorStatusFlags.BadKI2C) != 0) ? LEDState.On : LEDState.Off;
                LED3State = ((statusValue & (int)ErrorStatusFlags.BadPCI2C) != 0) ? LEDState.On : LEDState.Off;
                LED4State = ((statusValue & (int)ErrorStatusFlags.BadTDC) != 0) ? LEDState.On : LEDState.Off;
                LED5State = ((statusValue & (int)ErrorStatusFlags.BadLM75) != 0) ? LEDState.On : LEDState.Off;
                LED6State = ((statusValue & (int)ErrorStatusFlags.BadSensorInfo) != 0) ? LEDState.On : LEDState.Off;
                LED7State = ((statusValue & (int)ErrorStatusFlags.BadBat) != 0) ? LEDState.On : LEDState.Off;
                LED8State = ((statusValue & (int)ErrorStatusFlags.BadADC) != 0) ? LEDState.On : LEDState.Off;
                LED9State = ((statusValue & (int)ErrorStatusFlags.BadKHIPI002_1_2) != 0) ? LEDState.On : LEDState.Off;
                LED10State = ((statusValue & (int)ErrorStatusFlags.GerkonShock) != 0) ? LEDState.On : LEDState.Off;
                LED11State = ((statusValue & (int)ErrorStatusFlags.Link) != 0) ? LEDState.On : LEDState.Off;
                LED12State = ((statusValue & (int)ErrorStatusFlags.BadBattery) != 0) ? LEDState.On : LEDState.Off;
                LED13State = ((statusValue & (int)ErrorStatusFlags.ExternalPower9V) != 0) ? LEDState.On : LEDState.Off;
                // LED 14 follows NotPlace like the rest, but has no tooltip to describe it when
                // lit.
                LED14State = ((statusValue & (int)ErrorStatusFlags.NotPlace) != 0) ? LEDState.On : LEDState.Off;
                LED15State = ((statusValue & (int)ErrorStatusFlags.ExternalPower) != 0) ? LEDState.On : LEDState.Off;
            }
        }
    }
}
