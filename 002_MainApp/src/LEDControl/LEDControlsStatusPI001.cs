/*
 * Shows eight status LEDs driven by the low eight bits of an integer Status, with a configurable
 * lit state per LED. For each bit 0 to 7, a set bit puts LEDn into the state held by
 * LEDnActiveState, which starts as Red, and a clear bit puts it Off. As in the sixteen-LED
 * control, the decode runs both in the static callback registered with StatusProperty and in the
 * CLR Status setter, and changes reach the view through PropertyChanged raised by the property
 * setters. Active states are read only at decode time, so changing one affects an LED only when
 * Status is next decoded.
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
    /// Interaction logic for LEDControlsStatusPI001.xaml
    /// </summary>
    public partial class LEDControlsStatusPI001 : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Backing fields for LED 0; LEDs 0 to 7 each have this trio, starting Off, Visible and
        /// with null text, which agrees with the default Status of 0.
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

        protected LEDControl.LEDState _led6State = LEDControl.LEDState.Off;
        protected Visibility _led6Visibility = Visibility.Visible;
        protected string _led6Content;

        protected LEDControl.LEDState _led7State = LEDControl.LEDState.Off;
        protected string _led7Content;
        protected Visibility _led7Visibility = Visibility.Visible;

        /// <summary>
        /// Control the animation of led0
        /// </summary>
        public LEDControl.LEDState LED0State
        {
            get { return _led0State; }
            set
            {
                // Guards the notification, so after a decode only the LEDs whose state actually
                // changed raise PropertyChanged.
                if (_led0State != value)
                {
                    _led0State = value;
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
            // Raises PropertyChanged on every assignment, including unchanged text.
            set { _led0Content = value; RaisePropertyChanged("LED0Content"); }
        }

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
        /// LED 6 declares visibility before content; the behaviour matches the other LEDs.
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
                    // LED 7 is the highest LED here and is driven by bit 7 of Status, the value
                    // 128.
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
        /// State shown for a set bit, one per LED. All begin as Red, so without customisation bits
        /// 0 to 7 decode exactly as in the sixteen-bit control.
        /// </summary>
        protected LEDControl.LEDState _led0ActiveState = LEDControl.LEDState.Red;
        protected LEDControl.LEDState _led1ActiveState = LEDControl.LEDState.Red;
        protected LEDControl.LEDState _led2ActiveState = LEDControl.LEDState.Red;
        protected LEDControl.LEDState _led3ActiveState = LEDControl.LEDState.Red;
        protected LEDControl.LEDState _led4ActiveState = LEDControl.LEDState.Red;
        protected LEDControl.LEDState _led5ActiveState = LEDControl.LEDState.Red;
        protected LEDControl.LEDState _led6ActiveState = LEDControl.LEDState.Red;
        protected LEDControl.LEDState _led7ActiveState = LEDControl.LEDState.Red;

        /// <summary>
        /// Setting this raises PropertyChanged for LED0ActiveState but leaves LED0State alone. If
        /// LED0 is lit, it keeps its old state until Status is decoded again, for example by
        /// reassigning Status through the CLR setter.
        /// </summary>
        public LEDControl.LEDState LED0ActiveState
        {
            get { return _led0ActiveState; }
            // No equality check, so every assignment notifies, even when the state is unchanged.
            set { _led0ActiveState = value; RaisePropertyChanged("LED0ActiveState"); }
        }

        public LEDControl.LEDState LED1ActiveState
        {
            get { return _led1ActiveState; }
            set { _led1ActiveState = value; RaisePropertyChanged("LED1ActiveState"); }
        }

        public LEDControl.LEDState LED2ActiveState
        {
            get { return _led2ActiveState; }
            set { _led2ActiveState = value; RaisePropertyChanged("LED2ActiveState"); }
        }

        public LEDControl.LEDState LED3ActiveState
        {
            get { return _led3ActiveState; }
            set { _led3ActiveState = value; RaisePropertyChanged("LED3ActiveState"); }
        }

        public LEDControl.LEDState LED4ActiveState
        {
            get { return _led4ActiveState; }
            set { _led4ActiveState = value; RaisePropertyChanged("LED4ActiveState"); }
        }

        public LEDControl.LEDState LED5ActiveState
        {
            get { return _led5ActiveState; }
            set { _led5ActiveState = value; RaisePropertyChanged("LED5ActiveState"); }
        }

        public LEDControl.LEDState LED6ActiveState
        {
            get { return _led6ActiveState; }
            set { _led6ActiveState = value; RaisePropertyChanged("LED6ActiveState"); }
        }

        public LEDControl.LEDState LED7ActiveState
        {
            get { return _led7ActiveState; }
            set { _led7ActiveState = value; RaisePropertyChanged("LED7ActiveState"); }
        }


        /// <summary>
        /// Views bound to the LED properties subscribe here.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged([CallerMemberName] String name = "")
        {
            // With no handlers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Callback that WPF runs after StatusProperty changes by any route, including bindings
        /// that bypass the CLR setter. It reads each LED's active state at the moment it runs, not
        /// when that state was set.
        /// </summary>
        private static void SetValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LEDControlsStatusPI001 LCStatus = (LEDControlsStatusPI001)d;
            // Unboxing is valid because the property is registered as Int32.
            int s = (int)e.NewValue;

            // For s = 0x81, LED0 and LED7 take their active states and LEDs 1 to 6 go Off; if
            // LED7ActiveState has been set to another state, LED7 shows that one. Bits 8 and above
            // are ignored, so 0x100 turns every LED Off.
            LCStatus.LED0State = (s & (1 << 0)) != 0 ? LCStatus.LED0ActiveState : LEDControl.LEDState.Off;
            LCStatus.LED1State = (s & (1 << 1)) != 0 ? LCStatus.LED1ActiveState : LEDControl.LEDState.Off;
            LCStatus.LED2State = (s & (1 << 2)) != 0 ? LCStatus.LED2ActiveState : LEDControl.LEDState.Off;
            LCStatus.LED3State = (s & (1 << 3)) != 0 ? LCStatus.LED3ActiveState : LEDControl.LEDState.Off;
            LCStatus.LED4State = (s & (1 << 4)) != 0 ? LCStatus.LED4ActiveState : LEDControl.LEDState.Off;
            LCStatus.LED5State = (s & (1 << 5)) != 0 ? LCStatus.LED5ActiveState : LEDControl.LEDState.Off;
            LCStatus.LED6State = (s & (1 << 6)) != 0 ? LCStatus.LED6ActiveState : LEDControl.LEDState.Off;
            LCStatus.LED7State = (s & (1 << 7)) != 0 ? LCStatus.LED7ActiveState : LEDControl.LEDState.Off;
        }

        /// <summary>
        /// Int32 dependency property with default 0 and AffectsRender. It is registered to this
        /// owner type, so it is a separate property from the sixteen-LED control's StatusProperty
        /// despite the shared name.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register(
            "Status", typeof(Int32),
            typeof(LEDControlsStatusPI001),
            new FrameworkPropertyMetadata((Int32)0,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(LEDControlsStatusPI001.SetValue)));

        public int Status
        {
            // Returns the stored dependency value, whichever route set it.
            get { return (int)GetValue(StatusProperty); }
            set
            {
                // Resolves to DependencyObject.SetValue. On a changed value WPF runs the callback
                // inside this call; on an equal value it does not.
                SetValue(StatusProperty, value);
                // Decoding again here covers the equal-value case: after LED3ActiveState changes,
                // assigning the same Status through this setter relights LED3 in the new state,
                // which the callback alone would not do.
                int s = value;

                // Same masking as the callback, so both routes give each LED the same state for
                // the same value.
                LED0State = (s & (1 << 0)) != 0 ? LED0ActiveState : LEDControl.LEDState.Off;
                LED1State = (s & (1 << 1)) != 0 ? LED1ActiveState : LEDControl.LEDState.Off;
                LED2State = (s & (1 << 2)) != 0 ? LED2ActiveState : LEDControl.LEDState.Off;
                LED3State = (s & (1 << 3)) != 0 ? LED3ActiveState : LEDControl.LEDState.Off;
                LED4State = (s & (1 << 4)) != 0 ? LED4ActiveState : LEDControl.LEDState.Off;
                LED5State = (s & (1 << 5)) != 0 ? LED5ActiveState : LEDControl.LEDState.Off;
                LED6State = (s & (1 << 6)) != 0 ? LED6ActiveState : LEDControl.LEDState.Off;
                LED7State = (s & (1 << 7)) != 0 ? LED7ActiveState : LEDControl.LEDState.Off;
            }
        }
        /// <summary>
        /// InitializeComponent loads the XAML half of this partial class after the field
        /// initialisers have set Off states, Visible visibilities and Red active states.
        /// </summary>
        public LEDControlsStatusPI001()
        {
            InitializeComponent();
        }
    }
}
