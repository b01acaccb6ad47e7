/*
 * Models one HART temperature transmitter as a Device subclass. It holds the settings the UI binds
 * to: sensor types, cold junction, R0 correction, drift, loop current levels, display screens and
 * linearization points. Each device-specific command has a request overload and a reply overload.
 * The request overload appends a Frame, addressed with GetLongAdress(), to the _sendMessages queue
 * and copies the queue length into ProcessingCommandCount. The reply overload takes the response
 * payload, checks a minimum length, decodes bytes and floats through Converter, and stores them in
 * properties that raise change notifications. Write commands parse their replies through the
 * matching read handler, and several values are shifted between list indexes and wire codes, so
 * both directions must keep the same offsets.
 */
using Hart;
using CalibrationPair = HIDDevice.CalibrationPair;
using Hart.UniversalCommands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Enums = Hart.UniversalCommands.Enums;

namespace MainApp.HartDevices
{
    /// <summary>
    /// Each instance keeps the state of one connected device, while the static lists, the version
    /// string and the command dictionary are shared by all instances.
    /// </summary>
    public class ZENDAVO_TT306H : Device
    {
        #region Const
        /// <summary>
        /// Производитель
        /// </summary>
        public static readonly List<Enums.ManufactorID> ClassVendor = new List<Enums.ManufactorID> { Enums.ManufactorID.НПФ_ЭКСИС_31076, Enums.ManufactorID.PointLLC_H7 };
        /// <summary>
        /// Типы устройств
        /// </summary>
        public static readonly List<Enums.DeviceID> ClassDeviceID = new List<Enums.DeviceID> { (Enums.DeviceID)0xE635, (Enums.DeviceID)0xE361 };
        /// <summary>
        /// Название устройства
        /// </summary>
        public static readonly string ClassDeviceName = "ПИ-001/УП";
        /// <summary>
        /// The version text is static, so the instance property below returns the same string for
        /// every device object.
        /// </summary>
        private static readonly string _classModuleVersion = "0.9.0.0";
        public string ClassModuleVersion { get { return _classModuleVersion; } }
        #endregion const

        #region Property
        /// <summary>
        /// Default image path used until something assigns DevicePicture; the setter raises a
        /// change so a bound view reloads the picture.
        /// </summary>
        private string _devicePicture = "/MainApp;component/Forms/HartDevices/Images/ZENDAVO_TT306H.png";
        public string DevicePicture
        {
            get { return _devicePicture; }
            set 
            {
                _devicePicture = value;
                OnPropertyChanged("DevicePicture");
            }
        }
        private ObservableCollection<string> _transferFunctionList;
        /// <summary>
        /// Built lazily on the first read and then reused; it holds two descriptions, the linear
        /// transfer function and the one for transfer function code 240, in that order.
        /// </summary>
        public ObservableCollection<string> TransferFunctionList
        {
            get
            {
                if (_transferFunctionList == null)
                {
                    _transferFunctionList = new ObservableCollection<String>(new String[]
                    {
                        Enums.GetDescription(Enums.TransferFunction.Linear),
                        Enums.GetDescription((Enums.TransferFunction)240)
                    });
                }
                return _transferFunctionList;
            }
        }

        /// <summary>
        /// Six choices for which measurement a dynamic variable carries; each of PVMapping,
        /// SVMapping, TVMapping and QVMapping gets its own copy of this list.
        /// </summary>
        private static readonly List<string> _varMapTypes = new List<string> { "Сенсор 1", "Сенсор 2", "Температура ХС", "Среднее из 2х сенсоров", "Разница между 2мя сенсорами", "Сумма 2х сенсоров" };
        /// <summary>
        /// Order matters: index i of this list is sent and received as wire code i + 3 for sensor 1
        /// by CS133 and CS132, so index 0 "Cu50" is code 3 and index 9 "Pt1000" is code 12.
        /// </summary>
        private static readonly List<string> _sensorTypes = new List<string> { "Cu50", "50М", "Cu100", "100М", "50П", "Pt100", "100П", "Pt200", "Pt500", "Pt1000", "Ni50", "Ni100", "Ni120", "Ni1000",
            "ТП ПР (B)", "ТП XКн (E)", "ТП ЖК (J)", "ТП ХА (K)", "ТП НН (N)", "ТП ПП (R)", "ТП ПП (S)", "ТП МК (T)", "ТП ХК (L)", "ТП ВР (A)", "ТП ВР (C)", "ТП ВР (D)", "ТП NiCrAuFe", "ТП CuAuFe"};
        /// <summary>
        /// Same sensor names as for sensor 1 but with "Нет сенсора" at index 0, which is sent as
        /// code 0; every other index goes out as i + 2, so "Cu50" at index 1 is code 3, the same
        /// code it has for sensor 1.
        /// </summary>
        private static readonly List<string> _sensor2Types = new List<string> { "Нет сенсора", "Cu50", "50М", "Cu100", "100М", "50П", "Pt100", "100П", "Pt200", "Pt500", "Pt1000", "Ni50", "Ni100", "Ni120", "Ni1000",
            "ТП ПР (B)", "ТП XКн (E)", "ТП ЖК (J)", "ТП ХА (K)", "ТП НН (N)", "ТП ПП (R)", "ТП ПП (S)", "ТП МК (T)", "ТП ХК (L)", "ТП ВР (A)", "ТП ВР (C)", "ТП ВР (D)", "ТП NiCrAuFe", "ТП CuAuFe"};
        /// <summary>
        /// Index i is sent as wire code i + 2 and read back as code minus 2, so "2х проводная" is
        /// code 2 and "4х проводная" is code 4.
        /// </summary>
        private static readonly List<string> _sensorConnectionTypes = new List<string> { "2х проводная", "3х проводная", "4х проводная" };
        /// <summary>
        /// Cold-junction modes are sent and read as the plain list index, with no offset, by CS134
        /// and CS132.
        /// </summary>
        private static readonly List<string> _sensorCJTypes = new List<string> { "Без компенсации", "Встроенная", "Фиксированное значение" };

