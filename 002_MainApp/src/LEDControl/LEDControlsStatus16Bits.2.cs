/*
 * Shows sixteen status LEDs driven by one integer: each of bits 0 to 15 of Status switches one LED
 * state between Red and Off. A Status change reaches the LEDs by two routes, the static
 * property-changed callback registered with StatusProperty and the CLR Status setter, and both
 * decode the bits the same way. Each LED also has a text and a visibility value. These and the
 * states are plain fields, and views learn of changes through PropertyChanged, which the setters
 * raise via RaisePropertyChanged. State setters notify only when the value differs, while text and
 * visibility setters notify on every assignment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MainApp.LEDControl;

namespace MainApp.LEDControl
{
    /// <summary>
    /// Interaction logic for LEDControlsStatus16Bits.xaml
    /// </summary>
    public partial class LEDControlsStatus16Bits : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Backing fields for LED 0; every LED from 0 to 15 has the same trio. States start Off and
        /// visibilities start Visible, which is what the registered default Status of 0 decodes to,
        /// so a new control needs no initial decode. Contents stay null until a caller assigns
        /// text.
        /// </summary>
        protected LEDControl.LEDState _led0State = LEDControl.LEDState.Off;
        protected string _led0Content;
        protected Visibility _led0Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led1State = LEDControl.LEDState.Off;
        protected string _led1Content;
        protected Visibility _led1Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led2State = LEDControl.LEDState.Off;
        protected string _led2Content;
        protected Visibility _led2Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led3State = LEDControl.LEDState.Off;
        protected string _led3Content;
        protected Visibility _led3Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led4State = LEDControl.LEDState.Off;
        protected string _led4Content;
        protected Visibility _led4Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led5State = LEDControl.LEDState.Off;
        protected string _led5Content;
        protected Visibility _led5Visibility = Visibility.Visible;

        /// <summary>
        /// For LED 6 the visibility field is declared before the content field; the order has no
        /// effect, since each field is read only through its own property.
        /// </summary>
        protected LEDControl.LEDState _led6State = LEDControl.LEDState.Off;
        protected Visibility _led6Visibility = Visibility.Visible;
        protected string _led6Content;

        protected LEDControl.LEDState _led7State = LEDControl.LEDState.Off;
        protected string _led7Content;
        protected Visibility _led7Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led8State = LEDControl.LEDState.Off;
        protected string _led8Content;
        protected Visibility _led8Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led9State = LEDControl.LEDState.Off;
        protected string _led9Content;
        protected Visibility _led9Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led10State = LEDControl.LEDState.Off;
        protected string _led10Content;
        protected Visibility _led10Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led11State = LEDControl.LEDState.Off;
        protected string _led11Content;
        protected Visibility _led11Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led12State = LEDControl.LEDState.Off;
        protected string _led12Content;
        protected Visibility _led12Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led13State = LEDControl.LEDState.Off;
        protected string _led13Content;
        protected Visibility _led13Visibility = Visibility.Visible;

        protected LEDControl.LEDState _led14State = LEDControl.LEDState.Off;
        protected string _led14Content;
        protected Visibility _led14Visibility = Visibility.Visible;

        /// <summary>
        /// LED 15 is the last trio and maps to bit 15 of Status, the highest bit the decoders read.
        /// </summary>
        protected LEDControl.LEDState _led15State = LEDControl.LEDState.Off;
        protected string _led15Content;
        protected Visibility _led15Visibility = Visibility.Visible;

        /// <summary>
        /// Control the animation of led0
        /// </summary>
        public LEDControl.LEDState LED0State
        {
            get { return _led0State; }
            set
            {
                // Comparing first means that a Status write which leaves this bit unchanged raises
                // no PropertyChanged for this LED, so bound views are not refreshed for nothing;
                // the same guard sits in every LEDnState setter.
                if (_led0State != value)
                {
                    _led0State = value;
                    // The name is a literal string and must match the property name exactly for
                    // bindings to react; renaming the property means updating this string too.
                    RaisePropertyChanged("LED0State");
                }
            }
        }

        /// <summary>
        /// Text content of led0 label
        /// </summary>
        public string LED0Content
        {
            get { return _led0Content; }
            // Unlike the state setters there is no equality check: every assignment, even of the
            // same text or of null, raises PropertyChanged.
            set { _led0Content = value; RaisePropertyChanged("LED0Content"); }
        }

        /// <summary>
        /// Visibility is independent of the state: a Collapsed or Hidden LED still has its state
        /// decoded from Status, and only the notification here tells the view to hide it.
        /// </summary>
        public Visibility LED0Visibility
        {
            get { return _led0Visibility; }
            set { _led0Visibility = value; RaisePropertyChanged("LED0Visibility"); }
        }

        /// <summary>
        /// Control the animation of led1
        /// </summary>
        public LEDControl.LEDState LED1State
        {
            get { return _led1State; }
            set
            {
                if (_led1State != value)
                {
                    _led1State = value;
                    // Same pattern as LED 0: the event fires only on a real change of state.
                    RaisePropertyChanged("LED1State");
                }
            }
        }

        /// <summary>
        /// Text content of led1 label
        /// </summary>
        public string LED1Content
        {
            get { return _led1Content; }
            set { _led1Content = value; RaisePropertyChanged("LED1Content"); }
        }

        public Visibility LED1Visibility
        {
            get { return _led1Visibility; }
            set { _led1Visibility = value; RaisePropertyChanged("LED1Visibility"); }
        }

        /// <summary>
        /// Control the animation of led2
        /// </summary>
        public LEDControl.LEDState LED2State
        {
            get { return _led2State; }
            set
            {
                if (_led2State != value)
                {
                    _led2State = value;
                    RaisePropertyChanged("LED2State");
                }
            }
        }

        /// <summary>
        /// Text content of led2 label
        /// </summary>
        public string LED2Content
        {
            get { return _led2Content; }
            set { _led2Content = value; RaisePropertyChanged("LED2Content"); }
        }

        public Visibility LED2Visibility
        {
            get { return _led2Visibility; }
            set { _led2Visibility = value; RaisePropertyChanged("LED2Visibility"); }
        }

        /// <summary>
        /// Control the animation of led3
        /// </summary>
        public LEDControl.LEDState LED3State
        {
            get { return _led3State; }
            set
            {
                if (_led3State != value)
                {
                    _led3State = value;
                    RaisePropertyChanged("LED3State");
                }
            }
        }

        /// <summary>
        /// Text content of led3 label
        /// </summary>
        public string LED3Content
        {
            get { return _led3Content; }
            set { _led3Content = value; RaisePropertyChanged("LED3Content"); }
        }

        public Visibility LED3Visibility
        {
            get { return _led3Visibility; }
            set { _led3Visibility = value; RaisePropertyChanged("LED3Visibility"); }
        }

        /// <summary>
        /// Control the animation of led4
        /// </summary>
        public LEDControl.LEDState LED4State
        {
            get { return _led4State; }
            set
            {
                if (_led4State != value)
                {
                    _led4State = value;
                    RaisePropertyChanged("LED4State");
                }
            }
        }

        /// <summary>
        /// Text content of led4 label
        /// </summary>
        public string LED4Content
        {
            get { return _led4Content; }
            set { _led4Content = value; RaisePropertyChanged("LED4Content"); }
        }

        public Visibility LED4Visibility
        {
            get { return _led4Visibility; }
            set { _led4Visibility = value; RaisePropertyChanged("LED4Visibility"); }
        }

        /// <summary>
        /// Control the animation of led5
        /// </summary>
        public LEDControl.LEDState LED5State
        {
            get { return _led5State; }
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
        /// Text content of led5 label
        /// </summary>
        public string LED5Content
        {
            get { return _led5Content; }
            set { _led5Content = value; RaisePropertyChanged("LED5Content"); }
        }

        public Visibility LED5Visibility
        {
            get { return _led5Visibility; }
            set { _led5Visibility = value; RaisePropertyChanged("LED5Visibility"); }
        }

        /// <summary>
        /// Control the animation of led6
        /// </summary>
        public LEDControl.LEDState LED6State
        {
            get { return _led6State; }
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
        /// For LED 6 the visibility property precedes the content property; only the member order
        /// differs, and the behaviour matches the other LEDs.
        /// </summary>
        public Visibility LED6Visibility
        {
            get { return _led6Visibility; }
            set { _led6Visibility = value; RaisePropertyChanged("LED6Visibility"); }
        }

        /// <summary>
        /// Text content of led6 label
        /// </summary>
        public string LED6Content
        {
            get { return _led6Content; }
            set { _led6Content = value; RaisePropertyChanged("LED6Content"); }
        }

        /// <summary>
        /// Control the animation of led7
        /// </summary>
        public LEDControl.LEDState LED7State
        {
            get { return _led7State; }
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
        /// Text content of led7 label
        /// </summary>
        public string LED7Content
        {
            get { return _led7Content; }
            set { _led7Content = value; RaisePropertyChanged("LED7Content"); }
        }

        public Visibility LED7Visibility
        {
            get { return _led7Visibility; }
            set { _led7Visibility = value; RaisePropertyChanged("LED7Visibility"); }
        }

        /// <summary>
        /// Control the animation of led8
        /// </summary>
        public LEDControl.LEDState LED8State
        {
            get { return _led8State; }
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
        /// Text content of led8 label
        /// </summary>
        public string LED8Content
        {
            get { return _led8Content; }
            set { _led8Content = value; RaisePropertyChanged("LED8Content"); }
        }

        public Visibility LED8Visibility
        {
            get { return _led8Visibility; }
            set { _led8Visibility = value; RaisePropertyChanged("LED8Visibility"); }
        }

        /// <summary>
        /// Control the animation of led9
        /// </summary>
        public LEDControl.LEDState LED9State
        {
            get { return _led9State; }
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
        /// Text content of led9 label
        /// </summary>
        public string LED9Content
        {
            get { return _led9Content; }
            set { _led9Content = value; RaisePropertyChanged("LED9Content"); }
        }

        public Visibility LED9Visibility
        {
            get { return _led9Visibility; }
            set { _led9Visibility = value; RaisePropertyChanged("LED9Visibility"); }
        }

        /// <summary>
        /// Control the animation of led10
        /// </summary>
        public LEDControl.LEDState LED10State
        {
            get { return _led10State; }
            set
            {
                if (_led10State != value)
                {
                    _led10State = value;
                    // LED 10 is driven by bit 10 of Status, i.e. the value 1024.
                    RaisePropertyChanged("LED10State");
                }
            }
        }

        /// <summary>
        /// Text content of led10 label
        /// </summary>
        public string LED10Content
        {
            get { return _led10Content; }
            set { _led10Content = value; RaisePropertyChanged("LED10Content"); }
        }

        public Visibility LED10Visibility
        {
            get { return _led10Visibility; }
            set { _led10Visibility = value; RaisePropertyChanged("LED10Visibility"); }
        }

        /// <summary>
        /// Control the animation of led11
        /// </summary>
        public LEDControl.LEDState LED11State
        {
            get { return _led11State; }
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
        /// Text content of led11 label
        /// </summary>
        public string LED11Content
        {
            get { return _led11Content; }
            set { _led11Content = value; RaisePropertyChanged("LED11Content"); }
        }

        public Visibility LED11Visibility
        {
            get { return _led11Visibility; }
            set { _led11Visibility = value; RaisePropertyChanged("LED11Visibility"); }
        }

        /// <summary>
        /// Control the animation of led12
        /// </summary>
        public LEDControl.LEDState LED12State
        {
            get { return _led12State; }
            set
            {
                if (_led12State != value)
                {
                    _led12State = value;
                    RaisePropertyChanged("LED12State");
                }
            }
        }

        /// <summary>
        /// Text content of led12 label
        /// </summary>
        public string LED12Content
        {
            get { return _led12Content; }
            set { _led12Content = value; RaisePropertyChanged("LED12Content"); }
        }

        public Visibility LED12Visibility
        {
            get { return _led12Visibility; }
            set { _led12Visibility = value; RaisePropertyChanged("LED12Visibility"); }
        }

        /// <summary>
        /// Control the animation of led13
        /// </summary>
        public LEDControl.LEDState LED13State
        {
            get { return _led13State; }
            set
            {
                if (_led13State != value)
                {
                    _led13State = value;
                    RaisePropertyChanged("LED13State");
                }
            }
        }

        /// <summary>
        /// Text content of led13 label
        /// </summary>
        public string LED13Content
        {
            get { return _led13Content; }
            set { _led13Content = value; RaisePropertyChanged("LED13Content"); }
        }

        public Visibility LED13Visibility
        {
            get { return _led13Visibility; }
            set { _led13Visibility = value; RaisePropertyChanged("LED13Visibility"); }
        }

        /// <summary>
        /// Control the animation of led14
        /// </summary>
        public LEDControl.LEDState LED14State
        {
            get { return _led14State; }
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
        /// Text content of led14 label
        /// </summary>
        public string LED14Content
        {
            get { return _led14Content; }
            set { _led14Content = value; RaisePropertyChanged("LED14Content"); }
        }

        public Visibility LED14Visibility
        {
            get { return _led14Visibility; }
            set { _led14Visibility = value; RaisePropertyChanged("LED14Visibility"); }
        }

        /// <summary>
        /// Control the animation of led15
        /// </summary>
        public LEDControl.LEDState LED15State
        {
            get { return _led15State; }
            set
            {
                if (_led15State != value)
                {
                    _led15State = value;
                    // Bit 15 drives this LED, so it lights for any Status with 0x8000 set,
                    // including every negative value.
                    RaisePropertyChanged("LED15State");
                }
            }
        }

        /// <summary>
        /// Text content of led15 label
        /// </summary>
        public string LED15Content
        {
            get { return _led15Content; }
            set { _led15Content = value; RaisePropertyChanged("LED15Content"); }
        }

        public Visibility LED15Visibility
        {
            get { return _led15Visibility; }
            set { _led15Visibility = value; RaisePropertyChanged("LED15Visibility"); }
        }

        /// <summary>
        /// Views bound to the LEDn properties subscribe here; with no subscriber the setters only
        /// update their fields.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every caller passes the name explicitly, so the CallerMemberName default is not relied
        /// on. An empty name would, by the INotifyPropertyChanged convention, tell listeners that
        /// all properties changed.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] String name = "")
        {
            // With no handlers the event is null, and invoking it would throw
            // NullReferenceException, so nothing is raised until something subscribes.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Property-changed callback for StatusProperty. WPF calls it after the stored value
        /// changes by any route, including data binding, styles and XAML, which write the
        /// dependency property directly and never run the CLR Status setter. This is therefore the
        /// path that keeps the LEDs in step in those cases. WPF does not call it when the new value
        /// equals the old one.
        /// </summary>
        private static void SetValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because this callback is registered only for StatusProperty owned by
            // this type.
            LEDControlsStatus16Bits LCStatus = (LEDControlsStatus16Bits)d;
            // NewValue is a boxed Int32, because the property is registered with typeof(Int32), so
            // unboxing to int succeeds.
            int s = (int)e.NewValue;

            // Each line masks one bit: a set bit gives Red and a clear bit gives Off. For s = 5
            // (binary 101), LED0 and LED2 become Red and LED1 and LED3 to LED15 become Off. Bits
            // 16 to 31 are never read, so 0x10001 lights only LED0. A negative value lights LEDs
            // from its low 16 bits in two's complement, so -1 lights all sixteen.
            LCStatus.LED0State = (s & (1 << 0)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED1State = (s & (1 << 1)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED2State = (s & (1 << 2)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED3State = (s & (1 << 3)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED4State = (s & (1 << 4)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED5State = (s & (1 << 5)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED6State = (s & (1 << 6)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            // Bit 7 is the top of the low byte; for s = 0x80 (128) only LED7 is Red.
            LCStatus.LED7State = (s & (1 << 7)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            // From here bits 8 to 15, the high byte, drive LED8 to LED15; s = 0x0100 (256) lights
            // LED8 alone.
            LCStatus.LED8State = (s & (1 << 8)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED9State = (s & (1 << 9)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED10State = (s & (1 << 10)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED11State = (s & (1 << 11)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED12State = (s & (1 << 12)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED13State = (s & (1 << 13)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            LCStatus.LED14State = (s & (1 << 14)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            // For s = 0x8000 (32768) only LED15 is Red; this is the highest bit decoded.
            LCStatus.LED15State = (s & (1 << 15)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;

        }

        /// <summary>
        /// Registers Status as an Int32 dependency property with default 0, so a fresh control
        /// shows all LEDs Off. AffectsRender makes WPF re-render the control whenever the value
        /// changes, and the callback turns the new value into LED states.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register(
            "Status", typeof(Int32),
            typeof(LEDControlsStatus16Bits),
            new FrameworkPropertyMetadata((Int32)0,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(LEDControlsStatus16Bits.SetValue)));

        /// <summary>
        /// CLR wrapper for StatusProperty, run only when code assigns Status directly.
        /// </summary>
        public int Status
        {
            // Reads the dependency property's stored value, so a value set by a binding is
            // returned even though that write never passed through the setter below.
            get { return (int)GetValue(StatusProperty); }
            set
            {
                // This call resolves to the inherited DependencyObject.SetValue, not to the static
                // callback of the same name, because its first argument is a DependencyProperty.
                // When the value differs from the stored one, WPF runs the callback during this
                // call, and the callback already decodes every bit.
                SetValue(StatusProperty, value);
                // The decode below repeats the callback's. After a changed value it assigns the
                // same states a second time, and the equality checks in the state setters suppress
                // extra notifications. When the value equals the stored one the callback does not
                // run, and this block alone re-applies the bits.
                int s = value;

                // Same masking as the callback: Status = 3 sets LED0 and LED1 to Red. If code has
                // set LED1State to Off directly, assigning Status = 3 again restores LED1 to Red
                // here, even though the stored value does not change.
                LED0State = (s & (1 << 0)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED1State = (s & (1 << 1)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED2State = (s & (1 << 2)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED3State = (s & (1 << 3)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED4State = (s & (1 << 4)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED5State = (s & (1 << 5)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED6State = (s & (1 << 6)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED7State = (s & (1 << 7)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED8State = (s & (1 << 8)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED9State = (s & (1 << 9)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED10State = (s & (1 << 10)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED11State = (s & (1 << 11)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED12State = (s & (1 << 12)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED13State = (s & (1 << 13)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                LED14State = (s & (1 << 14)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
                // Last bit decoded; nothing after this reads bits 16 to 31 of the assigned value.
                LED15State = (s & (1 << 15)) != 0 ? LEDControl.LEDState.Red : LEDControl.LEDState.Off;
            }
        }

        /// <summary>
        /// InitializeComponent loads the XAML half of this partial class. Field initialisers have
        /// already run by then, so the bindings it sets up first read Off states and Visible
        /// visibilities.
        /// </summary>
        public LEDControlsStatus16Bits()
        {
            InitializeComponent();
        }
    }
}
