using HIDDevice;
using HIDDevice.Params.Enums;
using System;
using System.Text;
using System.ComponentModel;
using OxyPlot;

namespace MainApp.PI002Devices
{
    /// <summary>
    /// Parameter model of the ZigBee climate sensor. It builds HID005 register commands and turns
    /// the device's replies into bindable properties. Each setter raises PropertyChanged with a
    /// literal property name, so renaming a property means updating that string too, or bindings
    /// stop refreshing.
    /// </summary>
    public class PI002_11Z : Device, INotifyPropertyChanged
    {
        #region Public fields
        /// <summary>
        /// Type code and display name that identify this device class. Both are public static so
        /// they can be read without an instance.
        /// </summary>
        public static readonly byte ClassPi002Type = 0x04;
        public static readonly string ClassDeviceName = "ПИ-002/11М ZigBee";
        private static readonly string _classModuleVersion = "1.0.0.0";
        #endregion

        #region Protected fields
        /// <summary>
        /// Chart model that the view binds to. Only this class and its subclasses can replace it.
        /// </summary>
        protected PlotModel _chartModel = new PlotModel();

        protected float _minHumidity;
        protected float _maxHumidity;
        protected float _avgHumidity;
        protected float _valueHumidity;

        protected float _minTemperature;
        protected float _maxTemperature;
        protected float _avgTemperature;
        protected float _valueTemperature;

        protected float _minPressure;
        protected float _maxPressure;
        protected float _avgPressure;
        protected float _valuePressure;

        protected float _minTemperatureDP;
        protected float _maxTemperatureDP;
        protected float _avgTemperatureDP;
        protected float _valueTemperatureDP;

        /// <summary>
        /// Alarm thresholds start with these defaults and keep them until the device answers the
        /// matching register read. Until then the interface shows these values, not the device's.
        /// </summary>
        protected float _minAlarmHumidity = 5;
        protected float _maxAlarmHumidity = 95;

        protected float _minAlarmTemperature = 5;
        protected float _maxAlarmTemperature = 55;

        protected float _minAlarmTemperatureDP = -45;
        protected float _maxAlarmTemperatureDP = 55;

        protected float _minAlarmPressure = 85;
        protected float _maxAlarmPressure = 115;        

        /// <summary>
        /// Reconnect settings likewise keep these defaults until NUMBER_OF_RECONNECTS and
        /// MINS_OF_RECONNECTS are read back.
        /// </summary>
        protected int _numberOfReconnects = 3;
        protected int _minsSleepOnReconnects = 3;

        protected bool _isSendAlarmHumidity;
        protected bool _isSendAlarmTemperature;
        protected bool _isSendAlarmTemperatureDP;
        protected bool _isSendAlarmPressure;
        protected bool _isSendAlarmBattery;
        #endregion

        #region Public properties

        public string ClassModuleVersion
        {
            get
            {
                return _classModuleVersion;
            }
        }

        public PlotModel ChartModel
        {
            get
            {
                return _chartModel;
            }
            protected set
            {
                _chartModel = value;
            }
        }
        #region Измеренные значения
        /// <summary>
        /// Measured values are set only from device replies in HID005_Variable(Command). Each group
        /// of four (current, min, max, avg) is updated from one reply.
        /// </summary>
        public float MinHumidity
        {
            get
            {
                return _minHumidity;
            }

            protected set
            {
                _minHumidity = value;
                OnPropertyChanged("MinHumidity");
            }
        }

        public float MaxHumidity
        {
            get
            {
                return _maxHumidity;
            }

            protected set
            {
                _maxHumidity = value;
                OnPropertyChanged("MaxHumidity");
            }
        }

        public float AvgHumidity
        {
            get
            {
                return _avgHumidity;
            }

            protected set
            {
                _avgHumidity = value;
                OnPropertyChanged("AvgHumidity");
            }
        }