        /// <summary>
        /// The ObservableCollection constructor copies the static list, so editing one of these
        /// per-instance collections changes neither the static source nor the lists of other
        /// devices.
        /// </summary>
        private ObservableCollection<string> _sensor1СJTypeList = new ObservableCollection<String>(_sensorCJTypes);
        public ObservableCollection<string> Sensor1CJTypeList { get { return _sensor1СJTypeList; } }
        private ObservableCollection<string> _sensor2СJTypeList = new ObservableCollection<String>(_sensorCJTypes);
        public ObservableCollection<string> Sensor2CJTypeList { get { return _sensor2СJTypeList; } }
        private ObservableCollection<string> _sensor1TypeList = new ObservableCollection<String>(_sensorTypes);
        public ObservableCollection<string> Sensor1TypeList { get { return _sensor1TypeList; } }
        private ObservableCollection<string> _sensor2TypeList = new ObservableCollection<String>(_sensor2Types);
        public ObservableCollection<string> Sensor2TypeList { get { return _sensor2TypeList; } }
        private ObservableCollection<string> _sensor1ConnectionSchemeList = new ObservableCollection<String>(_sensorConnectionTypes);
        public ObservableCollection<string> Sensor1ConnectionSchemeList { get { return _sensor1ConnectionSchemeList; } }
        private ObservableCollection<string> _sensor2ConnectionSchemeList = new ObservableCollection<String>(_sensorConnectionTypes);
        public ObservableCollection<string> Sensor2ConnectionSchemeList { get { return _sensor2ConnectionSchemeList; } }

        //Описанние точек линейризации
        public class ReviseData : INotifyPropertyChanged
        {
            /// <summary>
            /// ReviseData holds one sensor's linearization table: a Points list that the Count
            /// setter keeps at exactly Count entries, filled by 235 replies with the measured value
            /// in X and the target in Y.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// The caller name is only a default; the property setters here pass the name
            /// explicitly.
            /// </summary>
            public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }

            /// <summary>
            /// Replacing the collection through the setter leaves Count as it was, while GetSorted
            /// and the 235 reply path index Points assuming it holds at least Count items.
            /// </summary>
            private ObservableCollection<CalibrationPair> _points = new ObservableCollection<CalibrationPair>();
            /// <summary>
            ///     Коллекция точек линейризации
            /// </summary>
            public ObservableCollection<CalibrationPair> Points
            {
                get { return _points; }
                set
                {
                    _points = value;
                    OnPropertyChanged("Points");
                }
            }
            /// <summary>
            /// Default of 16 points; field initializers run before the constructor body, so the
            /// parameterless constructor sees 16 here and creates 16 zero pairs.
            /// </summary>
            private int _count = 16;
            /// <summary>
            ///     количество точек линейризаци
            /// </summary>
            public int Count
            {
                get { return _count; }
                set
                {
                    // The setter trims or pads from the end only: going from 16 to 10 removes the
                    // last 6 pairs, going from 16 to 20 appends 4 pairs of (0, 0), and the pairs
                    // at lower indexes keep their values; setting the current value changes
                    // nothing but still raises the notification.
                    _count = value;

                    if (Points.Count > _count)
                    {
                        var itemsForRemove = Points.Count - _count;
                        for (int i = 0; i < itemsForRemove; i++)
                        {
                            Points.RemoveAt(Points.Count - 1);
                        }
                    }
                    else
                    {
                        var itemsForAdd = _count - Points.Count;
                        for (int i = 0; i < itemsForAdd; i++)
                        {
                            Points.Add(new CalibrationPair(0, 0));
                        }
                    }
                    
                    OnPropertyChanged("Count");
                }
            }

            public ReviseData()
            {
                // Points starts empty, so this fills it directly with Count zero pairs without
                // going through the Count setter and without raising any notification.
                for (int i = 0; i < Count; i++)
                {
                    Points.Add(new CalibrationPair(0, 0));
                }

            }


            public ReviseData(int count)
            {
                // Points is empty at this point, so the Count setter pads it to the requested
                // size; ReviseData(8) ends with 8 pairs of (0, 0).
                Count = count;
            }

            public List<CalibrationPair> GetSorted()
            {
                // Copies the first Count pairs into new CalibrationPair objects and orders them
                // ascending by X, the measured value; OrderBy is stable, so pairs with equal X
                // keep their table order, and zero-padded pairs with X = 0 sort among the real
                // points, e.g. X values 5, 0, 3 come out as 0, 3, 5.
                List<CalibrationPair> tmp = new List<CalibrationPair>();

                for (int i = 0; i < Count; i++)
                {
                    tmp.Add(new CalibrationPair(Points[i].X, Points[i].Y));
                }

                return tmp.OrderBy(o => o.X).ToList();
            }
        }

