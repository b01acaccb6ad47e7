/*
 * Holds one device model's latest humidity, temperature, DP temperature and pressure readings and
 * its settings as observable properties, and converts them to and from HID005 variable messages.
 * The two HID005_Variable overloads that return a Command build requests: byte 0 is the
 * VariablesTable id, byte 1 is the VariablesDirection, and any payload follows. Replies come back
 * through HID005_Variable(Command), which reads byte 0 to pick the variable and decodes the
 * payload from offset 1 into the matching properties. ReadAllParameters queues the info, time and
 * error-status requests first, then one READ request per table entry, so replies fill the
 * properties in that order.
 */
using OxyPlot;
using System;
using System.ComponentModel;
using HIDDevice;
using static HIDDevice.Params.Enums;

namespace MainApp.PI002Devices
{
    public class PI002_1 : Device, INotifyPropertyChanged
    {
        public static readonly byte ClassPi002Type = 0; // 0 - ПИ-002/1M, 1 - ПИ-002/2М, 2 - ПИ-002/3М
        public string ClassModuleVersion => _classModuleVersion;
        public static readonly string ClassDeviceName = "ПИ-002/1М";
        /// <summary>
        /// Static, so every instance reports the same string; the instance property
        /// ClassModuleVersion only exposes it.
        /// </summary>
        private static readonly string _classModuleVersion = "1.0.0.0";
        public PlotModel ChartModel { get => _chartModel; protected set => _chartModel = value; }
        /// <summary>
        /// Starts as an empty PlotModel, so ChartModel is non-null from construction; only this
        /// class or a derived class can replace it through the protected setter.
        /// </summary>
        protected PlotModel _chartModel = new PlotModel();

        #region Variables
        /// <summary>
        /// Each reading below has the same shape: a protected backing field and a public property
        /// whose protected setter stores the value and then calls OnPropertyChanged with the
        /// property's own name, so that string must be renamed together with the property.
        /// </summary>
        protected float _minHumidity;
        public float MinHumidity
        {
            get => _minHumidity;
            protected set
            {
                _minHumidity = value;
                OnPropertyChanged("MinHumidity");
            }
        }
        protected float _maxHumidity;
        public float MaxHumidity
        {
            get => _maxHumidity;
            protected set
            {
                _maxHumidity = value;
                OnPropertyChanged("MaxHumidity");
            }
        }
        protected float _avgHumidity;
        public float AvgHumidity
        {
            get => _avgHumidity;
            protected set
            {
                _avgHumidity = value;
                OnPropertyChanged("AvgHumidity");
            }
        }
        protected float _valueHumidity;
        public float ValueHumidity
        {
            get => _valueHumidity;
            protected set
            {
                _valueHumidity = value;
                OnPropertyChanged("ValueHumidity");
            }
        }
        protected float _minTemperature;
        public float MinTemperature
        {
            get => _minTemperature;
            protected set
            {
                _minTemperature = value;
                OnPropertyChanged("MinTemperature");
            }
        }
        protected float _maxTemperature;
        public float MaxTemperature
        {
            get => _maxTemperature;
            protected set
            {
                _maxTemperature = value;
                OnPropertyChanged("MaxTemperature");
            }
        }
        protected float _avgTemperature;
        public float AvgTemperature
        {
            get => _avgTemperature;
            protected set
            {
                _avgTemperature = value;
                OnPropertyChanged("AvgTemperature");
            }
        }
        protected float _valueTemperature;
        public float ValueTemperature
        {
            get => _valueTemperature;
            protected set
            {
                _valueTemperature = value;
                OnPropertyChanged("ValueTemperature");
            }
        }
        protected float _minPressure;
        public float MinPressure
        {
            get => _minPressure;
            protected set
            {
                _minPressure = value;
                OnPropertyChanged("MinPressure");
            }
        }
        protected float _maxPressure;
        public float MaxPressure
        {
            get => _maxPressure;
            protected set
            {
                _maxPressure = value;
                OnPropertyChanged("MaxPressure");
            }
        }
        protected float _avgPressure;
        public float AvgPressure
        {
            get => _avgPressure;
            protected set
            {
                _avgPressure = value;
                OnPropertyChanged("AvgPressure");
            }
        }
        protected float _valuePressure;
        public float ValuePressure
        {
            get => _valuePressure;
            protected set
            {
                _valuePressure = value;
                OnPropertyChanged("ValuePressure");
            }
        }
        protected float _minTemperatureDP;
        public float MinTemperatureDP
        {
            get => _minTemperatureDP;
            protected set
            {
                _minTemperatureDP = value;
                OnPropertyChanged("MinTemperatureDP");
            }
        }
        protected float _maxTemperatureDP;
        public float MaxTemperatureDP
        {
            get => _maxTemperatureDP;
            protected set
            {
                _maxTemperatureDP = value;
                OnPropertyChanged("MaxTemperatureDP");
            }
        }
        protected float _avgTemperatureDP;
        public float AvgTemperatureDP
        {
            get => _avgTemperatureDP;
            protected set
            {
                _avgTemperatureDP = value;
                OnPropertyChanged("AvgTemperatureDP");
            }
        }
        protected float _valueTemperatureDP;
        public float ValueTemperatureDP
        {
            get => _valueTemperatureDP;
            protected set
            {
                _valueTemperatureDP = value;
                OnPropertyChanged("ValueTemperatureDP");
            }
        }
        /// <summary>
        /// Unlike the float readings this is an int, filled from four bytes of a DISPLAY_TIME_OUT
        /// reply.
        /// </summary>
        protected int _displayTimeOut;
        public int DisplayTimeOut
        {
            get => _displayTimeOut;
            protected set
            {
                _displayTimeOut = value;
                OnPropertyChanged("DisplayTimeOut");
            }
        }
        #endregion Variables