        public float ValueHumidity
        {
            get
            {
                return _valueHumidity;
            }

            protected set
            {
                _valueHumidity = value;
                OnPropertyChanged("ValueHumidity");
            }
        }

        public float MinTemperature
        {
            get
            {
                return _minTemperature;
            }

            protected set
            {
                _minTemperature = value;
                OnPropertyChanged("MinTemperature");
            }
        }

        public float MaxTemperature
        {
            get
            {
                return _maxTemperature;
            }

            protected set
            {
                _maxTemperature = value;
                OnPropertyChanged("MaxTemperature");
            }
        }

        public float AvgTemperature
        {
            get
            {
                return _avgTemperature;
            }

            protected set
            {
                _avgTemperature = value;
                OnPropertyChanged("AvgTemperature");
            }
        }

        public float ValueTemperature
        {
            get
            {
                return _valueTemperature;
            }

            protected set
            {
                _valueTemperature = value;
                OnPropertyChanged("ValueTemperature");
            }
        }

        public float MinPressure
        {
            get
            {
                return _minPressure;
            }

            protected set
            {
                _minPressure = value;
                OnPropertyChanged("MinPressure");
            }
        }

        public float MaxPressure
        {
            get
            {
                return _maxPressure;
            }

            protected set
            {
                _maxPressure = value;
                OnPropertyChanged("MaxPressure");
            }
        }

        public float AvgPressure
        {
            get
            {
                return _avgPressure;
            }

            protected set
            {
                _avgPressure = value;
                OnPropertyChanged("AvgPressure");
            }
        }

        public float ValuePressure
        {
            get
            {
                return _valuePressure;
            }

            protected set
            {
                _valuePressure = value;
                OnPropertyChanged("ValuePressure");
            }
        }

        public float MinTemperatureDP
        {
            get
            {
                return _minTemperatureDP;
            }

            protected set
            {
                _minTemperatureDP = value;
                OnPropertyChanged("MinTemperatureDP");
            }
        }

        public float MaxTemperatureDP
        {
            get
            {
                return _maxTemperatureDP;
            }

            protected set
            {
                _maxTemperatureDP = value;
                OnPropertyChanged("MaxTemperatureDP");
            }
        }

        public float AvgTemperatureDP
        {
            get
            {
                return _avgTemperatureDP;
            }

            protected set
            {
                _avgTemperatureDP = value;
                OnPropertyChanged("AvgTemperatureDP");
            }
        }

        public float ValueTemperatureDP
        {
            get
            {
                return _valueTemperatureDP;
            }

            protected set
            {
                _valueTemperatureDP = value;
                OnPropertyChanged("ValueTemperatureDP");
            }
        }


        #endregion

        #region Пороги и флаги отправки тревог
        /// <summary>
        /// Alarm limits and send flags are likewise filled only from device replies.
        /// </summary>
        public float MinAlarmHumidity
        {
            get
            {
                return _minAlarmHumidity;
            }

            protected set
            {
                _minAlarmHumidity = value;
                OnPropertyChanged("MinAlarmHumidity");
            }
        }

        public float MaxAlarmHumidity
        {
            get
            {
                return _maxAlarmHumidity;
            }

            protected set
            {
                _maxAlarmHumidity = value;
                OnPropertyChanged("MaxAlarmHumidity");
            }
        }

        public float MinAlarmTemperature
        {
            get
            {
                return _minAlarmTemperature;
            }

            protected set
            {
                _minAlarmTemperature = value;
                OnPropertyChanged("MinAlarmTemperature");
            }
        }

        public float MaxAlarmTemperature
        {
            get
            {
                return _maxAlarmTemperature;
            }

            protected set
            {
                _maxAlarmTemperature = value;
                OnPropertyChanged("MaxAlarmTemperature");
            }
        }

