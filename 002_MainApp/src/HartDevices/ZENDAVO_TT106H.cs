/*
 * Models a HART device with two sensor inputs. It holds sensor, cold-junction, loop-current and
 * linearization settings as change-notifying properties, along with lists of captions for a view
 * to bind to. The device-specific commands 131–139, 188 and 216–220 come as overload groups.
 * Overloads without a byte list build a request body, wrap it in a Frame addressed by
 * GetLongAdress, add it to the inherited _sendMessages queue and copy the queue length into
 * ProcessingCommandCount. The List<byte> overload of the same command decodes the answer body into
 * the properties, and it returns false without changing anything when the body is too short.
 * Linearization points live in ReviseData: a CS138 answer resizes Revise[0] and may queue one
 * CS139 read per point, and the CS139 answers then fill those points.
 */
using Hart;
using CalibrationPair = HIDDevice.CalibrationPair;
using Hart.UniversalCommands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MainApp.HartDevices
{
    /// <summary>
    /// Properties with protected setters are changed from within the class hierarchy, here mainly
    /// by the answer parsers. Each setter raises OnPropertyChanged with its own property name so
    /// that bound views refresh.
    /// </summary>
    public class ZENDAVO_TT106H : Device
    {
        /// <summary>
        /// Идентификатор классов Устройств которые могут обрабатываться этим модулем.
        /// Одному классу устройств может соответствовать несколько производителей
        /// </summary>
        public static readonly List<Enums.ManufactorID> ClassVendor = new List<Enums.ManufactorID> { Enums.ManufactorID.НПФ_ЭКСИС_31076, Enums.ManufactorID.PointLLC_H7 };

        /// <summary>
        /// Идентификаторы Девайсов которые поддерживаются в данном Классе
        /// </summary>
        public static readonly List<Enums.DeviceID> ClassDeviceID = new List<Enums.DeviceID> { (Enums.DeviceID)0xE40A, (Enums.DeviceID)0xE360 };

        /// <summary>
        /// Текстовое описание Класса Устройств
        /// </summary>
        public static readonly string ClassDeviceName = "ПИ-001/УП";

        /// <summary>
        /// Returns the static _classModuleVersion, so every instance reports the same string.
        /// </summary>
        public string ClassModuleVersion { get { return _classModuleVersion; } }

        private static readonly string _classModuleVersion = "0.9.0.0";

        /// <summary>
        /// Путь относительно запущеного файла exe до рисунка выбранного устройства
        /// </summary>
        private string _devicePicture = @"/MainApp;component/Forms/HartDevices/Images/ZENDAVO_TT106H.png";

        /// <summary>
        /// Путь относительно запущеного файла exe до рисунка выбранного устройства
        /// </summary>
        public string DevicePicture
        {
            get { return _devicePicture; }
            // Unlike most properties here, this setter is public, so the picture path can be
            // replaced from outside; it still raises a change notice.
            set
            {
                _devicePicture = value;
                OnPropertyChanged("DevicePicture");
            }
        }

        /// <summary>
        /// Тестовый список возможных функций преобразователя
        /// </summary>
        private ObservableCollection<string> _transferFunctionList;

        /// <summary>
        /// Тестовый список возможных функций преобразователя
        /// </summary>
        public ObservableCollection<string> TransferFunctionList
        {
            get
            {
                // Built on the first read and then reused; both entries are the text that
                // Enums.GetDescription gives for the two enum members.
                if (_transferFunctionList == null)
                {
                    _transferFunctionList = new ObservableCollection<string>()
                    {
                        Enums.GetDescription(Enums.TransferFunction.Подключен),
                        Enums.GetDescription(Enums.TransferFunction.Отключен)
                    };
                }
                return _transferFunctionList;
            }
        }

        /// <summary>
        /// Each sensor gets its own copy of _sensorCJTypes, because the ObservableCollection
        /// constructor copies the items. Changing one collection leaves the static list and the
        /// other sensor's list as they were. The static list is initialized before any instance
        /// field even though it is declared further down.
        /// </summary>
        private ObservableCollection<string> _sensor1СJTypeList = new ObservableCollection<string>(_sensorCJTypes);

        private ObservableCollection<string> _sensor2СJTypeList = new ObservableCollection<string>(_sensorCJTypes);

        public ObservableCollection<string> Sensor1CJTypeList { get { return _sensor1СJTypeList; } }
        public ObservableCollection<string> Sensor2CJTypeList { get { return _sensor2СJTypeList; } }

        /// <summary>
        /// Тип сенсора 1
        /// </summary>
        private int _sensor1Type;

        /// <summary>
        /// Cold-junction mode, taken as the raw byte with no offset from byte 4 of a CS132 answer
        /// or byte 3 of a CS133 answer.
        /// </summary>
        private int _sensor1CJType;

        /// <summary>
        /// Per-instance copy of the 22 type captions, as with the CJ lists above.
        /// </summary>
        private ObservableCollection<string> _sensor1TypeList = new ObservableCollection<string>(_sensorTypes);

        /// <summary>
        /// Тип сенсора 2
        /// </summary>
        private int _sensor2Type;

        private ObservableCollection<string> _sensor2TypeList = new ObservableCollection<string>(_sensorTypes);

        private int _sensor2CJType;

        /// <summary>
        /// Connection code with the device's offset of 2 removed, so device byte 2 becomes 0 and
        /// byte 4 becomes 2. CS133 adds the 2 back when writing.
        /// </summary>
        private int _sensor1Connection;

        private int _sensor2Connection;

        private ObservableCollection<string> _sensor1ConnectionSchemeList = new ObservableCollection<string>(_sensorConnectionTypes);

        private ObservableCollection<string> _sensor2ConnectionSchemeList = new ObservableCollection<string>(_sensorConnectionTypes);

        public ObservableCollection<string> Sensor1TypeList
        {
            get
            {
                return _sensor1TypeList;
            }
        }

        /// <summary>
        /// Holds the device sensor code minus one, as set by the CS132 and CS133 answers. The CS133
        /// request adds the one back, so a value of 7 is sent as byte 8.
        /// </summary>
        public int Sensor1Type
        {
            get
            {
                return _sensor1Type;
            }

            protected set
            {
                _sensor1Type = value;
                OnPropertyChanged("Sensor1Type");
            }
        }

        public int Sensor1CJType
        {
            get
            {
                return _sensor1CJType;
            }

            protected set
            {
                _sensor1CJType = value;
                OnPropertyChanged("Sensor1CJType");
            }
        }

        public ObservableCollection<string> Sensor2TypeList
        {
            get
            {
                return _sensor2TypeList;
            }
        }

        public int Sensor2Type
        {
            get
            {
                return _sensor2Type;
            }

            protected set
            {
                _sensor2Type = value;
                OnPropertyChanged("Sensor2Type");
            }
        }

        public int Sensor2CJType
        {
            get
            {
                return _sensor2CJType;
            }

            protected set
            {
                _sensor2CJType = value;
                OnPropertyChanged("Sensor2CJType");
            }
        }

        /// <summary>
        /// 2х или 3х или 4х проводная
        /// </summary>
        public int Sensor1Connection
        {
            get
            {
                return _sensor1Connection;
            }

            protected set
            {
                _sensor1Connection = value;
                OnPropertyChanged("Sensor1Connection");
            }
        }

        public ObservableCollection<string> Sensor1ConnectionSchemeList
        {
            get
            {
                return _sensor1ConnectionSchemeList;
            }
        }

        /// <summary>
        /// 2х или 3х или 4х проводная
        /// </summary>
        public int Sensor2Connection
        {
            get
            {
                return _sensor2Connection;
            }

            protected set
            {
                _sensor2Connection = value;
                OnPropertyChanged("Sensor2Connection");
            }
        }

        public ObservableCollection<string> Sensor2ConnectionSchemeList
        {
            get
            {
                return _sensor2ConnectionSchemeList;
            }
        }

        /// <summary>
        /// Holds calibration pairs for one sensor. The Count setter keeps Points at exactly Count
        /// entries by trimming or padding at the end, but replacing Points through its setter does
        /// not resize it.
        /// </summary>
        public class ReviseData : INotifyPropertyChanged
        {
            private ObservableCollection<CalibrationPair> _points = new ObservableCollection<CalibrationPair>();

            /// <summary>
            /// Default size used by the parameterless constructor.
            /// </summary>
            private int _count = 16;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Callers here pass the property name explicitly; with no argument, CallerMemberName
            /// supplies the calling member's name.
            /// </summary>
            public void OnPropertyChanged([CallerMemberName]string prop = "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
            }

            public ObservableCollection<CalibrationPair> Points
            {
                get
                {
                    return _points;
                }

                set
                {
                    _points = value;
                    this.OnPropertyChanged("Points");
                }
            }

            public int Count
            {
                get
                {
                    return _count;
                }
                set
                {
                    _count = value;
                    // Example: with 16 points, setting Count to 10 removes the last 6, and setting
                    // it to 20 afterwards appends 10 zero pairs. Pairs dropped from the end lose
                    // their X and Y values.
                    if (Points.Count > _count)
                    {
                        int toRemove = Points.Count - _count;
                        for (int i = 0; i < toRemove; i++)
                        {
                            Points.RemoveAt(Points.Count - 1);
                        }
                    }
                    else
                    {
                        int toAdd = _count - Points.Count;
                        for (int i = 0; i < toAdd; i++)
                        {
                            Points.Add(new CalibrationPair(0, 0));
                        }
                    }

                    // The notice is raised after resizing, so a listener that reads Points sees
                    // the new length.
                    this.OnPropertyChanged("Count");
                }
            }

            public ReviseData()
            {
                // Count is still the field default of 16 here and its setter is not used, so a
                // default instance starts with 16 zero pairs.
                for (int i = 0; i < Count; i++)
                {
                    Points.Add(new CalibrationPair(0, 0));
                }
            }

            public ReviseData(int count)
            {
                // Goes through the Count setter: Points starts empty, so the add branch appends
                // count zero pairs, and a count of 0 leaves Points empty.
                Count = count;
            }

            /// <summary>
            /// Copies the first Count pairs into new CalibrationPair objects, so changing the
            /// result does not touch Points. It then orders them by X ascending; OrderBy is stable,
            /// so pairs with equal X keep their stored order.
            /// </summary>
            public List<CalibrationPair> GetSorted()
            {
                List<CalibrationPair> ret = new List<CalibrationPair>();

                for (int i = 0; i < Count; i++)
                {
                    ret.Add(new CalibrationPair(Points[i].X, Points[i].Y));
                }

                ret = ret.OrderBy(o => o.X).ToList();

                return ret;
            }
        }


        /// <summary>
        /// Данные откалиброванные
        /// </summary>
        private ReviseData[] _revise = new ReviseData[] { new ReviseData(), new ReviseData() };

        /// <summary>
        /// Two ReviseData instances of 16 points each; the CS138 and CS139 answers in this class
        /// read and write only Revise[0]. The setter replaces the array without a change notice.
        /// </summary>
        public ReviseData[] Revise
        {
            get
            {
                return _revise;
            }

            set
            {
                _revise = value;
            }
        }

        private int _reviseSelectedSensor;

        public int ReviseSelectedSensor
        {
            get { return _reviseSelectedSensor; }
            set
            {
                _reviseSelectedSensor = value;
                OnPropertyChanged("ReviseSelectedSensor");
            }
        }

        protected float _sensor1UpperLimit;

        protected float _sensor2UpperLimit;

        protected float _sensor1LowLimit;

        protected float _sensor2LowLimit;

        protected float _sensor1MinSpan;

        protected float _sensor2MinSpan;

        public float Sensor1UpperLimit
        {
            get
            {
                return _sensor1UpperLimit;
            }

            protected set
            {
                _sensor1UpperLimit = value;
                OnPropertyChanged("Sensor1UpperLimit");
            }
        }

        public float Sensor2UpperLimit
        {
            get
            {
                return _sensor2UpperLimit;
            }

            protected set
            {
                _sensor2UpperLimit = value;
                OnPropertyChanged("Sensor2UpperLimit");
            }
        }

        public float Sensor1LowLimit
        {
            get
            {
                return _sensor1LowLimit;
            }

            protected set
            {
                _sensor1LowLimit = value;
                OnPropertyChanged("Sensor1LowLimit");
            }
        }

        public float Sensor2LowLimit
        {
            get
            {
                return _sensor2LowLimit;
            }

            protected set
            {
                _sensor2LowLimit = value;
                OnPropertyChanged("Sensor2LowLimit");
            }
        }

        public float Sensor1MinSpan
        {
            get
            {
                return _sensor1MinSpan;
            }

            protected set
            {
                _sensor1MinSpan = value;
                OnPropertyChanged("Sensor1MinSpan");
            }
        }

        public float Sensor2MinSpan
        {
            get
            {
                return _sensor2MinSpan;
            }

            protected set
            {
                _sensor2MinSpan = value;
                OnPropertyChanged("Sensor2MinSpan");
            }
        }

        /// <summary>
        /// Start values that hold until an answer replaces them: CS132 sets the measured CJ value,
        /// and CS131, CS132 or CS133 set the fixed value of sensor 1.
        /// </summary>
        protected float _sensor1CJValue = 20;

        protected float _sensor1CJFixedValue = 20;

        /// <summary>
        /// Changed only by a CS131 answer whose first byte is 1.
        /// </summary>
        protected float _sensor2CJFixedValue = 20;

        public float Sensor1CJValue
        {
            get
            {
                return _sensor1CJValue;
            }

            protected set
            {
                _sensor1CJValue = value;
                OnPropertyChanged("Sensor1CJValue");
            }
        }

        public float Sensor1CJFixedValue
        {
            get
            {
                return _sensor1CJFixedValue;
            }

            protected set
            {
                _sensor1CJFixedValue = value;
                OnPropertyChanged("Sensor1CJFixedValue");
            }
        }

        public float Sensor2CJFixedValue
        {
            get
            {
                return _sensor2CJFixedValue;
            }

            protected set
            {
                _sensor2CJFixedValue = value;
                OnPropertyChanged("Sensor2CJFixedValue");
            }
        }

        /// <summary>
        /// Start at 1; a CS134 answer overwrites Sensor1R0Correction.
        /// </summary>
        protected float _sensor1R0Correction = 1;

        protected float _sensor2R0Correction = 1;

        public float Sensor1R0Correction
        {
            get
            {
                return _sensor1R0Correction;
            }

            protected set
            {
                _sensor1R0Correction = value;
                OnPropertyChanged("Sensor1R0Correction");
            }
        }

        public float Sensor2R0Correction
        {
            get
            {
                return _sensor2R0Correction;
            }

            protected set
            {
                _sensor2R0Correction = value;
                OnPropertyChanged("Sensor2R0Correction");
            }
        }

        /// <summary>
        /// Raw status codes; the string properties below turn them into captions.
        /// </summary>
        protected int _sensor1Status;

        protected int _sensor2Status;

        public string Sensor1Status
        {
            get
            {
                // Only exact single-bit codes get a caption. A combined code such as 0x05, below
                // range plus open circuit, falls to default and is shown as "5".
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
            // The setter takes a string and parses it with Convert.ToInt32, so CS132 passes the
            // status byte as text. Non-numeric text throws FormatException, and null gives 0.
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
                // Same mapping as Sensor1Status, applied to the second sensor's code.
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

        private ObservableCollection<string> _loopAlarmLevelList;

        public ObservableCollection<string> LoopAlarmLevelList
        {
            get
            {
                // Created once, on the first read, with the descriptions of the High and Low alarm
                // levels.
                if (_loopAlarmLevelList == null)
                {
                    _loopAlarmLevelList = new ObservableCollection<string>()
                    {
                        Enums.GetDescription(Enums.AlarmLevel.High),
                        Enums.GetDescription(Enums.AlarmLevel.Low),
                    };
                }
                return _loopAlarmLevelList;
            }
        }

        private ObservableCollection<string> _pvUnitsList;

        public ObservableCollection<string> PVUnitsList
        {
            get
            {
                // Created once, on the first read, with six unit descriptions taken from
                // Enums.UnitsCodes.
                if (_pvUnitsList == null)
                {
                    _pvUnitsList = new ObservableCollection<string>()
                    {
                        Enums.GetDescription(Enums.UnitsCodes.Celsius),
                        Enums.GetDescription(Enums.UnitsCodes.Fahrenheit),
                        Enums.GetDescription(Enums.UnitsCodes.Rankine),
                        Enums.GetDescription(Enums.UnitsCodes.Kelvin),
                        Enums.GetDescription(Enums.UnitsCodes.mV),
                        Enums.GetDescription(Enums.UnitsCodes.Ohm),
                    };
                }
                return _pvUnitsList;
            }
        }

        /// <summary>
        /// Six choices for what a dynamic variable carries. PVMapping, SVMapping, TVMapping and
        /// QVMapping each copy this list, so any one of them can change without touching the
        /// others.
        /// </summary>
        private static readonly List<string> _varMapTypes = new List<string>()
        {
            "Сенсор 1",
            "Сенсор 2",
            "Температура ХС",
            "Среднее из 2х сенсоров",
            "Разница между 2мя сенсорами",
            "Сумма 2х сенсоров"
        };

        private ObservableCollection<string> _pvMapping = new ObservableCollection<string>(_varMapTypes);

        public ObservableCollection<string> PVMapping
        {
            get
            {
                return _pvMapping;
            }
        }

        private ObservableCollection<string> _svMapping = new ObservableCollection<string>(_varMapTypes);

        public ObservableCollection<string> SVMapping
        {
            get
            {
                return _svMapping;
            }
        }

        private ObservableCollection<string> _tvMapping = new ObservableCollection<string>(_varMapTypes);

        public ObservableCollection<string> TVMapping
        {
            get
            {
                return _tvMapping;
            }
        }

        private ObservableCollection<string> _qvMapping = new ObservableCollection<string>(_varMapTypes);

        public ObservableCollection<string> QVMapping
        {
            get
            {
                return _qvMapping;
            }
        }

        #region Custom Commands

        /// <summary>
        /// Start values for the loop levels, kept until CS219, CS216 and CS217 answers replace
        /// them.
        /// </summary>
        protected float _loopErrorLowValue = 3.6f;

        public float LoopErrorLowValue
        {
            get { return _loopErrorLowValue; }
            protected set
            {
                _loopErrorLowValue = value;
                OnPropertyChanged("LoopErrorLowValue");
            }
        }

        protected float _loopSaturationLowValue = 3.8f;

        public float LoopSaturationLowValue
        {
            get
            {
                return _loopSaturationLowValue;
            }

            protected set
            {
                _loopSaturationLowValue = value;
                OnPropertyChanged("LoopSaturationLowValue");
            }
        }

        protected float _loopSaturationHightValue = 20.5f;

        public float LoopSaturationHightValue
        {
            get
            {
                return _loopSaturationHightValue;
            }

            protected set
            {
                _loopSaturationHightValue = value;
                OnPropertyChanged("LoopSaturationHightValue");
            }
        }

        protected bool _isReverseCurrent;

        public bool IsReverseCurrent
        {
            get
            {
                return _isReverseCurrent;
            }

            protected set
            {
                _isReverseCurrent = value;
                OnPropertyChanged("IsReverseCurrent");
            }
        }

        /// <summary>
        /// CS216, Чтение значения тока низкого тока насыщения токовой петли
        /// </summary>
        public bool CS216_ReadSetLowSaturationCurrentValue()
        {
            // Read form: a single flag byte of 0; the answer is decoded by the List<byte>
            // overload.
            List<byte> data = new List<byte>();
            data.Add(0);

            // The body is copied into a new list for the frame. ProcessingCommandCount takes the
            // queue length after the add, so enqueuing onto an empty queue sets it to 1.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 216, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        /// <summary>
        /// CS216, Запись значения тока низкого тока насыщения токовой петли
        /// </summary>
        public bool CS216_ReadSetLowSaturationCurrentValue(float value)
        {
            List<byte> data = new List<byte>();
            // Write form: flag 1 followed by the bytes from Converter.SetFloat.
            data.Add(1);
            data.AddRange(Converter.SetFloat(value));

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 216, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        /// <summary>
        /// CS216, Чтение значения тока низкого тока насыщения токовой петли
        /// </summary>
        public bool CS216_ReadSetLowSaturationCurrentValue(List<byte> data)
        {
            // Five bytes are needed: the flag byte plus the four float bytes read from offset 1. A
            // shorter answer leaves LoopSaturationLowValue unchanged.
            if (data.Count >= 5)
            {
                LoopSaturationLowValue = Converter.GetFloat(data.ToArray(), 1);
                return (true);
            }
            else return (false);
        }

        /// <summary>
        /// CS217, Чтение значения высокого тока насыщения токовой петли
        /// </summary>
        public bool CS217_ReadSetHightSaturationCurrentValue()
        {
            // Same read layout as CS216, sent as command 217.
            List<byte> data = new List<byte>();
            data.Add(0);

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 217, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        /// <summary>
        /// CS217, запись высокого тока насыщения токовой петли
        /// </summary>
        public bool CS217_ReadSetHightSaturationCurrentValue(float value)
        {
            List<byte> data = new List<byte>();
            // Same write layout as CS216: flag 1, then the float.
            data.Add(1);
            data.AddRange(Converter.SetFloat(value));

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 217, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        /// <summary>
        /// CS217, Чтение значения высокого тока насыщения токовой петли
        /// </summary>
        public bool CS217_ReadSetHightSaturationCurrentValue(List<byte> data)
        {
            // Fills LoopSaturationHightValue from offset 1, under the same five-byte rule as
            // CS216.
            if (data.Count >= 5)
            {
                LoopSaturationHightValue = Converter.GetFloat(data.ToArray(), 1);
                return (true);
            }
            else return (false);
        }

        /// <summary>
        /// CS218, Чтение уровня ошибки токовой петли
        /// </summary>
        public bool CS218_ReadSetCurrentLevelError()
        {
            // Read form of the alarm-level command: one flag byte of 0.
            List<byte> data = new List<byte>();
            data.Add(0);

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 218, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        /// <summary>
        /// CS218, Чтение уровня ошибки токовой петли
        /// </summary>
        public bool CS218_ReadSetCurrentLevelError(List<byte> data)
        {
            // Two bytes: the flag, then the alarm code. The byte is cast directly to
            // Enums.AlarmLevel; C# allows a code with no named member, which is then stored as its
            // number.
            if (data.Count >= 2)
            {
                AlarmLevel = (Enums.AlarmLevel)data[1];
                return (true);
            }
            else return (false);
        }

        /// <summary>
        /// CS219, Чтение низкого значения тока ошибки токовой петли
        /// </summary>
        public bool CS219_ReadSetLowCurrentLevelValue()
        {
            // Read form for command 219: one flag byte of 0.
            List<byte> data = new List<byte>();
            data.Add(0);

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 219, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        /// <summary>
        /// CS218, запись уровня ошибки токовой петли
        /// </summary>
        public bool CS218_ReadSetCurrentLevelError(Enums.AlarmLevel code)
        {
            List<byte> data = new List<byte>();
            // Write form: flag 1 and the enum value as one byte, two bytes in all.
            data.Add(1);
            data.Add((byte)code);

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 218, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        /// <summary>
        /// CS219, запись низкого значения тока ошибки токовой петли
        /// </summary>
        public bool CS219_ReadSetLowCurrentLevelValue(float value)
        {
            List<byte> data = new List<byte>();
            // Write form: flag 1 then the float, five bytes in all.
            data.Add(1);
            data.AddRange(Converter.SetFloat(value));

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 219, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        /// <summary>
        /// CS219, Получение низкого значения тока ошибки токовой петли
        /// </summary>
        public bool CS219_ReadSetLowCurrentLevelValue(List<byte> data)
        {
            if (data.Count >= 5)
            {
                // Same five-byte rule as CS216; the value goes to LoopErrorLowValue.
                LoopErrorLowValue = Converter.GetFloat(data.ToArray(), 1);
                return (true);
            }
            else return (false);
        }

        /// <summary>
        /// CS220, Чтение высокого значения тока ошибки токовой петли
        /// </summary>
        public bool CS220_ReadSetHightCurrentLevelValue()
        {
            // Read form for command 220: one flag byte of 0.
            List<byte> data = new List<byte>();
            data.Add(0);

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 220, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        /// <summary>
        /// CS220, запись высокой ошибки токовой петли
        /// </summary>
        public bool CS220_ReadSetHightCurrentLevelValue(float value)
        {
            List<byte> data = new List<byte>();
            // Write form for command 220: flag 1 then the float.
            data.Add(1);
            data.AddRange(Converter.SetFloat(value));

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 220, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }


        /// <summary>
        /// CS220, Получение высокого значения тока ошибки токовой петли
        /// </summary>
        public bool CS220_ReadSetLowCurrentLevelValue(List<byte> data)
        {
            // Decodes the command 220 answer into LoopErrorHightValue, using the flag-plus-float
            // layout of 216–219.
            if (data.Count >= 5)
            {
                LoopErrorHightValue = Converter.GetFloat(data.ToArray(), 1);
                return (true);
            }
            else return (false);
        }

        /// <summary>
        /// This body has no read/write flag: the sensor number byte comes first, then the fixed
        /// cold-junction value.
        /// </summary>
        public bool CS131_SetCJFixedValue(int sensorNum, float value)
        {
            List<byte> data = new List<byte>();

            data.Add((byte)sensorNum);
            data.AddRange(Converter.SetFloat(value));

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 131, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        public bool CS131_SetCJFixedValue(List<byte> data)
        {
            if (data.Count >= 5)
            {
                // Sensor number 0 updates Sensor1CJFixedValue and 1 updates Sensor2CJFixedValue;
                // any other number changes nothing but still returns true.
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

        /// <summary>
        /// Sends command 132 with an empty body.
        /// </summary>
        public bool CS132_ReadSensorParams(int sensorNum)
        {
            List<byte> data = new List<byte>();
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 132, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        public bool CS132_ReadSensorParams(List<byte> data)
        {
            // At least 18 bytes are needed, because the last field is a float at offset 14 that
            // covers bytes 14 to 17. Bytes 1, 3 and 6 to 9 are not read here.
            if (data.Count >= 18)
            {
                // Device codes are shifted to zero-based values: type byte 1 gives 0 and
                // connection byte 2 gives 0.
                Sensor1Type = data[0] - 1;
                Sensor1Connection = data[2] - 2;
                Sensor1CJType = data[4];
                // The status byte goes through the string setter, which parses it back to an int.
                Sensor1Status = data[5].ToString();
                Sensor1CJFixedValue = Converter.GetFloat(data.ToArray(), 10);
                Sensor1CJValue = Converter.GetFloat(data.ToArray(), 14);
                return true;
            }
            return false;
        }

        public bool CS133_SetSensorParam(int sensorType, int sensorConnection, int cjType, float cjFixedValue)
        {
            List<byte> data = new List<byte>();

            // Eight-byte body: a leading 0, type+1, connection+2, the CJ mode, then the fixed CJ
            // value. For example, type 7, connection 1 and mode 2 give bytes 0, 8, 3, 2 followed
            // by the float.
            data.Add(0);
            data.Add((byte)(sensorType + 1));
            data.Add((byte)(sensorConnection + 2));
            data.Add((byte)cjType);
            data.AddRange(Converter.SetFloat(cjFixedValue));

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 133, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        public bool CS133_SetSensorParam(List<byte> data)
        {
            // Reads the answer with the request's layout: type at byte 1, connection at 2, mode at
            // 3 and the float at 4 to 7. Byte 0 is not read.
            if (data.Count >= 8)
            {
                Sensor1Type = data[1] - 1;
                Sensor1Connection = data[2] - 2;
                Sensor1CJType = data[3];
                Sensor1CJFixedValue = Converter.GetFloat(data.ToArray(), 4);
                return true;
            }
            return false;
        }

        public bool CS134_ReadSetR0Correction()
        {
            // Read form: one flag byte of 0.
            List<byte> data = new List<byte>();
            data.Add((byte)0);
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 134, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        public bool CS134_ReadSetR0Correction(float value)
        {
            List<byte> data = new List<byte>();
            // Write form: flag 1 then the correction as a float.
            data.Add((byte)1);
            data.AddRange(Converter.SetFloat(value));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 134, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        public bool CS134_ReadSetR0Correction(List<byte> data)
        {
            // Reads the float from offset 0 and needs four bytes; the result always goes to
            // Sensor1R0Correction.
            if (data.Count >= 4)
            {
                Sensor1R0Correction = Converter.GetFloat(data.ToArray(), 0);
                return true;
            }
            return false;
        }

        public bool CS188_SaveRestoreFactory(bool isSaveToFactory)
        {
            List<byte> data = new List<byte>();
            // The body is the single byte 24. When isSaveToFactory is true, nothing is queued and
            // false is returned, so only the other case reaches the device.
            data.Add(24);

            if (isSaveToFactory) return false;

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 188, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        public bool CS188_SaveRestoreFactory(List<byte> data)
        {
            // Any non-empty answer counts as success; its content is not read and no property
            // changes.
            if (data.Count >= 1)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Static and public, so one table of captions keyed by command number serves every
        /// instance and can be read without one.
        /// </summary>
        public static Dictionary<int, string> SpecialCommandsDescription = new Dictionary<int, string>()
        {
            { 132, "Считать параметры сенсора" },
            { 133, "Записать параметры сенсора" },
            { 134, "Считать / Записать коррекцию R0" },
            { 138, "Считать / Записать кол-во точек линеаризации" },
            { 139, "Считать / Записать точку линеаризации" },
            { 188, "Заводские параметры" },
            { 216, "Считать / записать значения низкого тока насыщения токовой петли" },
            { 217, "Считать / записать значения высокого тока насыщения токовой петли" },
            { 218, "Считать / записать  уровень ошибки токовой петли" },
            { 219, "Считать / записать низкое значения тока ошибки токовой петли" },
            { 220, "Считать / записать высокое значения тока ошибки токовой петли" },
        };

        /// <summary>
        /// Предназначание данной команды синхронизировать значение поля “Количество точек линеаризации” 
        /// в HART устройства и в системе HART Applicator.
        /// </summary>
        /// <param name="numCount">Количество точек линеаризации для записи</param>
        public bool CS138_ReadSetReviseCount(int numCount)
        {
            List<byte> data = new List<byte>();
            // Write form: flag 1, then the new point count as one byte.
            data.Add(1);
            data.Add((byte)numCount);

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 138, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        /// <summary>
        /// Предназначание данной команды синхронизировать значение поля “Количество точек линеаризации” 
        /// в HART устройства и в системе HART Applicator.
        /// </summary>
        public bool CS138_ReadSetReviseCount()
        {
            List<byte> data = new List<byte>();
            // Read form: two bytes, flag 0 and a zero count byte.
            data.Add(0);
            data.Add(0);

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 138, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        public bool CS138_ReadSetReviseCount(List<byte> data)
        {
            if (data.Count >= 2)
            {

                // A first byte of 1, as sent by the write form, means no point reads are queued.
                // Any other first byte, such as the 0 of the read form, leads to one CS139 read
                // per point.
                bool isReadOnly = data[0] == 1;

                byte count = data[1];

                // Revise[0] is resized before the loop, so the loop runs over the new count. For
                // example, a count byte of 8 trims a 16-point set to 8 and queues reads for
                // indexes 0 to 7, sent as 1 to 8.
                Revise[0].Count = count;

                if (!isReadOnly)
                {
                    for (int i = 0; i < Revise[0].Count; i++)
                    {
                        // Each call only queues a frame; the points are filled later as their
                        // CS139 answers are passed to the List<byte> overload.
                        CS139_ReadSetRevisePoint(i);
                    }
                }
                return true;
            }
            return false;
        }

        public bool CS139_ReadSetRevisePoint(int numPoint)
        {

            List<byte> data = new List<byte>();
            // Read form: flag 0 and the point number made 1-based, so index 0 is sent as 1.
            data.Add(0);
            data.Add((byte)(numPoint + 1));

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 139, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        public bool CS139_ReadSetRevisePoint(int numPoint, float target, float measured)
        {

            // Write body: flag 1, the 1-based point number, then the measured and target values as
            // floats, in the order the answer below reads them.
            List<byte> data = new List<byte>();
            data.Add(1);
            data.Add((byte)(numPoint + 1));
            data.AddRange(Converter.SetFloat(measured));
            data.AddRange(Converter.SetFloat(target));

            _sendMessages.Enqueue(new Frame(GetLongAdress(), 139, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return (true);
        }

        public bool CS139_ReadSetRevisePoint(List<byte> data)
        {
            if (data.Count >= 10)
            {
                int sensorNum = data[0];
                // The device number is 1-based, and subtracting one gives the Points index, so
                // byte 3 fills Points[2]. A byte of 0, or one greater than Revise[0].Count, makes
                // the indexer throw ArgumentOutOfRangeException.
                int uPoint = data[1] - 1;
                float measured = Converter.GetFloat(data.ToArray(), 2);
                float target = Converter.GetFloat(data.ToArray(), 6);

                // Target goes to X and measured to Y, so GetSorted orders the points by target
                // value.
                Revise[0].Points[uPoint].X = target;
                Revise[0].Points[uPoint].Y = measured;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared source for both sensors' cold-junction lists; each instance copies it at
        /// construction.
        /// </summary>
        private static readonly List<string> _sensorCJTypes = new List<string>()
        {
            "Без компенсации",
            "Встроенная",
            "Фиксированное значение",
            "Внешняя",
        };

        /// <summary>
        /// Twenty-two sensor type captions, copied into each sensor's type list.
        /// </summary>
        private static readonly List<string> _sensorTypes = new List<string>()
        {
            "0 - 500 Ом",
            "0 - 4000 Ом",
            "Cu50",
            "50М",
            "Cu100",
            "100М",
            "50П",
            "Pt100",
            "100П",
            "Pt200",
            "Pt500",
            "Pt1000",
            "-100 / 100 мВ",
            "ТП ПР (B)",
            "ТП XКн (E)",
            "ТП ЖК (J)",
            "ТП ХА (K)",
            "ТП НН (N)",
            "ТП ПП (R)",
            "ТП ПП (S)",
            "ТП МК (T)",
            "ТП ХК (L)"
        };

        /// <summary>
        /// Three connection schemes, copied into each sensor's connection list.
        /// </summary>
        private static readonly List<string> _sensorConnectionTypes = new List<string>()
        {
            "2х проводная",
            "3х проводная",
            "4х проводная",
        };

        #endregion


        public ZENDAVO_TT106H()
        {
            // Field initializers above have already run by this point; the body then sets the two
            // inherited settings MaxPollingAddr and AnswerTimeOut.
            MaxPollingAddr = 64;
            AnswerTimeOut = 1000;
        }

    }
}