        /// <summary>
        /// The numeric position of each member is the id sent in byte 0 of every HID005 request and
        /// matched against byte 0 of each reply: BATTERY_PERCENTAGE is 0, SECS_MEASURE is 6 and
        /// ARCHIVE_CLEAR is 13, so inserting or reordering members changes the ids on the wire.
        /// </summary>
        public enum VariablesTable
        {
            BATTERY_PERCENTAGE, // R, NONE(int) -> Status(0)
            PIN_LOCK,           // W/R, Pin(int) -> Status(0)/ W, Pin(int), NewPin(int) -> Status(0) Запись пин кода, а так же постановка и снятие блокировки.
                                //                  R, NONE -> Status(int) 0 - прибор не заблокирован, 1 - прибор заблокирован
            MEASURE_CURRENT,    // R, NONE -> Index(byte), Humidity(float), Tempreture(float), DPTemperature(float), Pressure(float)
            MEASURE_MIN,        // R, NONE -> Index(byte), Humidity(float), Tempreture(float), DPTemperature(float), Pressure(float)
            MEASURE_MAX,        // R, NONE -> Index(byte), Humidity(float), Tempreture(float), DPTemperature(float), Pressure(float)
            MEASURE_AVG,        // R, NONE -> Index(byte), Humidity(float), Tempreture(float), DPTemperature(float), Pressure(float)
            SECS_MEASURE,       // W/R, Period(int) -> Status(0) / Period(int), R, IntervalMin(directional), IntervalMax(directional)
            MINS_ARCHIVE,       // W/R, Period(int) -> Status(0) / Period(int), R, IntervalMin(directional), IntervalMax(directional)
            MINS_AVG,           // W/R, Period(int) -> Status(0) / Period(int), R, IntervalMin(directional), IntervalMax(directional)
            DISPLAY_TIME_OUT,   // W/R, Timeout(int) -> Status(0) / Timeout(int), R, IntervalMin(directional), IntervalMax(directional)
            IS_CHECK_SENSOR_CONNECTION, // W/R, Value(bool) -> Status(0) / Value(bool) Проверка подключения термопреобразователя сопротивления
            SERIAL_NUMBER,              // W/R, NONE -> Status(int) / PIN(int), Number(int) -> Status(0) / R, NONE -> Status(int), W, Number(int) -> Status(0) Записывать может только неблокированный прибор
            FACTORY_SAVE,               // W, синхронное сохранение во flash всех настроек с ОЗУ. Дорогая операция с флешом
            ARCHIVE_CLEAR               // W, NONE -> Status(0) Очистка архива. После выполнения также перезаписываются настройки.
        }

        /// <summary>
        /// Sent in byte 1 of a request as 0 for READ and 1 for WRITE.
        /// </summary>
        public enum VariablesDirection
        {
            READ, WRITE
        }