        public float MinAlarmTemperatureDP
        {
            get
            {
                return _minAlarmTemperatureDP;
            }

            protected set
            {
                _minAlarmTemperatureDP = value;
                OnPropertyChanged("MinAlarmTemperatureDP");
            }
        }

        public float MaxAlarmTemperatureDP
        {
            get
            {
                return _maxAlarmTemperatureDP;
            }

            protected set
            {
                _maxAlarmTemperatureDP = value;
                OnPropertyChanged("MaxAlarmTemperatureDP");
            }
        }

        public float MinAlarmPressure
        {
            get
            {
                return _minAlarmPressure;
            }

            protected set
            {
                _minAlarmPressure = value;
                OnPropertyChanged("MinAlarmPressure");
            }
        }

        public float MaxAlarmPressure
        {
            get
            {
                return _maxAlarmPressure;
            }

            protected set
            {
                _maxAlarmPressure = value;
                OnPropertyChanged("MaxAlarmPressure");
            }
        }
        public bool IsSendAlarmHumidity
        {
            get
            {
                return _isSendAlarmHumidity;
            }

            protected set
            {
                _isSendAlarmHumidity = value;
                OnPropertyChanged("IsSendAlarmHumidity");
            }
        }

        public bool IsSendAlarmTemperature
        {
            get
            {
                return _isSendAlarmTemperature;
            }

            protected set
            {
                _isSendAlarmTemperature = value;
                OnPropertyChanged("IsSendAlarmTemperature");
            }
        }

        public bool IsSendAlarmTemperatureDP
        {
            get
            {
                return _isSendAlarmTemperatureDP;
            }

            protected set
            {
                _isSendAlarmTemperatureDP = value;
                OnPropertyChanged("IsSendAlarmTemperatureDP");
            }
        }

        public bool IsSendAlarmPressure
        {
            get
            {
                return _isSendAlarmPressure;
            }

            protected set
            {
                _isSendAlarmPressure = value;
                OnPropertyChanged("IsSendAlarmPressure");
            }
        }

        public bool IsSendAlarmBattery
        {
            get
            {
                return _isSendAlarmBattery;
            }

            protected set
            {
                _isSendAlarmBattery = value;
                OnPropertyChanged("IsSendAlarmBattery");
            }
        }
        #endregion

        #region Работа с Миком
        public int NumberOfReconnects
        {
            get
            {
                return _numberOfReconnects;
            }

            protected set
            {
                _numberOfReconnects = value;
                OnPropertyChanged("NumberOfReconnects");
            }
        }

        public int MinsSleepOnReconnects
        {
            get
            {
                return _minsSleepOnReconnects;
            }

            protected set
            {
                _minsSleepOnReconnects = value;
                OnPropertyChanged("MinsSleepOnReconnects");
            }
        }
        #endregion

        #endregion

        #region Public enums
        /// <summary>
        /// Sent as the second byte of a HID005 request. READ is 0 and WRITE is 1, so reordering
        /// these members changes what the device is asked to do.
        /// </summary>
        public enum VariablesDirection
        {
            READ,
            WRITE
        }