        //Описание дисплея
        // The replies of 227/229 change a screen's values after the screen is shown, so they notify.
        public class LcdParam : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Assigns and raises PropertyChanged on every call, even when the value is unchanged;
            /// the event name comes from the calling property through CallerMemberName.
            /// </summary>
            private void Set(ref int field, int value, [System.Runtime.CompilerServices.CallerMemberName] string prop = "")
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
            }

            private int _source, _decimalPlace, _showTime;
            /// <summary>
            /// Id does not notify; the constructor sets it once to 1..4, while 227 and 229 replies
            /// address screens by their 0-based position in LcdParams, so screen position 0 has Id
            /// 1.
            /// </summary>
            public int Id { get; set; }
            public int Source { get { return _source; } set { Set(ref _source, value); } }
            public int DecimalPlace { get { return _decimalPlace; } set { Set(ref _decimalPlace, value); } }
            public int ShowTime { get { return _showTime; } set { Set(ref _showTime, value); } }
        }

        /// <summary>
        /// The constructor fills this with four screens; the 227 reply writes indexes 0 to 3
        /// directly, so a replacement list must hold at least four entries.
        /// </summary>
        public ObservableCollection<LcdParam> LcdParams { get; set; }
        /// <summary>
        /// Two tables of 16 points each, indexed by the sensor byte of 234 and 235 replies: 0 for
        /// the first sensor and 1 for the second, matching how CS132 maps sensor bytes to the
        /// Sensor1 and Sensor2 properties.
        /// </summary>
        private ReviseData[] _revise = new ReviseData[]
        {
            new ReviseData(), new ReviseData()
        };
        /// <summary>
        /// The setter raises no change notification; a replacement array needs at least two entries
        /// for replies that carry sensor byte 1.
        /// </summary>
        public ZENDAVO_TT306H.ReviseData[] Revise
        {
            get { return _revise; }
            set { _revise = value; }
        }
        private int _reviseSelectedSensor = 0;
        public int ReviseSelectedSensor
        {
            get { return _reviseSelectedSensor; }
            set 
            {
                _reviseSelectedSensor = value;
                OnPropertyChanged("ReviseSelectedSensor");
            }
        }

        #region 131_ComandVars
        /// <summary>
        /// Backing fields for both sensors, filled by the CS132 reply; the Sensor1 fields take
        /// replies with sensor byte 0 and the Sensor2 fields those with sensor byte 1.
        /// </summary>
        protected float _sensor1UpperLimit;
        protected float _sensor2UpperLimit;
        protected float _sensor1LowLimit;
        protected float _sensor2LowLimit;
        protected float _sensor1MinSpan;
        protected float _sensor2MinSpan;
        protected int _sensor1Status;
        protected int _sensor2Status;
        /// <summary>
        /// Setters are protected, so outside code only reads these values, which change when a
        /// command reply is parsed; each set raises a change for the view.
        /// </summary>
        public float Sensor1UpperLimit
        {
            get { return _sensor1UpperLimit; }
            protected set
            {
                _sensor1UpperLimit = value;
                OnPropertyChanged("Sensor1UpperLimit");
            }
        }
        public float Sensor2UpperLimit
        {
            get { return _sensor2UpperLimit; }
            protected set
            {
                _sensor2UpperLimit = value;
                OnPropertyChanged("Sensor2UpperLimit");
            }
        }
        public float Sensor1LowLimit
        {
            get { return _sensor1LowLimit; }
            protected set
            {
                _sensor1LowLimit = value;
                OnPropertyChanged("Sensor1LowLimit");
            }
        }
        public float Sensor2LowLimit
        {
            get { return _sensor2LowLimit; }
            protected set
            {
                _sensor2LowLimit = value;
                OnPropertyChanged("Sensor2LowLimit");
            }
        }
        public float Sensor1MinSpan
        {
            get { return _sensor1MinSpan; }
            protected set
            {
                _sensor1MinSpan = value;
                OnPropertyChanged("Sensor1MinSpan");
            }
        }
        public float Sensor2MinSpan
        {
            get { return _sensor2MinSpan; }
            protected set
            {
                _sensor2MinSpan = value;
                OnPropertyChanged("Sensor2MinSpan");
            }
        }
        /// <summary>
        /// Cold-junction fixed values start at 20 and are overwritten by CS131 and CS132 replies.
        /// </summary>
        protected float _sensor1CJFixedValue = 20;
        protected float _sensor2CJFixedValue = 20;
        public float Sensor1CJFixedValue
        {
            get { return _sensor1CJFixedValue; }
            protected set
            {
                _sensor1CJFixedValue = value;
                OnPropertyChanged("Sensor1CJFixedValue");
            }
        }
        public float Sensor2CJFixedValue
        {
            get { return _sensor2CJFixedValue; }
            protected set
            {
                _sensor2CJFixedValue = value;
                OnPropertyChanged("Sensor2CJFixedValue");
            }
        }
        /// <summary>
        /// R0 correction factors start at 1 and are overwritten by CS135 and CS132 replies.
        /// </summary>
        protected float _sensor1R0Correction = 1;
        protected float _sensor2R0Correction = 1;
        public float Sensor1R0Correction
        {
            get { return _sensor1R0Correction; }
            protected set
            {
                _sensor1R0Correction = value;
                OnPropertyChanged("Sensor1R0Correction");
            }
        }
        public float Sensor2R0Correction
        {
            get { return _sensor2R0Correction; }
            protected set
            {
                _sensor2R0Correction = value;
                OnPropertyChanged("Sensor2R0Correction");
            }
        }
        /// <summary>
        /// Holds the index into Sensor1TypeList, not the wire code; the replies subtract the wire
        /// offset before storing it.
        /// </summary>
        private int _sensor1Type;
        public int Sensor1Type
        {
            get { return _sensor1Type; }
            protected set
            {
                _sensor1Type = value;
                OnPropertyChanged("Sensor1Type");
            }
        }
        private int _sensor1CJType;
        public int Sensor1CJType
        {
            get { return _sensor1CJType; }
            protected set
            {
                _sensor1CJType = value;
                OnPropertyChanged("Sensor1CJType");
            }
        }
        private int _sensor2Type;
        public int Sensor2Type
        {
            get { return _sensor2Type; }
            protected set
            {
                _sensor2Type = value;
                OnPropertyChanged("Sensor2Type");
            }
        }
        private int _sensor2CJType;
        public int Sensor2CJType
        {
            get { return _sensor2CJType; }
            protected set
            {
                _sensor2CJType = value;
                OnPropertyChanged("Sensor2CJType");
            }
        }
        /// <summary>
        /// Holds the index into the connection list, computed as the wire code minus 2, so a raw
        /// code of 1 would give -1, which matches no entry.
        /// </summary>
        private int _sensor1Connection;
        public int Sensor1Connection
        {
            get { return _sensor1Connection; }
            protected set
            {
                _sensor1Connection = value;
                OnPropertyChanged("Sensor1Connection");
            }
        }

        private int _sensor2Connection;
        public int Sensor2Connection
        {
            get { return _sensor2Connection; }
            protected set
            {
                _sensor2Connection = value;
                OnPropertyChanged("Sensor2Connection");
            }
        }
        public string Sensor1Status
        {
            get
            {
                // Only exact single-bit codes have text; a combination such as 0x03 or 0x05 falls
                // to the default branch and is shown as the number, "3" or "5".
                switch (_sensor1Status)
                {
                    case 0x00: return "Ок";
                    case 0x01: return "Ниже диапазона";
                    case 0x02: return "Выше диапазона";
                    case 0x04: return "Обрыв";
                    case 0x08: return "Короткое замыкание";
                    case 0x10: return "Ошибка конфигурации";
                    case 0x20: return "Ошибка данных";
                    case 0x40: return "Ошибка ХС";
                    case 0x80: return "Ошибка АЦП";
                    default: return _sensor1Status.ToString();

                }
            }
            // The value is parsed back with Convert.ToInt32; CS132 passes a byte formatted as
            // decimal text, so parsing succeeds, while a non-numeric string would throw
            // FormatException.
            protected set
            {
                _sensor1Status = Convert.ToInt32(value);
                OnPropertyChanged("Sensor1Status");
            }
        }
        public string Sensor2Status
        {
            get
            {
                switch (_sensor2Status)
                {
                    case 0x00: return "Ок";
                    case 0x01: return "Ниже диапазона";
                    case 0x02: return "Выше диапазона";
                    case 0x04: return "Обрыв";
                    case 0x08: return "Короткое замыкание";
                    case 0x10: return "Ошибка конфигурации";
                    case 0x20: return "Ошибка данных";
                    case 0x40: return "Ошибка ХС";
                    case 0x80: return "Ошибка АЦП";
                    default: return _sensor2Status.ToString();

                }
            }
            protected set
            {
                _sensor2Status = Convert.ToInt32(value);
                OnPropertyChanged("Sensor2Status");
            }
        }

        #endregion 131_ComandVars

        #region 142_ComandVars
        /// <summary>
        /// Loop current defaults of 3.6 for the low error level and 3.8 and 20.5 for the saturation
        /// limits are shown until CS219 and CS213 replies replace them.
        /// </summary>
        protected float _loopErrorLowValue = 3.6f;
        protected float _loopSaturationLowValue = 3.8f;
        protected float _loopSaturationHightValue = 20.5f;
        private ObservableCollection<string> _loopAlarmLevelList;
        /// <summary>
        /// Built lazily on first read and then reused; it holds the descriptions for the low and
        /// the high alarm level, in that order.
        /// </summary>
        public ObservableCollection<string> LoopAlarmLevelList
        {
            get
            {
                if (_loopAlarmLevelList == null)
                {
                    _loopAlarmLevelList = new ObservableCollection<String>(new String[]
                    {
                        Enums.GetDescription(Enums.AlarmLevel.Low),
                        Enums.GetDescription(Enums.AlarmLevel.High)
                    });
                }
                return _loopAlarmLevelList;
            }
        }

        private ObservableCollection<string> _pvUnitsList;
        /// <summary>
        /// Built lazily on first read; it holds six descriptions: Celsius, Fahrenheit and the
        /// descriptions of unit codes 34 to 37, which are cast from raw numbers.
        /// </summary>
        public ObservableCollection<string> PVUnitsList
        {
            get
            {
                if (_pvUnitsList == null)
                {
                    _pvUnitsList = new ObservableCollection<String>(new String[]
                    {
                        Enums.GetDescription(Enums.UnitsCodes.Celsius),
                        Enums.GetDescription(Enums.UnitsCodes.Fahrenheit),
                        Enums.GetDescription((Enums.UnitsCodes)34),
                        Enums.GetDescription((Enums.UnitsCodes)35),
                        Enums.GetDescription((Enums.UnitsCodes)36),
                        Enums.GetDescription((Enums.UnitsCodes)37)
                    });
                }
                return _pvUnitsList;
            }
        }

        /// <summary>
        /// Each dynamic variable gets its own copy of the six mapping choices, so the four lists
        /// can be edited independently of each other.
        /// </summary>
        private ObservableCollection<string> _pvMapping = new ObservableCollection<String>(_varMapTypes);
        public ObservableCollection<string> PVMapping { get { return _pvMapping; } }
        private ObservableCollection<string> _svMapping = new ObservableCollection<String>(_varMapTypes);
        public ObservableCollection<string> SVMapping { get { return _svMapping; } }
        private ObservableCollection<string> _tvMapping = new ObservableCollection<String>(_varMapTypes);
        public ObservableCollection<string> TVMapping { get { return _tvMapping; } }
        private ObservableCollection<string> _qvMapping = new ObservableCollection<String>(_varMapTypes);
        public ObservableCollection<string> QVMapping { get { return _qvMapping; } }

        public float LoopErrorLowValue
        {
            get { return _loopErrorLowValue; }
            protected set
            {
                _loopErrorLowValue = value;
                OnPropertyChanged("LoopErrorLowValue");
            }
        }
        public float LoopSaturationLowValue
        {
            get { return _loopSaturationLowValue; }
            protected set
            {
                _loopSaturationLowValue = value;
                OnPropertyChanged("LoopSaturationLowValue");
            }
        }

        public float LoopSaturationHightValue
        {
            get { return _loopSaturationHightValue; }
            protected set
            {
                _loopSaturationHightValue = value;
                OnPropertyChanged("LoopSaturationHightValue");
            }
        }
        #endregion 142_ComandVars

        #region 146_ComandVars
        /// <summary>
        /// Backing fields filled by single-byte or float replies: _hotBack by 185, _driftMode by
        /// 146, _driftAlarmRule by 148, _driftSetPoint by 150, _driftDiagnostic by 152,
        /// _isReverseCurrent by 139 and _displayInversion by 231.
        /// </summary>
        protected int _hotBack;
        protected int _driftMode;
        protected int _driftAlarmRule;
        /// <summary>
        /// The drift set point shows 1.0 until a 150 or 151 reply replaces it.
        /// </summary>
        protected float _driftSetPoint = 1.0f;
        protected int _driftDiagnostic;
        protected bool _isReverseCurrent;
        protected int _displayInversion;
        public int HotBack
        {
            get { return _hotBack; }
            protected set
            {
                _hotBack = value;
                OnPropertyChanged("HotBack");
            }
        }
        public int DriftMode
        {
            get { return _driftMode; }
            protected set
            {
                _driftMode = value;
                OnPropertyChanged("DriftMode");
            }
        }
        public int DriftAlarmRule
        {
            get { return _driftAlarmRule; }
            protected set
            {
                _driftAlarmRule = value;
                OnPropertyChanged("DriftAlarmRule");
            }
        }
        public float DriftSetPoint
        {
            get { return _driftSetPoint; }
            protected set
            {
                _driftSetPoint = value;
                OnPropertyChanged("DriftSetPoint");
            }
        }
        public int DriftDiagnostic
        {
            get { return _driftDiagnostic; }
            protected set
            {
                _driftDiagnostic = value;
                OnPropertyChanged("DriftDiagnostic");
            }
        }

        public bool IsReverseCurrent
        {
            get { return _isReverseCurrent; }
            protected set
            {
                _isReverseCurrent = value;
                OnPropertyChanged("IsReverseCurrent");
            }
        }

        public int DisplayInversion
        {
            get { return _displayInversion; }
            protected set
            {
                _displayInversion = value;
                OnPropertyChanged("DisplayInversion");
            }
        }
        #endregion 146_ComandVars

        /// <summary>
        /// Every command number that has a request and reply pair in this class has one entry here;
        /// 234 and 235 each cover both reading and writing because a leading flag byte picks the
        /// direction; the field is public, static and not readonly, so it is shared by all
        /// instances and can be reassigned.
        /// </summary>
        public static Dictionary<int, string> SpecialCommandsDescription = new Dictionary<int, string>()
        {
            {131, "Установить значение компенсации ХС" },
            {132, "Считать параметры сенсора" },
            {133, "Записать параметры сенсора" },
            {134, "Записать параметры ХС" },
            {135, "Записать коррекцию R0" },

            {139, "Считать обратную зависимость токовой петли" },
            {140, "Записать обратную зависимость токовой петли" },
            {146, "Считать режим работы дрейфа" },
            {147, "Записать режим работы дрейфа" },
            {148, "Считать правило аварии дрейфа" },
            {149, "Записать правило аварии дрейфа" },
            {150, "Считать уставку дрейфа" },
            {151, "Записать уставку дрейфа" },
            {152, "Считать диагностику дрейфа" },

            {185, "Считать активность горячего резервирования" },
            {186, "Записать активность горячего резервирования" },
            {188, "Заводские параметры" },

            {213, "Считать значения тока насыщения токовой петли" },
            {214, "Записать значения тока насыщения токовой петли" },

            {217, "Считать уровень ошибки токовой петли" },
            {218, "Записать уровень ошибки токовой петли" },
            {219, "Считать значения тока ошибки токовой петли" },
            {220, "Записать значения тока ошибки токовой петли" },

            {227, "Считать время отображения экрана дисплея" },
            {228, "Записать время отображения экрана дисплея" },
            {229, "Считать параметры экрана дисплея" },
            {230, "Записать параметры экрана дисплея" },
            {231, "Считать актвность поворота экрана дисплея" },
            {232, "Записать актвность поворота экрана дисплея" },

            {234, "Считать / Записать кол-во точек линеаризации" },
            {235, "Считать / Записать точку линеаризации" },
        };

        #endregion Property


        #region Commands
        //Установки по умолчанию
        public ZENDAVO_TT306H()
        {
            // Sets the polling address limit to 64 and the reply timeout to 1000, then builds the
            // four display screen entries that the display replies expect.
            MaxPollingAddr = 64;
            AnswerTimeOut = 1000;

            // Four screens at list positions 0 to 3 with Ids 1 to 4; the 227 handler writes all
            // four positions, and the 229 handler rejects screen numbers of 4 or more.
            LcdParams = new ObservableCollection<LcdParam>();
            LcdParams.Add(new LcdParam());
            LcdParams.Add(new LcdParam());
            LcdParams.Add(new LcdParam());
            LcdParams.Add(new LcdParam());
            LcdParams[0].Id = 1;
            LcdParams[1].Id = 2;
            LcdParams[2].Id = 3;
            LcdParams[3].Id = 4;
        }

        //Читаем токовую зависимость
        public bool CS139_ReadCurretReversal()
        {
            // Common request pattern: an empty payload for a read, the frame queued for sending,
            // and ProcessingCommandCount set to the queue length including this frame; the method
            // always returns true, because it only queues and does not wait for a reply.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 139, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS139_ReadCurretReversal(List<byte> data)
        {
            // Needs one byte; any nonzero value means reversed, so both 0x01 and 0xFF set
            // IsReverseCurrent to true, and an empty payload returns false and changes nothing.
            if (data.Count >= 1)
            {
                IsReverseCurrent = (data[0] != 0);

                return true;
            }

            return false;
        }

        //Установка токовой зависимости
        public bool CS140_SetCurrentReversal(bool IsReverse)
        {
            // Two-byte payload: a leading 1, then the flag as 0 or 1.
            List<byte> req = new List<byte>()
            {
                1,
                (byte)(IsReverse ? 1 : 0),
            };
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 140, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS140_SetCurrentReversal(List<byte> data)
        {
            // The 140 reply is parsed with the 139 layout, with the flag read from the first byte.
            return CS139_ReadCurretReversal(data);
        }

        //Читаем значения токовой насыщения
        public bool CS213_ReadCurrentLevelSaturation()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 213, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS213_ReadCurrentLevelSaturation(List<byte> data)
        {
            // Two 4-byte floats, low at offset 0 and high at offset 4, so at least 8 bytes are
            // needed; extra bytes are ignored, and each GetFloat call is given a fresh array copy
            // of the list.
            if (data.Count >= 8)
            {
                LoopSaturationLowValue = Converter.GetFloat(data.ToArray(), 0);
                LoopSaturationHightValue = Converter.GetFloat(data.ToArray(), 4);
                return true;
            }

            return false;
        }
        //Установка значений токовой насыщения
        public bool CS214_SetCurrentSaturationValues(float lowValue, float highValue)
        {
            // Payload is the low value then the high value, 8 bytes in the same order the 213
            // reply is read.
            List<byte> req = new List<byte>();
            req.AddRange(Converter.SetFloat(lowValue));
            req.AddRange(Converter.SetFloat(highValue));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 214, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS214_SetCurrentSaturationValues(List<byte> data)
        {
            // The 214 reply shares the 213 layout, so it updates both saturation values.
            return CS213_ReadCurrentLevelSaturation(data);
        }

        //Чтение статуса токовой ошибки
        public bool CS217_ReadCurrentLevelError()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 217, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS217_ReadCurrentLevelError(List<byte> data)
        {
            // The first byte is cast to Enums.AlarmLevel without a range check and stored in
            // AlarmLevel.
            if (data.Count >= 1)
            {
                AlarmLevel = (Enums.AlarmLevel)data[0];
                return true;
            }

            return false;
        }

        //Установка статуса токовой ошибки
        public bool CS218_SetCurrentErrorLevel(Enums.AlarmLevel code)
        {
            // Two-byte payload: a leading 1, then the alarm level code.
            List<byte> req = new List<byte>()
            {
                1,
                (byte)code
            };
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 218, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS218_SetCurrentErrorLevel(List<byte> data)
        {
            // The 218 reply is read through the 217 handler, so the level comes from the first
            // byte.
            return CS217_ReadCurrentLevelError(data);
        }

        //Чтение значений тока токовой ошибки
        public bool CS219_ReadCurrentErrorValues()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 219, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS219_ReadCurrentErrorValues(List<byte> data)
        {
            // Low error current at offset 0 and high at offset 4, stored in LoopErrorLowValue and
            // LoopErrorHightValue; fewer than 8 bytes returns false.
            if (data.Count >= 8)
            {
                LoopErrorLowValue = Converter.GetFloat(data.ToArray(), 0);
                LoopErrorHightValue = Converter.GetFloat(data.ToArray(), 4);
                return true;
            }

            return false;
        }

        //Установка значений тока токовой ошибки
        public bool CS220_SetCurrentErrorValues(float lowValue, float highValue)
        {
            // Payload is the low float then the high float, matching the order the 219 reply uses.
            List<byte> req = new List<byte>();
            req.AddRange(Converter.SetFloat(lowValue));
            req.AddRange(Converter.SetFloat(highValue));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 220, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS220_SetCurrentErrorValues(List<byte> data)
        {
            return CS219_ReadCurrentErrorValues(data);
        }

        //Установка фиксированного значения температуры холодного спая
        public bool CS131_SetCJFixedValue(int sensorNum, float value)
        {
            // Five-byte payload: the sensor number as one byte, then the fixed cold-junction
            // temperature as a 4-byte float.
            List<byte> req = new List<byte>()
            {
                (byte)sensorNum
            };
            
            req.AddRange(Converter.SetFloat(value));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 131, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS131_SetCJFixedValue(List<byte> data)
        {
            // Needs 5 bytes: the sensor byte, then the float at offset 1; sensor byte 0 updates
            // sensor 1 and byte 1 updates sensor 2, and any other sensor byte still returns true
            // without changing anything.
            if (data.Count >= 5)
            {
                byte sensorNum = data[0];

                if (sensorNum == 0) 
                {
                    Sensor1CJFixedValue = Converter.GetFloat(data.ToArray(), 1);
                }

                if (sensorNum == 1) 
                {
                    Sensor2CJFixedValue = Converter.GetFloat(data.ToArray(), 1);
                }
                
                return true;
            }

            return false;
        }

        //чтение параметров сенсора
        public bool CS132_ReadSensorParams(int sensorNum)
        {
            // The read request carries only the sensor number byte; the reply carries the full
            // parameter block.
            List<byte> req = new List<byte>()
            {
                (byte)sensorNum
            };

           
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 132, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS132_ReadSensorParams(List<byte> data)
        {
            // Reply layout: bytes 0 to 4 are sensor, type, connection, cold-junction type and
            // status, bytes 5 to 8 are not read, and five floats start at 9, 13, 17, 21 and 25, so
            // the last float ends at byte 28 and 29 bytes are required.
            if (data.Count >= 29)
            {
                byte sensorNum = data[0];
                
                if (sensorNum == 0)
                {
                    int sensor1Type = data[1];
                    // For sensor 1, wire codes of 3 and above map to list index code minus 3, so
                    // code 12 becomes index 9, "Pt1000"; codes 0 to 2 are stored unchanged.
                    if (sensor1Type >= 3)
                    {
                        sensor1Type = sensor1Type - 3;
                    }
                    Sensor1Type = sensor1Type;
                    // Wire code minus 2 gives the connection list index, so code 3 is index 1, "3х
                    // проводная".
                    Sensor1Connection = data[2] - 2;
                    Sensor1CJType = data[3];
                    // The status byte is passed as decimal text, and the Sensor1Status setter
                    // parses it back into the integer code.
                    Sensor1Status = data[4].ToString();
                    Sensor1CJFixedValue = Converter.GetFloat(data.ToArray(), 9);
                    Sensor1R0Correction = Converter.GetFloat(data.ToArray(), 13);
                    Sensor1UpperLimit = Converter.GetFloat(data.ToArray(), 17);
                    Sensor1LowLimit = Converter.GetFloat(data.ToArray(), 21);
                    Sensor1MinSpan = Converter.GetFloat(data.ToArray(), 25);
                }
                   

                if (sensorNum == 1)
                {
                    int sensor2Type = data[1];
                    // For sensor 2 the offset is 2 because its list has an extra first entry: wire
                    // code 3 becomes index 1, "Cu50", and codes 0 to 2 are stored unchanged.
                    if (sensor2Type >= 3)
                    {
                        sensor2Type = sensor2Type - 2;
                    }
                    Sensor2Type = sensor2Type;
                    Sensor2Connection = data[2] - 2;
                    Sensor2CJType = data[3];
                    Sensor2Status = data[4].ToString();
                    Sensor2CJFixedValue = Converter.GetFloat(data.ToArray(), 9);
                    Sensor2R0Correction = Converter.GetFloat(data.ToArray(), 13);
                    Sensor2UpperLimit = Converter.GetFloat(data.ToArray(), 17);
                    Sensor2LowLimit = Converter.GetFloat(data.ToArray(), 21);
                    Sensor2MinSpan = Converter.GetFloat(data.ToArray(), 25);
                }
                

                return true;
            }

            return false;
        }

        //Запись параметров сенсора
        public bool CS133_SetSensorType(int sensorNum, int sensorType, int sensorConnection)
        {
            // Payload is the sensor number, the wire type code and the connection code, which is
            // the list index plus 2.
            List<byte> req = new List<byte>();
            req.Add((byte)sensorNum);

            // Sensor 0 always adds 3, and any other sensor number adds 2 only for a nonzero index,
            // so "Нет сенсора" goes out as 0; Pt100 becomes code 8 either way, from index 5 for
            // sensor 1 or index 6 for sensor 2.
            if (sensorNum == 0)
            {
                sensorType += 3;
            }
            else if (sensorType > 0)
            {
                sensorType += 2;
            }

            req.Add((byte)sensorType);
            req.Add((byte)(sensorConnection + 2));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 133, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS133_SetSensorType(List<byte> data)
        {
            // Needs 3 bytes: the sensor, the type code and the connection code; sensor byte 0 uses
            // the same reverse mapping as the 132 reply.
            if (data.Count >= 3)
            {
                byte sensorNum = data[0];

                if (sensorNum == 0)
                {
                    int sensor1Type = data[1];
                    if (sensor1Type >= 3)
                    {
                        sensor1Type = sensor1Type - 3;
                    }
                    Sensor1Type = sensor1Type;
                    Sensor1Connection = data[2] - 2;
                }
                

                if (sensorNum == 1)
                {
                    int sensor2Type = data[1];
                    // For sensor 2 any nonzero code loses 2, so code 8 becomes index 6, Pt100, and
                    // code 0 stays index 0, "Нет сенсора".
                    if (sensor2Type > 0)
                    {
                        sensor2Type = sensor2Type - 2;
                    }
                    Sensor2Type = sensor2Type;
                    Sensor2Connection = data[2] - 2;
                }
                
                return true;
            }

            return false;
        }

        //Установка типа холодного спая
        public bool CS134_SetCJType(int sensorNum, int cjType)
        {
            // Two-byte payload: the sensor number, then the cold-junction list index sent without
            // any offset.
            List<byte> req = new List<byte>();
            req.Add((byte)sensorNum);
            req.Add((byte)cjType);
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 134, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS134_SetCJType(List<byte> data)
        {
            // Needs 2 bytes; the second byte is stored directly as the cold-junction index of the
            // sensor named by the first byte.
            if (data.Count >= 2)
            {
                byte sensorNum = data[0];

                if (sensorNum == 0)
                {
                    Sensor1CJType = data[1];
                }


                if (sensorNum == 1)
                {
                    Sensor2CJType = data[1];
                }

                return true;
            }

            return false;
        }

        //Корректи R0
        public bool CS135_SetR0Correction(int sensorNum, float value)
        {
            // Five-byte payload: the sensor number, then the R0 correction factor as a 4-byte
            // float.
            List<byte> req = new List<byte>()
            {
                (byte)sensorNum
            };

            req.AddRange(Converter.SetFloat(value));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 135, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;

        }
        public bool CS135_SetR0Correction(List<byte> data)
        {
            // Same layout as the 131 reply: the sensor byte, then the float at offset 1; sensor
            // bytes other than 0 and 1 return true without any change.
            if (data.Count >= 5)
            {
                byte sensorNum = data[0];

                if (sensorNum == 0)
                {
                    Sensor1R0Correction = Converter.GetFloat(data.ToArray(), 1);
                }
                
                if (sensorNum == 1)
                {
                    Sensor2R0Correction = Converter.GetFloat(data.ToArray(), 1);
                }

                return true;
            }

            return false;
        }

        //Чтение режима дрейфа
        public bool CS146_ReadDriftMode()
        {
            // Reads the drift mode; like every other read request here it only queues the frame,
            // and the value arrives later through the reply overload.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 146, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS146_ReadDriftMode(List<byte> data)
        {
            if (data.Count >= 1)
            {
                // The mode byte is stored as is, with no offset.
                DriftMode = data[0];
                return true;
            }

            return false;
        }

        //Установка режима дрейфа
        public bool CS147_SetDriftMode(int driftMode)
        {
            // A one-byte payload carrying the mode; the 147 reply reuses the 146 handler.
            List<byte> req = new List<byte>()
            {
                (byte)driftMode,
            };
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 147, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS147_SetDriftMode(List<byte> data)
        {
            return CS146_ReadDriftMode(data);
        }

        //Чтение правила аварии дрейфа
        public bool CS148_ReadDriftAlarmRule()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 148, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS148_ReadDriftAlarmRule(List<byte> data)
        {
            if (data.Count >= 1)
            {
                // The device counts alarm rules from 1 and the property from 0, so raw 1 becomes
                // 0, and a raw 0 would become -1.
                DriftAlarmRule = data[0] - 1;
                return true;
            }

            return false;
        }

        //Установка правила аварии дрейфа
        public bool CS149_SetDriftAlarmRule(int driftAlarmRule)
        {
            // Adds back the offset removed by the 148 handler, so rule 0 is sent as byte 1 and
            // rule 2 as byte 3.
            List<byte> req = new List<byte>()
            {
                (byte)(driftAlarmRule + 1),
            };
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 149, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS149_SetDriftAlarmRule(List<byte> data)
        {
            return CS148_ReadDriftAlarmRule(data);
        }

        //Чтение уставки дрейфа
        public bool CS150_ReadDriftSetPoint()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 150, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS150_ReadDriftSetPoint(List<byte> data)
        {
            if (data.Count >= 4)
            {
                // The set point is a 4-byte float at offset 0, so at least 4 bytes are needed.
                DriftSetPoint = Converter.GetFloat(data.ToArray(), 0);

                return true;
            }

            return false;
        }

        //Установка уставки дрейфа
        public bool CS151_SetDriftSetPoint(float value)
        {
            List<byte> req = new List<byte>();
            // The payload is only the 4-byte float, the same layout the 150 reply uses, which lets
            // the 151 reply reuse that handler.
            req.AddRange(Converter.SetFloat(value));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 151, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS151_SetDriftSetPoint(List<byte> data)
        {
            return CS150_ReadDriftSetPoint(data);
        }

        //Чтение диагностики дрейфа
        public bool CS152_ReadDriftDiagnostic()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 152, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS152_ReadDriftDiagnostic(List<byte> data)
        {
            if (data.Count >= 1)
            {
                // The diagnostic byte is stored as a raw number; 152 has no write counterpart
                // here.
                DriftDiagnostic = data[0];
                return true;
            }

            return false;
        }

        //Чтение горячего резервирования
        public bool CS185_ReadHotBack()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 185, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS185_ReadHotBack(List<byte> data)
        {
            if (data.Count >= 1)
            {
                // The byte is stored as an int even though the 186 request takes a bool, so values
                // other than 0 and 1 are kept as they are.
                HotBack = data[0];
                return true;
            }

            return false;
        }

        //установка горячего резервирования
        public bool CS186_SetHotBack(bool hotBack)
        {
            // A one-byte payload, 1 for on and 0 for off.
            List<byte> req = new List<byte>()
            {
                (byte)(hotBack ? 1 : 0),
            };
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 186, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS186_SetHotBack(List<byte> data)
        {
            return CS185_ReadHotBack(data);
        }

        //Команда возврата к заводской настройке
        public bool CS188_SaveRestoreFactory(bool isSaveToFactory)
        {
            // The payload is the single byte 24; when isSaveToFactory is true the method returns
            // false without queuing anything or touching ProcessingCommandCount, so only the
            // restore path sends a frame.
            List<byte> req = new List<byte>()
            {
                24,
            };
            if (isSaveToFactory)
            {
                return false;
            }
            else 
            {
                _sendMessages.Enqueue(new Frame(GetLongAdress(), 188, new List<byte>(req)));
            }
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS188_SaveRestoreFactory(List<byte> data)
        {
            // Any reply with at least one byte counts as success; nothing from the payload is
            // stored.
            if (data.Count >= 1)
            {
                return true;
            }

            return false;
        }

        //Чтение времени отображения каждого экрана
        public bool CS227_ReadDisplayShowTime()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 227, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS227_ReadDisplayShowTime(List<byte> data)
        {
            // One unsigned 32-bit value at offset 0 is cast to int and copied to all four screens,
            // because the device reports a single show time rather than one per screen.
            if (data.Count >= 4)
            {
                LcdParams[0].ShowTime = (int)Converter.GetUint32(data.ToArray(), 0);
                LcdParams[1].ShowTime = (int)Converter.GetUint32(data.ToArray(), 0);
                LcdParams[2].ShowTime = (int)Converter.GetUint32(data.ToArray(), 0);
                LcdParams[3].ShowTime = (int)Converter.GetUint32(data.ToArray(), 0);

                return true;
            }

            return false;
        }

        //Установить время отображения экрана
        public bool CS228_SetDisplayShowTime(int time)
        {
            List<byte> req = new List<byte>();
            // The time is sent as a 4-byte unsigned value with no screen number, matching the
            // single value the 227 reply returns.
            req.AddRange(Converter.SetUInt((uint)time));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 228, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS228_SetDisplayShowTime(List<byte> data)
        {
            return CS227_ReadDisplayShowTime(data);
        }

        //Счтиать параметры экрана
        public bool CS229_ReadDisplayScreenParams(int screenNum)
        {
            // The request carries the 0-based screen number that the reply uses as its index into
            // LcdParams.
            List<byte> req = new List<byte>();
            req.Add((byte)screenNum);
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 229, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS229_ReadDisplayScreenParams(List<byte> data)
        {
            if (data.Count >= 3)
            {
                // The screen byte is used directly as a 0-based index, so screen 2 updates
                // LcdParams[2], which has Id 3; a byte is never negative, so only the upper bound
                // is checked, and 4 or more returns false with no change.
                int num = data[0];
                if (num < LcdParams.Count)
                {
                    LcdParams[num].Source = data[1];
                    LcdParams[num].DecimalPlace = data[2];
                }
                else 
                {
                    return false;
                }

                return true;
            }

            return false;
        }
        //Установить параметры экрана
        public bool CS230_SetDisplayScreenParams(int num, int source, int decimalPlace)
        {
            // Three-byte payload: screen number, source and decimal places, in the same order the
            // 229 reply is read.
            List<byte> req = new List<byte>();
            req.Add((byte)num);
            req.Add((byte)source);
            req.Add((byte)decimalPlace);
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 230, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS230_SetDisplayScreenParams(List<byte> data)
        {
            // The 230 reply is parsed as a 229 reply, so it updates source and decimal places for
            // the returned screen.
            return CS229_ReadDisplayScreenParams(data);

        }

        //Чтение поворота экрана
        public bool CS231_ReadDisplayInversion()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 231, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS231_ReadDisplayInversion(List<byte> data)
        {
            if (data.Count >= 1)
            {
                // The inversion flag is stored as a raw byte value.
                DisplayInversion = data[0];

                return true;
            }

            return false;
        }

        //Запись поворота экрана
        public bool CS232_WriteDisplayInversion(bool IsDisplayInverse)
        {
            // A one-byte payload, 1 for inverted and 0 for normal.
            List<byte> req = new List<byte>()
            {
                (byte)(IsDisplayInverse ? 1 : 0),
            };
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 232, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool CS232_WriteDisplayInversion(List<byte> data)
        {
            return CS231_ReadDisplayInversion(data);
        }

        //Установить кол-во точек линеаризации
        public bool CS234_ReadSetReviseCount(int sensorNum, int numCount)
        {
            // The write form sends a leading 1, the sensor number and the new point count, each as
            // one byte.
            List<byte> req = new List<byte>()
            {
                1,
                (byte)sensorNum,
                (byte)numCount
            };
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 234, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        //Считать кол-во точек линеаризации
        public bool CS234_ReadSetReviseCount(int sensorNum)
        {
            // The read form shares command 234 with the write form, and its leading 0 and trailing
            // 0 count tell the two apart.
            List<byte> req = new List<byte>()
            {
                (byte)0,
                (byte)sensorNum,
                (byte)0
            };
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 234, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        //Обработка ответа на команду 234
        public bool CS234_ReadSetReviseCount(List<byte> data)
        {
            // Needs 3 bytes: the flag, the sensor number and the point count.
            if (data.Count >= 3)
            {
                bool isRead = data[0] == 1;
                byte sensorNum = data[1];
                byte numCount = data[2];

                // The Count setter resizes that sensor's point list first; sensor bytes other than
                // 0 and 1 fall outside the two-element Revise array and throw
                // IndexOutOfRangeException.
                Revise[sensorNum].Count = numCount;

                // When the first byte is not 1, a 235 read is queued for every point of the
                // resized list, so a count of 5 queues reads for indexes 0 to 4, which go out as
                // point numbers 1 to 5; when the first byte is 1 the list is only resized.
                if (!isRead)
                {
                    for (int i = 0; i < Revise[sensorNum].Count; i++)
                    {
                        CS235_ReadSetRevisePoint(sensorNum, i);
                    }
                }

                return true;
            }

            return false;
        }

        //Чтение точек линеаризации
        public bool CS235_ReadSetRevisePoint(int sensorNum, int numPoint)
        {
            // The device numbers points from 1, so list index 0 is sent as point 1; the leading 0
            // marks a read.
            List<byte> req = new List<byte>()
            {
                0,
                (byte)sensorNum,
                (byte)(numPoint + 1),
            };
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 235, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        //Установка точек линеаризации
        public bool CS235_ReadSetRevisePoint(int sensorNum, int numPoint, float target, float measured)
        {
            // The leading 1 marks a write; the payload is 11 bytes, with the target float placed
            // before the measured float.
            List<byte> req = new List<byte>()
            {
                1,
                (byte)sensorNum,
                (byte)(numPoint + 1),
            };
            req.AddRange(Converter.SetFloat(target));
            req.AddRange(Converter.SetFloat(measured));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 235, new List<byte>(req)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        //Обработка ответа на команду 235
        public bool CS235_ReadSetRevisePoint(List<byte> data)
        {
            // Needs 11 bytes: byte 0 is not read, byte 1 is the sensor, byte 2 is the 1-based
            // point number, and the target and measured floats sit at offsets 3 and 7.
            if (data.Count >= 11)
            {
                byte sensorNum = data[1];
                byte numPoint = (byte)(data[2] - 1);
                float target = Converter.GetFloat(data.ToArray(), 3);
                float measured = Converter.GetFloat(data.ToArray(), 7);
                // Measured goes into X and target into Y, so GetSorted orders the table by
                // measured value; the point index must already exist, which the 234 reply ensures
                // by resizing before it queues these reads.
                Revise[sensorNum].Points[numPoint].X = measured;
                Revise[sensorNum].Points[numPoint].Y = target;

                return true;
            }

            return false;
        }
        #endregion Commands
    }
}
