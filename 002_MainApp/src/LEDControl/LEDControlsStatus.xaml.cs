/*
 * Turns a numeric status string into eight LED states, where bit n of the value drives LED n. A
 * set bit shows Error or On, depending on the bit, and a clear bit shows Off. Status is decoded in
 * two places: the dependency-property change callback, which covers bindings and styles, and the
 * CLR setter, which stores the value and then decodes it again. Each LED property raises
 * PropertyChanged only on a real change, so the XAML bound to those properties refreshes. The
 * constructor fills each LED's tooltip from the descriptions of the Hart DeviceStatusFlags values.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace MainApp.LEDControl
{
    /// <summary>
    /// Логика взаимодействия для LEDControlsStatus.xaml
    /// </summary>
    public partial class LEDControlsStatus : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing stores for LED0State through LED7State, where the index matches the status bit.
        /// Every LED starts Off until a Status value is decoded.
        /// </summary>
        protected LEDControl.LEDState _led0State = LEDControl.LEDState.Off;
        protected LEDControl.LEDState _led1State = LEDControl.LEDState.Off;
        protected LEDControl.LEDState _led2State = LEDControl.LEDState.Off;
        protected LEDControl.LEDState _led3State = LEDControl.LEDState.Off;
        protected LEDControl.LEDState _led4State = LEDControl.LEDState.Off;
        protected LEDControl.LEDState _led5State = LEDControl.LEDState.Off;
        protected LEDControl.LEDState _led6State = LEDControl.LEDState.Off;
        protected LEDControl.LEDState _led7State = LEDControl.LEDState.Off;

        /// <summary>
        /// The default is string.Empty, which the callback decodes as 0, with all LEDs Off. WPF
        /// runs the SetValue callback only when the effective value actually changes, and
        /// AffectsRender requests a redraw on each change.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(string), typeof(LEDControlsStatus), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, SetValue));

        /// <summary>
        /// The equality check means PropertyChanged fires only when the state really changes. All
        /// eight LED properties follow this same pattern.
        /// </summary>
        public LEDControl.LEDState LED0State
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

        public LEDControl.LEDState LED1State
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

        public LEDControl.LEDState LED2State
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

        public LEDControl.LEDState LED3State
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

        public LEDControl.LEDState LED4State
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

        public LEDControl.LEDState LED5State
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

        public LEDControl.LEDState LED6State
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

        public LEDControl.LEDState LED7State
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

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, for example "LED3State", so
        /// listeners know which LED changed. Nothing is raised when there are no subscribers.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private static void SetValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the property is registered only on LEDControlsStatus.
            LEDControlsStatus led = (LEDControlsStatus)d;
            string a = e.NewValue.ToString();
            // An empty string gives 0, which turns every LED Off. Any other text is parsed as
            // decimal by Convert.ToInt32, which throws FormatException for non-decimal text such
            // as "A0F3".
            int status = 0;
            if (a != "")
            {
                status = Convert.ToInt32(a);
            }

            // Only bits 0–7 are examined, and higher bits are ignored. For example, 41203 (0xA0F3)
            // has the low byte 0xF3, which gives LED0, LED1, LED4 and LED7 as Error, LED5 and LED6
            // as On, and LED2 and LED3 as Off.
            led.LED0State = ((status & 0x0001) > 0) ? LEDControl.LEDState.Error : LEDControl.LEDState.Off; // отказ устройства
            led.LED1State = ((status & 0x0002) > 0) ? LEDControl.LEDState.Error : LEDControl.LEDState.Off; // EEPROM
            led.LED2State = ((status & 0x0004) > 0) ? LEDControl.LEDState.Error : LEDControl.LEDState.Off; // дополнительное статусное слово задания
            // Bits 3, 5 and 6 map to On instead of Error. The remaining five bits map to Error.
            led.LED3State = ((status & 0x0008) > 0) ? LEDControl.LEDState.On : LEDControl.LEDState.Off; // дополнительное статусное слово обнаружения отказа
            led.LED4State = ((status & 0x0010) > 0) ? LEDControl.LEDState.Error : LEDControl.LEDState.Off; // дистанционное управление датчиком
            led.LED5State = ((status & 0x0020) > 0) ? LEDControl.LEDState.On : LEDControl.LEDState.Off; // низкий заряд батареи
            led.LED6State = ((status & 0x0040) > 0) ? LEDControl.LEDState.On : LEDControl.LEDState.Off; // устройство настраивалось
            led.LED7State = ((status & 0x0080) > 0) ? LEDControl.LEDState.Error : LEDControl.LEDState.Off; // устройство измерения технологической переменной
        }

        /// <summary>
        /// Code that assigns Status directly comes through here, while bindings go straight to the
        /// dependency property and rely only on the callback.
        /// </summary>
        public string Status
        {
            get { return (string)GetValue(StatusProperty); }
            set
            {
                // When the value differs, this call already fires the callback, which decodes it.
                // The repeat below then raises no extra notifications, because the LED setters
                // ignore unchanged values.
                SetValue(StatusProperty, value);

                // Unlike the callback, this step throws FormatException for an empty string. A
                // null value converts to 0.
                int status = Convert.ToInt32(value);
                LED0State = ((status & 0x0001) > 0) ? LEDControl.LEDState.Error : LEDControl.LEDState.Off; // отказ устройства
                LED1State = ((status & 0x0002) > 0) ? LEDControl.LEDState.Error : LEDControl.LEDState.Off; // EEPROM
                LED2State = ((status & 0x0004) > 0) ? LEDControl.LEDState.Error : LEDControl.LEDState.Off; // дополнительное статусное слово задания
                LED3State = ((status & 0x0008) > 0) ? LEDControl.LEDState.On : LEDControl.LEDState.Off; // дополнительное статусное слово обнаружения отказа
                LED4State = ((status & 0x0010) > 0) ? LEDControl.LEDState.Error : LEDControl.LEDState.Off; // дистанционное управление датчиком
                LED5State = ((status & 0x0020) > 0) ? LEDControl.LEDState.On : LEDControl.LEDState.Off; // низкий заряд батареи
                LED6State = ((status & 0x0040) > 0) ? LEDControl.LEDState.On : LEDControl.LEDState.Off; // устройство настраивалось
                LED7State = ((status & 0x0080) > 0) ? LEDControl.LEDState.Error : LEDControl.LEDState.Off; // устройство измерения технологической переменной

            }
        }

        /// <summary>
        /// InitializeComponent must run first so that the led0–led7 elements exist before their
        /// tooltips are assigned.
        /// </summary>
        public LEDControlsStatus()
        {
            InitializeComponent();

            //set tooltips:
            led7.ToolTip = Hart.UniversalCommands.Enums.GetDescription(global::Hart.UniversalCommands.Enums.DeviceStatusFlags.FieldDeviceMalfunction);
            led6.ToolTip = Hart.UniversalCommands.Enums.GetDescription(global::Hart.UniversalCommands.Enums.DeviceStatusFlags.ConfigurationChanged);
            led5.ToolTip = Hart.UniversalCommands.Enums.GetDescription(global::Hart.UniversalCommands.Enums.DeviceStatusFlags.ColdStart);
            led4.ToolTip = Hart.UniversalCommands.Enums.GetDescription(global::Hart.UniversalCommands.Enums.DeviceStatusFlags.MoreStatusAvailable);
            led3.ToolTip = Hart.UniversalCommands.Enums.GetDescription(global::Hart.UniversalCommands.Enums.DeviceStatusFlags.PrimaryVariableAnalogOutputFixed);
            led2.ToolTip = Hart.UniversalCommands.Enums.GetDescription(global::Hart.UniversalCommands.Enums.DeviceStatusFlags.PrimaryVariableAnalogOutputSaturated);
            led1.ToolTip = Hart.UniversalCommands.Enums.GetDescription(global::Hart.UniversalCommands.Enums.DeviceStatusFlags.NonPrimaryVariableOutOfLimits);
            led0.ToolTip = Hart.UniversalCommands.Enums.GetDescription(global::Hart.UniversalCommands.Enums.DeviceStatusFlags.PrimaryVariableOutOfLimits);

        }
    }
}