        /// <summary>
        /// The member's position in this list, not the Id in its summary, is what goes on the wire.
        /// Both building a request and matching a reply cast the enum to and from a byte.
        /// Inserting, removing or reordering members therefore shifts every later code.
        /// ReadAllParameters also walks this list, so any new member is read automatically.
        /// </summary>
        public enum VariablesTable
        {
            BATTERY_PERCENTAGE,
            //
            // Сводка:
            //     Радио: Id/IC прошивки; Id: 0x0002; Размер: 2 байта; Значения: от 0x0000 до 0xFFFF
            RADIO_FW,
            //
            // Сводка:
            //     Радио: EUI64 устройства; Id: 0x0003; Размер: 17 байта; Значения: ASCII текст содержащий 64 бита EUI64 (нечитаемые значения, отображается 16-тиричное значение модуля без 0x)
            RADIO_EUI64,
            //
            // Сводка:
            //     Радио: Выбранный радио-канал; Id: 0x0004; Размер: 1 байт; Значения: от 11 до
            //     26 (запись не рекомендуется)
            RADIO_CH,
            //
            // Сводка:
            //     Радио: PAN Id устройства; Id: 0x0005; Размер: 17 байта; Значения: ASCII текст
            //     содержащий 16 бит PID (нечитаемые значения, отображается 16-тиричное значение
            //     модуля без 0x)
            RADIO_PID,
            //
            // Сводка:
            //     Радио: Extended PAN id сети; Id: 0x0006; Размер: 17 байта; Значения: ASCII текст
            //     содержащий 64 бита EPID (нечитаемые значения, отображается 16-тиричное значение
            //     модуля без 0x)
            RADIO_EPID,
            //
            // Сводка:
            //     Радио: SEE-код устройства; Id: 0x0007; Размер: 21 байт; Значения: ASCII текст
            //     содержащий 128 бит SEE
            RADIO_SSINK,
            //
            // Сводка:
            //     Устройство: Разрешение применяения пин-кода; Id: 0x1000; Размер: 2 байта; Значения:
            //     0xXXYY, где: YY - флаг выключения PIN: 0 - пин-код включен, 1 - пин-код выключен;
            //     XX - заблокирован ли пин-код: 0 - разрешить ввод неверного пин-кода, 1 - заблокировать
            //     ввод неверного пин-кода на 5 минут после трех попыток
            PIN_LOCK,
            //
            // Сводка:
            //     Измерения: Текущие значения; Id: 0x2000; Размер: 17 байтов; Значения:
            //     0х00: [Float (4 байта)]: Текущее значение влажности
            //     0х04: [Float (4 байта)]: Текущее значение температуры
            //     0х08: [Float (4 байта)]: Текущее значение точки росы
            //     0х0C: [Float (4 байта)]: Текущее значение давления
            //     0х10 - пины [Float (4 байта)]: Текущее значение напряжения с пина1 — пина8
            MEASURE_CURRENT,
            //
            // Сводка:
            //     Измерения: Минимальные значения; Id: 0х2001; Размер: 16 байтов; Значения:
            //     0х00: [Float (4 байта)]: Минимальное значение влажности
            //     0х04: [Float (4 байта)]: Минимальное значение температуры
            //     0х08: [Float (4 байта)]: Минимальное значение точки росы
            //     0х0C: [Float (4 байта)]: Минимальное значение давления
            //     0х10 - пины [Float (32 байта)]: Минимальные значения напряжения с пина1 — пина8
            MEASURE_MIN,
            //
            // Сводка:
            //     Измерения: Максимальные значения; Id: 0х2002; Размер: 17 байтов; Значения:
            //     0х00: [Float (4 байта)]: Максимальное значение влажности
            //     0х04: [Float (4 байта)]: Максимальное значение температуры
            //     0х08: [Float (4 байта)]: Максимальное значение точки росы
            //     0х0C: [Float (4 байта)]: Максимальное значение давления
            //     0х10 - пины [Float (4 байта)]: Максимальные значения напряжения с пина1 —
            //     пина8
            MEASURE_MAX,
            //
            // Сводка:
            //     Измерения: Усредненные значения; Id: 0х2003; Размер: 17 байтов; Значения:
            //     0х00: [Float (4 байта)]: Усредненное значение влажности [x из 30 измерений (30
            //     = значение register0х0000[0x1d])]
            //     0х04: [Float (4 байта)]: Усредненное значение температуры [x из 30 измерений
            //     (30 = значение register0х0000[0x1d])]
            //     0х08: [Float (4 байта)]: Усредненное значение точки росы [x из 30 измерений (30
            //     = значение register0х0000[0x1d])]
            //     0х0C: [Float (4 байта)]: Усредненное значение давления [x из 30 измерений (30
            //     = значение register0х0000[0x1d])]
            //     0х10 - пины [Float (4 байта)]: Усредненные значения напряжения с пина1 — пина8
            //     [x из y измерений (30 = значение register0х0000[0x1d])]
            MEASURE_AVG,
            //
            // Сводка:
            //     Измерения: Период измерения каждого параметра (сек); Id: 0х2004; Размер: 2 байта;
            //     Значения: от 1 до 60 сек
            SECS_MEASURE,
            //
            // Сводка:
            //     Измерения: Период записи в архив (минуты); Id: 0х2005; Размер: 4 байта; Значения:
            //     от 5 до 1440 мин
            MINS_ARCHIVE,
            //
            // Сводка:
            //     Измерения: Период усреднения (минуты); Id: 0х2006; Размер: 4 байта; Значения:
            //     от 1 до 120 мин
            MINS_AVG,
            //
            // Сводка:
            //     Облако: Период передачи данных в облако (минуты); Id: 0x5000; Размер: 4 байта;
            //     Значения: от 1 до 1440 мин
            MINS_RADIO,
            //
            // Сводка:
            //     Облако: Количество попыток восстановления связи; Id: 0x5001; Размер: 4 байта;
            //     [только Iridium] Значения: от 2 до 10
            NUMBER_OF_RECONNECTS,
            //
            // Сводка:
            //     Облако: Время ожидания при восстановлении связи (минуты); Id: 0x5002; Размер:
            //     1 байта; [только Iridium] Значения: от 1 до 20
            MINS_OF_RECONNECTS,
            //
            // Сводка:
            //     Тревоги: Минимальное значений влажности; Id: 0x0017; Размер: 4 байта; Значения:
            //     от 0.0f до 100.0f в процентах
            MIN_ALARM_HUMIDITY,
            //
            // Сводка:
            //     Тревоги: Максимальное значений влажности; Id: 0x0018; Размер: 4 байта; Значения:
            //     от 0.0f до 100.0f в процентах
            MAX_ALARM_HUMIDITY,
            //
            // Сводка:
            //     Тревоги: Минимальное значений температуры; Id: 0x0019; Размер: 4 байта; Значения:
            //     от -45.0f до 75.0f в градусах
            MIN_ALARM_TEMPERATURE,
            //
            // Сводка:
            //     Тревоги: Максимальное значений температуры; Id: 0x001A; Размер: 4 байта; Значения:
            //     от -45.0f до 75.0f в градусах
            MAX_ALARM_TEMPERATURE,
            //
            // Сводка:
            //     Тревоги: Минимальное значений давления; Id: 0x001B; Размер: 4 байта; Значения:
            //     от 70.0f до 120.0f в кПа
            MIN_ALARM_PRESSURE,
            //
            // Сводка:
            //     Тревоги: Максимальное значений давления; Id: 0x001C; Размер: 4 байта; Значения:
            //     от 70.0f до 120.0f в кПа
            MAX_ALARM_PRESSURE,
            //
            // Сводка:
            //     Тревоги: Минимальное значений температуры точки росы; Id: 0x001D; Размер: 4 байта;
            //     Значения: от -45.0f до 75.0f в градусах
            MIN_ALARM_TEMPERATUREDP,
            //
            // Сводка:
            //     Тревоги: Максимальное значений температуры точки росы; Id: 0x001E; Размер:
            //     4 байта; Значения: от -45.0f до 75.0f в градусах
            MAX_ALARM_TEMPERATUREDP,
            //
            // Сводка:
            //     Тревоги: Биты отправки тревог; Id: 0x2008; Размер: 1 байтов; Значения:
            //     0b0_0D1_0C1_0B1_0A0: 0A = 1 при влажности < min или > max
            //     0B = 1 при температуре < min или > max
            //     0C = 1 при давлении < min или > max
            //     0D = 1 при точке антерции температуры < min или > max
            //     D1 = 1 при низком заряде батарей
            ALARM_SEND_BITS,
            //
            // Сводка:
            //     Устройство: Флаг инициации опроса датчика при включении; Id: 0х2009; Размер:
            //     2 байта; Значения: 0xXXYY, где:
            //     YY - установите 1 если нужно однократно опросить датчик после включения (целиком
            //     восстановить конфигурацию) ;
            //     XX - установите 1, чтобы включить проверку правильности подключенного датчика
            //     перед каждым измерением.
            IS_CHECK_SENSOR_CONNECTION,
            //
            // Сводка:
            //     Устройство: Серийный номер; Id: 0xFFF
            SERIAL_NUMBER,
            //
            // Сводка:
            //     Обслуживание: Сохранить текущие параметры устройства как заводские установки;
            //     Id: 0xE255
            FACTORY_SAVE
        }
        #endregion