        /// <summary>
        /// Copies the payload after the two header bytes: SECS_MEASURE with WRITE and value {0x0A}
        /// gives {6, 1, 0x0A}. value must not be null because its Length sizes the buffer; an empty
        /// array gives the same two bytes as the overload below.
        /// </summary>
        public Command HID005_Variable(VariablesTable variable, VariablesDirection direction, byte[] value)
        {
            var data = new byte[2 + value.Length];
            data[0] = (byte)variable;
            data[1] = (byte)direction;
            Array.Copy(value, 0, data, 2, value.Length);
            return new Command(PI002_Commands.HID005_VARIABLE, data);
        }

        /// <summary>
        /// Two-byte request with no payload, used by ReadAllParameters for every READ;
        /// MEASURE_CURRENT gives {2, 0}.
        /// </summary>
        public Command HID005_Variable(VariablesTable variable, VariablesDirection direction)
        {
            var data = new byte[2];
            data[0] = (byte)variable;
            data[1] = (byte)direction;
            return new Command(PI002_Commands.HID005_VARIABLE, data);
        }

        /// <summary>
        /// Returns false only for a status other than HID_ERROR_NO_ERROR, leaving the properties
        /// untouched; otherwise it returns true, including for PIN_LOCK, FACTORY_SAVE,
        /// ARCHIVE_CLEAR or an unknown id, which have no case and change nothing.
        /// </summary>
        public bool HID005_Variable(Command msg)
        {
            if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR) { return false; }

            // Byte 0 is taken as the variable id echoed in the reply, and each payload starts at
            // offset 1. A reply shorter than the offsets read below makes BitConverter throw
            // instead of producing a false result.
            switch ((VariablesTable)msg.Data[0])
            {
                case VariablesTable.BATTERY_PERCENTAGE:
                    // Reads bytes 1 and 2 as a signed 16-bit value in the machine's byte order.
                    BatteryPercent = BitConverter.ToInt16(msg.Data, 1);
                    break;
                case VariablesTable.MEASURE_CURRENT:
                    // Four 4-byte floats at offsets 1, 5, 9 and 13, so the reply needs at least 17
                    // bytes; the min, max and average cases use the same layout.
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
                    // Only one byte is read here, so this path can yield only 0 to 255.
                    PeriodMeasure = msg.Data[1];
                    break;
                case VariablesTable.MINS_ARCHIVE:
                    // Little-endian 16-bit value assembled by hand: Data[1] = 0x2C and Data[2] =
                    // 0x01 give 44 + 256 = 300.
                    PeriodArchive = msg.Data[1] + (msg.Data[2] << 8);
                    break;
                case VariablesTable.MINS_AVG:
                    PeriodAvg = msg.Data[1] + (msg.Data[2] << 8);
                    break;
                case VariablesTable.DISPLAY_TIME_OUT:
                    // Four bytes from offset 1 in the machine's byte order via BitConverter, not
                    // shifted by hand as the period values are.
                    DisplayTimeOut = BitConverter.ToInt32(msg.Data, 1);
                    break;
                case VariablesTable.IS_CHECK_SENSOR_CONNECTION:
                    // Only bit 0 counts: 0x01 and 0x03 give true, while 0x00 and 0x02 give false.
                    IsCheckSensorConnection = (msg.Data[1] & 0x01) == 0 ? false : true;
                    break;
                case VariablesTable.SERIAL_NUMBER:
                    // Same four-byte signed layout as DISPLAY_TIME_OUT.
                    SerialNumber = BitConverter.ToInt32(msg.Data, 1);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Passes requests to AddCommand in this order: device info, sensor info, time, error
        /// status, then one READ for each VariablesTable member in ascending numeric order as
        /// Enum.GetValues returns them, from BATTERY_PERCENTAGE (0) through ARCHIVE_CLEAR (13).
        /// </summary>
        public override void ReadAllParameters()
        {
            var VariablesTable = Enum.GetValues(typeof(VariablesTable));
            AddCommand(HID000_GetDeviceInfo());
            AddCommand(HID003_GetSensorInfo());
            AddCommand(HID006_ReadTime());
            AddCommand(HID002_GetErrorStatus());
            foreach (var v in VariablesTable)
            {
                AddCommand(HID005_Variable((VariablesTable)v, VariablesDirection.READ));
            }
        }
    }
}
