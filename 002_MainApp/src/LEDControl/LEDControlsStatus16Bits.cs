/*
 * Turns an integer Status into on/off states for sixteen lamps, one per low bit, and exposes each
 * lamp's state, label text, visibility and lit colour as properties that raise change
 * notifications. Any change to the Status dependency property runs the static callback, whether it
 * comes from a binding, a style or the CLR wrapper. That callback tests bits 0 to 15 and sets each
 * LEDnState to that lamp's LEDnActiveState when the bit is 1, or to Off when it is 0. The CLR
 * setter repeats the same mapping after storing the value. Every setter reports through
 * RaisePropertyChanged with the caller's member name, so listeners see names such as LED4State.
 * Active colours are read only while the mapping runs, so they take effect on the next mapping
 * pass.
 */
namespace MainApp.LEDControl
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    /// <summary>
    /// LEDControlsStatus16Bits.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LEDControlsStatus16Bits : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// State of lamp 0. Only the Status mapping or a direct assignment to LED0State writes it.
        /// It holds the LEDState enum's default value until Status first changes, because WPF does
        /// not run the change callback for the registered default of 0.
        /// </summary>
        protected LEDControl.LEDState _led0State;

        /// <summary>
        /// Label text for lamp 0. It is null until assigned and is stored as given, with no check
        /// for null or empty text.
        /// </summary>
        protected string _led0Content;

        /// <summary>
        /// Visibility of lamp 0. Visible is the Visibility enum's default value, so every lamp
        /// starts out visible until told otherwise.
        /// </summary>
        protected Visibility _led0Visibility;

        /// <summary>
        /// The same three fields repeat for each lamp. The number in the name is the bit of Status
        /// that drives the state field, so _led1State follows bit 1 (mask 2).
        /// </summary>
        protected LEDControl.LEDState _led1State;

        protected string _led1Content;

        protected Visibility _led1Visibility;

        protected LEDControl.LEDState _led2State;

        protected string _led2Content;

        protected Visibility _led2Visibility;

        protected LEDControl.LEDState _led3State;

        protected string _led3Content;

        protected Visibility _led3Visibility;

        protected LEDControl.LEDState _led4State;

        protected string _led4Content;

        protected Visibility _led4Visibility;

        protected LEDControl.LEDState _led5State;

        protected string _led5Content;

        protected Visibility _led5Visibility;

        /// <summary>
        /// Lamp 6 declares its visibility field before its content field; the order has no effect
        /// on behaviour.
        /// </summary>
        protected LEDControl.LEDState _led6State;

        protected Visibility _led6Visibility;

        protected string _led6Content;

        protected LEDControl.LEDState _led7State;

        protected string _led7Content;

        protected Visibility _led7Visibility;

        protected LEDControl.LEDState _led8State;

        protected string _led8Content;

        protected Visibility _led8Visibility;

        protected LEDControl.LEDState _led9State;

        protected string _led9Content;

        protected Visibility _led9Visibility;

        protected LEDControl.LEDState _led10State;

        protected string _led10Content;

        protected Visibility _led10Visibility;

        protected LEDControl.LEDState _led11State;

        protected string _led11Content;

        protected Visibility _led11Visibility;

        protected LEDControl.LEDState _led12State;

        protected string _led12Content;

        protected Visibility _led12Visibility;

        protected LEDControl.LEDState _led13State;

        protected string _led13Content;

        protected Visibility _led13Visibility;

        protected LEDControl.LEDState _led14State;

        protected string _led14Content;

        protected Visibility _led14Visibility;

        /// <summary>
        /// _led15State follows bit 15 (mask 32768), the highest bit tested. Bits 16 and above of
        /// Status never reach any lamp.
        /// </summary>
        protected LEDControl.LEDState _led15State;

        protected string _led15Content;

        protected Visibility _led15Visibility;

        /// <summary>
        /// The setter raises PropertyChanged only when the state really changes. The Status mapping
        /// assigns all sixteen states on every pass, but only lamps whose state flipped are
        /// reported. For example, Status going from 1 to 3 raises only LED1State.
        /// </summary>
        public LEDControl.LEDState LED0State
        {
            get
            {
                return this._led0State;
            }

            set
            {
                if (this._led0State != value)
                {
                    this._led0State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Unlike the state properties, the label and visibility setters raise PropertyChanged on
        /// every assignment, even when the same value is written again.
        /// </summary>
        public string LED0Content
        {
            get
            {
                return this._led0Content;
            }

            set
            {
                this._led0Content = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Hiding a lamp changes only this stored value and its notification. Bit 0 of Status still
        /// drives LED0State while the lamp is hidden.
        /// </summary>
        public Visibility LED0Visibility
        {
            get
            {
                return this._led0Visibility;
            }

            set
            {
                this._led0Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED1State
        {
            get
            {
                return this._led1State;
            }

            set
            {
                if (this._led1State != value)
                {
                    this._led1State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED1Content
        {
            get
            {
                return this._led1Content;
            }

            set
            {
                this._led1Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED1Visibility
        {
            get
            {
                return this._led1Visibility;
            }

            set
            {
                this._led1Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED2State
        {
            get
            {
                return this._led2State;
            }

            set
            {
                if (this._led2State != value)
                {
                    this._led2State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED2Content
        {
            get
            {
                return this._led2Content;
            }

            set
            {
                this._led2Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED2Visibility
        {
            get
            {
                return this._led2Visibility;
            }

            set
            {
                this._led2Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Follows bit 3 (mask 8). Status 8 or 15 sets it to LED3ActiveState, while Status 7 turns
        /// it Off.
        /// </summary>
        public LEDControl.LEDState LED3State
        {
            get
            {
                return this._led3State;
            }

            set
            {
                if (this._led3State != value)
                {
                    this._led3State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED3Content
        {
            get
            {
                return this._led3Content;
            }

            set
            {
                this._led3Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED3Visibility
        {
            get
            {
                return this._led3Visibility;
            }

            set
            {
                this._led3Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED4State
        {
            get
            {
                return this._led4State;
            }

            set
            {
                if (this._led4State != value)
                {
                    this._led4State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED4Content
        {
            get
            {
                return this._led4Content;
            }

            set
            {
                this._led4Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED4Visibility
        {
            get
            {
                return this._led4Visibility;
            }

            set
            {
                this._led4Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED5State
        {
            get
            {
                return this._led5State;
            }

            set
            {
                if (this._led5State != value)
                {
                    this._led5State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED5Content
        {
            get
            {
                return this._led5Content;
            }

            set
            {
                this._led5Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED5Visibility
        {
            get
            {
                return this._led5Visibility;
            }

            set
            {
                this._led5Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Follows bit 6 (mask 64). Status 0x0040 lights only this lamp.
        /// </summary>
        public LEDControl.LEDState LED6State
        {
            get
            {
                return this._led6State;
            }

            set
            {
                if (this._led6State != value)
                {
                    this._led6State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public Visibility LED6Visibility
        {
            get
            {
                return this._led6Visibility;
            }

            set
            {
                this._led6Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        public string LED6Content
        {
            get
            {
                return this._led6Content;
            }

            set
            {
                this._led6Content = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED7State
        {
            get
            {
                return this._led7State;
            }

            set
            {
                if (this._led7State != value)
                {
                    this._led7State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED7Content
        {
            get
            {
                return this._led7Content;
            }

            set
            {
                this._led7Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED7Visibility
        {
            get
            {
                return this._led7Visibility;
            }

            set
            {
                this._led7Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Follows bit 8 (mask 256), the lowest bit of the upper byte. Status 0x0100 lights only
        /// this lamp and leaves lamps 0 to 7 Off.
        /// </summary>
        public LEDControl.LEDState LED8State
        {
            get
            {
                return this._led8State;
            }

            set
            {
                if (this._led8State != value)
                {
                    this._led8State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED8Content
        {
            get
            {
                return this._led8Content;
            }

            set
            {
                this._led8Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED8Visibility
        {
            get
            {
                return this._led8Visibility;
            }

            set
            {
                this._led8Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED9State
        {
            get
            {
                return this._led9State;
            }

            set
            {
                if (this._led9State != value)
                {
                    this._led9State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED9Content
        {
            get
            {
                return this._led9Content;
            }

            set
            {
                this._led9Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED9Visibility
        {
            get
            {
                return this._led9Visibility;
            }

            set
            {
                this._led9Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Follows bit 10 (mask 1024). Status 0x0400 sets this to LED10ActiveState and turns the
        /// other fifteen lamps Off.
        /// </summary>
        public LEDControl.LEDState LED10State
        {
            get
            {
                return this._led10State;
            }

            set
            {
                if (this._led10State != value)
                {
                    this._led10State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED10Content
        {
            get
            {
                return this._led10Content;
            }

            set
            {
                this._led10Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED10Visibility
        {
            get
            {
                return this._led10Visibility;
            }

            set
            {
                this._led10Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED11State
        {
            get
            {
                return this._led11State;
            }

            set
            {
                if (this._led11State != value)
                {
                    this._led11State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED11Content
        {
            get
            {
                return this._led11Content;
            }

            set
            {
                this._led11Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED11Visibility
        {
            get
            {
                return this._led11Visibility;
            }

            set
            {
                this._led11Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED12State
        {
            get
            {
                return this._led12State;
            }

            set
            {
                if (this._led12State != value)
                {
                    this._led12State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED12Content
        {
            get
            {
                return this._led12Content;
            }

            set
            {
                this._led12Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED12Visibility
        {
            get
            {
                return this._led12Visibility;
            }

            set
            {
                this._led12Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED13State
        {
            get
            {
                return this._led13State;
            }

            set
            {
                if (this._led13State != value)
                {
                    this._led13State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED13Content
        {
            get
            {
                return this._led13Content;
            }

            set
            {
                this._led13Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED13Visibility
        {
            get
            {
                return this._led13Visibility;
            }

            set
            {
                this._led13Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED14State
        {
            get
            {
                return this._led14State;
            }

            set
            {
                if (this._led14State != value)
                {
                    this._led14State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED14Content
        {
            get
            {
                return this._led14Content;
            }

            set
            {
                this._led14Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED14Visibility
        {
            get
            {
                return this._led14Visibility;
            }

            set
            {
                this._led14Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Follows bit 15 (mask 32768). The test is on an int, so Status 32768 and Status -1 both
        /// light this lamp, while 65536 lights none.
        /// </summary>
        public LEDControl.LEDState LED15State
        {
            get
            {
                return this._led15State;
            }

            set
            {
                if (this._led15State != value)
                {
                    this._led15State = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LED15Content
        {
            get
            {
                return this._led15Content;
            }

            set
            {
                this._led15Content = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility LED15Visibility
        {
            get
            {
                return this._led15Visibility;
            }

            set
            {
                this._led15Visibility = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// RaisePropertyChanged
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            // CallerMemberName supplies the name, so a call from a setter passes that property's
            // name, for example LED2Content. With no subscribers the event is null and nothing is
            // raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Status is a dependency property so that it can be bound or styled. Its default of 0
        /// means every bit is clear. AffectsRender asks WPF to redraw this control after each
        /// change. The callback named SetValue is the static method below, not
        /// DependencyObject.SetValue.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(int), typeof(LEDControlsStatus16Bits), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender, SetValue));

        /// <summary>
        /// WPF calls this only when the effective value of Status actually changes. That includes
        /// writes from bindings, which never go through the Status CLR setter. Writing the same
        /// value twice runs it once.
        /// </summary>
        private static void SetValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // d is the instance whose Status changed. The cast holds because the property is
            // registered with this class as its owner.
            LEDControlsStatus16Bits control = (LEDControlsStatus16Bits)d;
            // NewValue is the int just stored. WPF rejects values of any other type when setting
            // the property, so this unboxing cast matches what was stored.
            int value = (int)e.NewValue;

            // Each line masks one bit: 1 << n is 2 to the power n, and a non-zero AND means the
            // bit is set. For example, value 0x0005 (binary 101) sets LED0State and LED2State to
            // their active states and every other lamp to Off.
            control.LED0State = (value & (1 << 0)) != 0 ? control.LED0ActiveState : LEDControl.LEDState.Off;
            control.LED1State = (value & (1 << 1)) != 0 ? control.LED1ActiveState : LEDControl.LEDState.Off;
            control.LED2State = (value & (1 << 2)) != 0 ? control.LED2ActiveState : LEDControl.LEDState.Off;
            control.LED3State = (value & (1 << 3)) != 0 ? control.LED3ActiveState : LEDControl.LEDState.Off;
            control.LED4State = (value & (1 << 4)) != 0 ? control.LED4ActiveState : LEDControl.LEDState.Off;
            control.LED5State = (value & (1 << 5)) != 0 ? control.LED5ActiveState : LEDControl.LEDState.Off;
            control.LED6State = (value & (1 << 6)) != 0 ? control.LED6ActiveState : LEDControl.LEDState.Off;
            control.LED7State = (value & (1 << 7)) != 0 ? control.LED7ActiveState : LEDControl.LEDState.Off;
            // Bits 8 to 15 form the upper byte of the word and use the same test.
            control.LED8State = (value & (1 << 8)) != 0 ? control.LED8ActiveState : LEDControl.LEDState.Off;
            control.LED9State = (value & (1 << 9)) != 0 ? control.LED9ActiveState : LEDControl.LEDState.Off;
            control.LED10State = (value & (1 << 10)) != 0 ? control.LED10ActiveState : LEDControl.LEDState.Off;
            control.LED11State = (value & (1 << 11)) != 0 ? control.LED11ActiveState : LEDControl.LEDState.Off;
            control.LED12State = (value & (1 << 12)) != 0 ? control.LED12ActiveState : LEDControl.LEDState.Off;
            control.LED13State = (value & (1 << 13)) != 0 ? control.LED13ActiveState : LEDControl.LEDState.Off;
            control.LED14State = (value & (1 << 14)) != 0 ? control.LED14ActiveState : LEDControl.LEDState.Off;
            // No bit above 15 is read. Value 0x10000 leaves all sixteen lamps Off, while a
            // negative value such as -1 lights all of them because its low sixteen bits are all 1.
            control.LED15State = (value & (1 << 15)) != 0 ? control.LED15ActiveState : LEDControl.LEDState.Off;
        }

        /// <summary>
        /// CLR wrapper for StatusProperty. Bindings and XAML attribute values bypass this accessor
        /// and reach the lamps only through the change callback.
        /// </summary>
        public int Status
        {
            get { return (int)GetValue(StatusProperty); }
            set
            {
                // Inside the class, this two-argument call resolves to DependencyObject.SetValue.
                // It stores the value and, if the value differs from the old one, runs the static
                // callback that maps the bits.
                SetValue(StatusProperty, value);

                // The mapping below then runs again with the same value. The state setters'
                // equality check means this second pass raises no further notifications for lamps
                // the callback already set. When the written value equals the old one the callback
                // does not run, but this pass still applies any active colour changed since then.
                int currentValue = (int)value;

                // The per-bit test matches the callback. For example, Status = 0x8001 lights lamps
                // 0 and 15 only.
                LED0State = (currentValue & (1 << 0)) != 0 ? LED0ActiveState : LEDControl.LEDState.Off;
                LED1State = (currentValue & (1 << 1)) != 0 ? LED1ActiveState : LEDControl.LEDState.Off;
                LED2State = (currentValue & (1 << 2)) != 0 ? LED2ActiveState : LEDControl.LEDState.Off;
                LED3State = (currentValue & (1 << 3)) != 0 ? LED3ActiveState : LEDControl.LEDState.Off;
                LED4State = (currentValue & (1 << 4)) != 0 ? LED4ActiveState : LEDControl.LEDState.Off;
                LED5State = (currentValue & (1 << 5)) != 0 ? LED5ActiveState : LEDControl.LEDState.Off;
                LED6State = (currentValue & (1 << 6)) != 0 ? LED6ActiveState : LEDControl.LEDState.Off;
                LED7State = (currentValue & (1 << 7)) != 0 ? LED7ActiveState : LEDControl.LEDState.Off;
                LED8State = (currentValue & (1 << 8)) != 0 ? LED8ActiveState : LEDControl.LEDState.Off;
                LED9State = (currentValue & (1 << 9)) != 0 ? LED9ActiveState : LEDControl.LEDState.Off;
                LED10State = (currentValue & (1 << 10)) != 0 ? LED10ActiveState : LEDControl.LEDState.Off;
                LED11State = (currentValue & (1 << 11)) != 0 ? LED11ActiveState : LEDControl.LEDState.Off;
                LED12State = (currentValue & (1 << 12)) != 0 ? LED12ActiveState : LEDControl.LEDState.Off;
                LED13State = (currentValue & (1 << 13)) != 0 ? LED13ActiveState : LEDControl.LEDState.Off;
                LED14State = (currentValue & (1 << 14)) != 0 ? LED14ActiveState : LEDControl.LEDState.Off;
                LED15State = (currentValue & (1 << 15)) != 0 ? LED15ActiveState : LEDControl.LEDState.Off;
            }
        }

        /// <summary>
        /// Colour that lamp 0 takes when its bit is set; it is Red unless changed. It is read only
        /// while Status is being mapped.
        /// </summary>
        protected LEDControl.LEDState _led0ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led1ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led2ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led3ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led4ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led5ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led6ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led7ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led8ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led9ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led10ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led11ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led12ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led13ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led14ActiveState = LEDControl.LEDState.Red;

        protected LEDControl.LEDState _led15ActiveState = LEDControl.LEDState.Red;

        /// <summary>
        /// Changing the active colour does not repaint a lamp that is already lit. LED0State keeps
        /// its old value until the next mapping pass. This setter raises PropertyChanged on every
        /// assignment.
        /// </summary>
        public LEDControl.LEDState LED0ActiveState
        {
            get
            {
                return this._led0ActiveState;
            }

            set
            {
                this._led0ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED1ActiveState
        {
            get
            {
                return this._led1ActiveState;
            }

            set
            {
                this._led1ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED2ActiveState
        {
            get
            {
                return this._led2ActiveState;
            }

            set
            {
                this._led2ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A lamp lit through bit 3 keeps the previous colour until Status is assigned again. Set
        /// this before writing Status if the new colour must show at once.
        /// </summary>
        public LEDControl.LEDState LED3ActiveState
        {
            get
            {
                return this._led3ActiveState;
            }

            set
            {
                this._led3ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED4ActiveState
        {
            get
            {
                return this._led4ActiveState;
            }

            set
            {
                this._led4ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED5ActiveState
        {
            get
            {
                return this._led5ActiveState;
            }

            set
            {
                this._led5ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Setting this to Off keeps lamp 6 Off whatever bit 6 holds, because both branches of the
        /// mapping then give Off.
        /// </summary>
        public LEDControl.LEDState LED6ActiveState
        {
            get
            {
                return this._led6ActiveState;
            }

            set
            {
                this._led6ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED7ActiveState
        {
            get
            {
                return this._led7ActiveState;
            }

            set
            {
                this._led7ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED8ActiveState
        {
            get
            {
                return this._led8ActiveState;
            }

            set
            {
                this._led8ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each lamp can have its own active colour, so bits of different meaning can light in
        /// different colours. Bit 9 uses this value.
        /// </summary>
        public LEDControl.LEDState LED9ActiveState
        {
            get
            {
                return this._led9ActiveState;
            }

            set
            {
                this._led9ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED10ActiveState
        {
            get
            {
                return this._led10ActiveState;
            }

            set
            {
                this._led10ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED11ActiveState
        {
            get
            {
                return this._led11ActiveState;
            }

            set
            {
                this._led11ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Read by the mapping for bit 12 (mask 4096) in both the callback and the Status setter.
        /// </summary>
        public LEDControl.LEDState LED12ActiveState
        {
            get
            {
                return this._led12ActiveState;
            }

            set
            {
                this._led12ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED13ActiveState
        {
            get
            {
                return this._led13ActiveState;
            }

            set
            {
                this._led13ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        public LEDControl.LEDState LED14ActiveState
        {
            get
            {
                return this._led14ActiveState;
            }

            set
            {
                this._led14ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Read by the mapping for bit 15 (mask 32768), the last lamp, in both the callback and the
        /// Status setter.
        /// </summary>
        public LEDControl.LEDState LED15ActiveState
        {
            get
            {
                return this._led15ActiveState;
            }

            set
            {
                this._led15ActiveState = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// LEDControlsStatus16Bits 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        public LEDControlsStatus16Bits()
        {
            // Builds the visual tree from the XAML, creating the sixteen lamp controls led0 to
            // led15, laid out left to right in a horizontal StackPanel. The named elements exist
            // only after this call.
            this.InitializeComponent();
        }
    }
}