        #region HID005
        //
        // Сводка:
        //     Команда для чтения и записи регистров. Используется для установки/получения
        //     всех настроек.
        public Command HID005_Variable(VariablesTable variable, VariablesDirection direction, byte[] value)
        {
            // Request layout is [table index][direction][value...]. For example, writing a 4-byte
            // float gives a 6-byte array with the value at offsets 2 to 5.
            byte[] array = new byte[2 + value.Length];
            array[0] = (byte)variable;
            array[1] = (byte)direction;
            Array.Copy(value, 0, array, 2, value.Length);
            // The whole value is copied, so the caller must already have encoded it in the byte
            // size the register expects.
            return new Command(PI002_Commands.HID005_Variable, array);
        }

        //
        // Сводка:
        //     Команда для чтения и записи регистров. Используется для установки/получения
        //     всех настроек.
        public Command HID005_Variable(VariablesTable variable, VariablesDirection direction)
        {
            // Read form with no payload. It carries only the table index and the direction byte.
            byte[] array = new byte[2]
            {
                (byte)variable,
                (byte)direction
            };
            return new Command(PI002_Commands.HID005_Variable, array);
        }
        //
        // Сводка:
        //     Обработка ответа устройства с изменением в интерфейсе.
        public bool HID005_Variable(Command msg)
        {
            // A nonzero status means the device rejected or failed the request. The method returns
            // false and leaves every property unchanged.
            if (msg.CommandStatus != 0)
            {
                return false;
            }
            // The reply echoes the table index in Data[0], and the register's payload starts at
            // Data[1]. All offsets below are therefore one higher than in the register layouts
            // above.
            switch ((VariablesTable)msg.Data[0])
            {
                case VariablesTable.BATTERY_PERCENTAGE:
                    // Two bytes at Data[1..2]. BitConverter reads them in the machine's byte
                    // order, which is little-endian on the x86 platforms .NET Framework runs on.
                    base.BatteryPercent = BitConverter.ToInt16(msg.Data, 1);
                    break;
                case VariablesTable.RADIO_FW:
                    base.RadioFW = BitConverter.ToInt16(msg.Data, 1);
                    break;
                case VariablesTable.RADIO_EUI64:
                    {
                        // The string length is taken from DataSize minus the echoed index byte, so
                        // the whole remaining payload is decoded as ASCII. Any trailing bytes the
                        // device sends become part of the string.
                        byte[] array2 = new byte[msg.DataSize - 1];
                        Array.Copy(msg.Data, 1, array2, 0, array2.Length);
                        base.RadioEUI64 = Encoding.ASCII.GetString(array2);
                        break;
                    }
                case VariablesTable.RADIO_CH:
                    // The channel fits in one byte, so only Data[1] is read.
                    base.RadioChannel = msg.Data[1];
                    break;
                case VariablesTable.RADIO_PID:
                    {
                        byte[] array4 = new byte[msg.DataSize - 1];
                        Array.Copy(msg.Data, 1, array4, 0, array4.Length);
                        base.RadioPID = Encoding.ASCII.GetString(array4);
                        break;
                    }
                case VariablesTable.RADIO_EPID:
                    {
                        byte[] array3 = new byte[msg.DataSize - 1];
                        Array.Copy(msg.Data, 1, array3, 0, array3.Length);
                        base.RadioEPID = Encoding.ASCII.GetString(array3);
                        break;
                    }
                case VariablesTable.RADIO_SSINK:
                    {
                        byte[] array = new byte[msg.DataSize - 1];
                        Array.Copy(msg.Data, 1, array, 0, array.Length);
                        base.RadioSSINK = Encoding.ASCII.GetString(array);
                        break;
                    }
                // Four consecutive floats at offsets 1, 5, 9 and 13 (1 + 4·k). They are in the
                // order humidity, temperature, dew point, pressure. Pin voltages after offset 17
                // are not read. The same offsets apply to MEASURE_MIN, MEASURE_MAX and
                // MEASURE_AVG.
                case VariablesTable.MEASURE_CURRENT:
                    ValueHumidity = BitConverter.ToSingle(msg.Data, 1);
                    ValueTemperature = BitConverter.ToSingle(msg.Data, 5);
                    ValueTemperatureDP = BitConverter.ToSingle(msg.Data, 9);
                    ValuePressure = BitConverter.ToSingle(msg.Data, 13);
                    break;
                case VariablesTable.MEASURE_MIN:
                    MinHumidity = BitConverter.ToSingle(msg.Data, 1);
                    MinTemperature = BitConverter.ToSingle(msg.Data, 5);
                    MinTemperatureDP = BitConverter.ToSingle(msg.Data, 9);
                    MinPressure = BitConverter.ToSingle(msg.Data, 13);
                    break;
                case VariablesTable.MEASURE_MAX:
                    MaxHumidity = BitConverter.ToSingle(msg.Data, 1);
                    MaxTemperature = BitConverter.ToSingle(msg.Data, 5);
                    MaxTemperatureDP = BitConverter.ToSingle(msg.Data, 9);
                    MaxPressure = BitConverter.ToSingle(msg.Data, 13);
                    break;
                case VariablesTable.MEASURE_AVG:
                    AvgHumidity = BitConverter.ToSingle(msg.Data, 1);
                    AvgTemperature = BitConverter.ToSingle(msg.Data, 5);
                    AvgTemperatureDP = BitConverter.ToSingle(msg.Data, 9);
                    AvgPressure = BitConverter.ToSingle(msg.Data, 13);
                    break;
                case VariablesTable.SECS_MEASURE:
                    // Only the low byte is used, which covers the 1 to 60 second range.
                    base.PeriodMeasure = msg.Data[1];
                    break;
                case VariablesTable.MINS_ARCHIVE:
                    // Two bytes assembled little-endian, and the upper bytes of the register are
                    // not read. For example, Data[1]=0xA0 and Data[2]=0x05 give 160 + 5·256 = 1440
                    // minutes.
                    base.PeriodArchive = msg.Data[1] + (msg.Data[2] << 8);
                    break;
                case VariablesTable.MINS_AVG:
                    // Same two-byte little-endian assembly as MINS_ARCHIVE. For example, 0x78 and
                    // 0x00 give 120 minutes.
                    base.PeriodAvg = msg.Data[1] + (msg.Data[2] << 8);
                    break;
                case VariablesTable.MINS_RADIO:
                    // Same two-byte little-endian assembly. The 1 to 1440 minute range fits in 16
                    // bits.
                    base.PeriodRadio = msg.Data[1] + (msg.Data[2] << 8);
                    break;
                case VariablesTable.NUMBER_OF_RECONNECTS:
                    // One byte is read, which covers the 2 to 10 range.
                    NumberOfReconnects = msg.Data[1];
                    break;
                case VariablesTable.MINS_OF_RECONNECTS:
                    MinsSleepOnReconnects = msg.Data[1];
                    break;
                case VariablesTable.MIN_ALARM_HUMIDITY:
                    // Each alarm limit is a single 4-byte float starting at Data[1].
                    MinAlarmHumidity = BitConverter.ToSingle(msg.Data, 1);
                    break;
                case VariablesTable.MAX_ALARM_HUMIDITY:
                    MaxAlarmHumidity = BitConverter.ToSingle(msg.Data, 1);
                    break;
                case VariablesTable.MIN_ALARM_TEMPERATURE:
                    MinAlarmTemperature = BitConverter.ToSingle(msg.Data, 1);
                    break;
                case VariablesTable.MAX_ALARM_TEMPERATURE:
                    MaxAlarmTemperature = BitConverter.ToSingle(msg.Data, 1);
                    break;
                case VariablesTable.MIN_ALARM_PRESSURE:
                    MinAlarmPressure = BitConverter.ToSingle(msg.Data, 1);
                    break;
                case VariablesTable.MAX_ALARM_PRESSURE:
                    MaxAlarmPressure = BitConverter.ToSingle(msg.Data, 1);
                    break;
                case VariablesTable.MIN_ALARM_TEMPERATUREDP:
                    MinAlarmTemperatureDP = BitConverter.ToSingle(msg.Data, 1);
                    break;
                case VariablesTable.MAX_ALARM_TEMPERATUREDP:
                    MaxAlarmTemperatureDP = BitConverter.ToSingle(msg.Data, 1);
                    break;
                // Bit 0 is humidity, bit 1 temperature, bit 2 pressure, bit 3 dew point and bit 4
                // battery. For example, b = 0x13 sets humidity, temperature and battery, and
                // clears pressure and dew point. Bits 5 to 7 are not read.
                case VariablesTable.ALARM_SEND_BITS:
                    {
                        byte b = msg.Data[1];
                        // Pressure is bit 2 and dew point is bit 3. This is not the same order as
                        // the property declarations, so keep the masks tied to the bit meanings,
                        // not to the declaration order.
                        IsSendAlarmHumidity = (b & 1) != 0;
                        IsSendAlarmTemperature = (b & 2) != 0;
                        IsSendAlarmPressure = (b & 4) != 0;
                        IsSendAlarmTemperatureDP = (b & 8) != 0;
                        IsSendAlarmBattery = (b & 0x10) != 0;
                        break;
                    }
                case VariablesTable.IS_CHECK_SENSOR_CONNECTION:
                    // Only bit 0 of the high byte is read. The other byte of this register does not
                    // affect the property.
                    base.IsCheckSensorConnection = ((msg.Data[2] & 1) != 0);
                    break;
                case VariablesTable.SERIAL_NUMBER:
                    // Four bytes starting at Data[1], in machine byte order.
                    base.SerialNumber = BitConverter.ToInt32(msg.Data, 1);
                    break;
            }
            // Registers with no case here are accepted but change nothing. These include PIN_LOCK,
            // FACTORY_SAVE and any index outside the enum. The method returns true for them
            // whenever the status is zero.
            return true;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Only queues requests; it does not wait for any reply. The properties are filled later as
        /// each reply goes through HID005_Variable(Command).
        /// </summary>
        public override void ReadAllParameters()
        {
            var values = Enum.GetValues(typeof(VariablesTable));

            // Sensor info, time and error status are queued first, so they are sent before the
            // register reads, assuming AddCommand keeps queue order.
            AddCommand(HID003_GetSensorInfo());
            AddCommand(HID006_ReadTime());
            AddCommand(HID002_GetErrorStatus());

            // One READ request for every VariablesTable member, in declaration order. Adding a
            // member to the enum adds a read here with no other change.
            foreach (VariablesTable value in values)
            {
                AddCommand(HID005_Variable(value, VariablesDirection.READ));
            }
        }
        #endregion
    }
}
