/*
 * Models one wireless logger of humidity, temperature, dew point and pressure, reached through the
 * HIDDevice base class. It exposes the logger's readings, alarm limits, alarm-send flags and
 * reconnect settings as bindable properties. Requests are command 5 (HID005_VARIABLE) frames
 * whose payload starts with a variable id and a read/write direction byte. ReadAllParameters asks
 * for every id together with sensor info, time and error status. Replies go to the bool overload
 * of HID005_Variable, which dispatches on the echoed id and stores the decoded value in the
 * matching property. Until a reply arrives, the fields keep their initializers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Net.Sockets;
using System.Security.Cryptography;
using Modbus;
using HIDDevice;
using OxyPlot;
using HIDDevice.Params;
using static HIDDevice.Params.Enums;



namespace MainApp.PI002Devices
{
    public class PI002_11Z : global::HIDDevice.Device, INotifyPropertyChanged
    {
        /// <summary>
        /// Last minimum, maximum, average and current readings, set only from MEASURE_MIN, MAX, AVG
        /// and CURRENT replies; they stay 0 until the first such reply is decoded.
        /// </summary>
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

        //Параметры тревог
        protected float _minAlarmHumidity = 5F;
        /// <summary>
        /// These limit pairs are only the values shown before the device answers. Each is replaced
        /// by the float carried in the matching MIN_ALARM_* or MAX_ALARM_* reply, and nothing here
        /// checks that a minimum stays below its maximum.
        /// </summary>
        protected float _maxAlarmHumidity = 95F;

        protected float _minAlarmTemperature = 5F;
        protected float _maxAlarmTemperature = 55F;

        protected float _minAlarmTemperatureDP = -45F;
        protected float _maxAlarmTemperatureDP = 55F;

        protected float _minAlarmPressure = 85F;
        protected float _maxAlarmPressure = 115F;

        /// <summary>
        /// All five flags start false and are always set together from the single ALARM_SEND_BITS
        /// byte, one bit each.
        /// </summary>
        protected bool _isSendAlarmHumidity = false;
        protected bool _isSendAlarmTemperature = false;
        protected bool _isSendAlarmTemperatureDP = false;
        protected bool _isSendAlarmPressure = false;
        protected bool _isSendAlarmBattery = false;

        //Параметры реконнекта
        protected int _numberOfReconnects = 3;
        /// <summary>
        /// Reconnect count and sleep minutes are each decoded from one byte, so device values range
        /// from 0 to 255; 3 and 3 are shown until a reply arrives.
        /// </summary>
        protected int _minsSleepOnReconnects = 3;


        //Класс-наследник PI002 с типом = 4 (PI002_11Z)
        public static readonly byte ClassPi002Type = 4;
        //Название класса - вида устройства
        public static readonly string ClassDeviceName = "ПИ-002/11М ZigBee";
        //Версия наследуемого этим устройством модуля
        private static readonly string _classModuleVersion = "1.0.0.0";

        /// <summary>
        /// Starts as an empty plot model; nothing in this class adds series to it.
        /// </summary>
        protected PlotModel _chartModel = new PlotModel();

        #region Доступные переменные устройства
        public string ClassModuleVersion { get { return _classModuleVersion; } }

        public PlotModel ChartModel
        {
            get { return _chartModel; }
            protected set { _chartModel = value; }
        }

        /// <summary>
        /// Every reading, limit and flag property below follows the same pattern. The getter is
        /// public and the setter is protected, so only this class or a subclass changes the value.
        /// Each set raises a change notification by name through OnPropertyChanged, even when the
        /// value is unchanged.
        /// </summary>
        public float MinHumidity
        {
            get { return _minHumidity; }
            protected set { _minHumidity = value; OnPropertyChanged("MinHumidity"); }
        }

        public float MaxHumidity
        {
            get { return _maxHumidity; }
            protected set { _maxHumidity = value; OnPropertyChanged("MaxHumidity"); }
        }

        public float AvgHumidity
        {
            get { return _avgHumidity; }
            protected set { _avgHumidity = value; OnPropertyChanged("AvgHumidity"); }
        }

        public float ValueHumidity
        {
            get { return _valueHumidity; }
            protected set { _valueHumidity = value; OnPropertyChanged("ValueHumidity"); }
        }

        public float MinTemperature
        {
            get { return _minTemperature; }
            protected set { _minTemperature = value; OnPropertyChanged("MinTemperature"); }
        }

        public float MaxTemperature
        {
            get { return _maxTemperature; }
            protected set { _maxTemperature = value; OnPropertyChanged("MaxTemperature"); }
        }

        public float AvgTemperature
        {
            get { return _avgTemperature; }
            protected set { _avgTemperature = value; OnPropertyChanged("AvgTemperature"); }
        }

        public float ValueTemperature
        {
            get { return _valueTemperature; }
            protected set { _valueTemperature = value; OnPropertyChanged("ValueTemperature"); }
        }

        public float MinPressure
        {
            get { return _minPressure; }
            protected set { _minPressure = value; OnPropertyChanged("MinPressure"); }
        }

        public float MaxPressure
        {
            get { return _maxPressure; }
            protected set { _maxPressure = value; OnPropertyChanged("MaxPressure"); }
        }

        public float AvgPressure
        {
            get { return _avgPressure; }
            protected set { _avgPressure = value; OnPropertyChanged("AvgPressure"); }
        }

        public float ValuePressure
        {
            get { return _valuePressure; }
            protected set { _valuePressure = value; OnPropertyChanged("ValuePressure"); }
        }

        public float MinTemperatureDP
        {
            get { return _minTemperatureDP; }
            protected set { _minTemperatureDP = value; OnPropertyChanged("MinTemperatureDP"); }
        }

        public float MaxTemperatureDP
        {
            get { return _maxTemperatureDP; }
            protected set { _maxTemperatureDP = value; OnPropertyChanged("MaxTemperatureDP"); }
        }

        public float AvgTemperatureDP
        {
            get { return _avgTemperatureDP; }
            protected set { _avgTemperatureDP = value; OnPropertyChanged("AvgTemperatureDP"); }
        }

        public float ValueTemperatureDP
        {
            get { return _valueTemperatureDP; }
            protected set { _valueTemperatureDP = value; OnPropertyChanged("ValueTemperatureDP"); }
        }

        public float MinAlarmHumidity
        {
            get { return _minAlarmHumidity; }
            protected set { _minAlarmHumidity = value; OnPropertyChanged("MinAlarmHumidity"); }
        }

        public float MaxAlarmHumidity
        {
            get { return _maxAlarmHumidity; }
            protected set { _maxAlarmHumidity = value; OnPropertyChanged("MaxAlarmHumidity"); }
        }

        public float MinAlarmTemperature
        {
            get { return _minAlarmTemperature; }
            protected set { _minAlarmTemperature = value; OnPropertyChanged("MinAlarmTemperature"); }
        }

        public float MaxAlarmTemperature
        {
            get { return _maxAlarmTemperature; }
            protected set { _maxAlarmTemperature = value; OnPropertyChanged("MaxAlarmTemperature"); }
        }

        public float MinAlarmTemperatureDP
        {
            get { return _minAlarmTemperatureDP; }
            protected set { _minAlarmTemperatureDP = value; OnPropertyChanged("MinAlarmTemperatureDP"); }
        }

        public float MaxAlarmTemperatureDP
        {
            get { return _maxAlarmTemperatureDP; }
            protected set { _maxAlarmTemperatureDP = value; OnPropertyChanged("MaxAlarmTemperatureDP"); }
        }

        public float MinAlarmPressure
        {
            get { return _minAlarmPressure; }
            protected set { _minAlarmPressure = value; OnPropertyChanged("MinAlarmPressure"); }
        }

        public float MaxAlarmPressure
        {
            get { return _maxAlarmPressure; }
            protected set { _maxAlarmPressure = value; OnPropertyChanged("MaxAlarmPressure"); }
        }

        public bool IsSendAlarmHumidity
        {
            get { return _isSendAlarmHumidity; }
            protected set { _isSendAlarmHumidity = value; OnPropertyChanged("IsSendAlarmHumidity"); }
        }

        public bool IsSendAlarmTemperature
        {
            get { return _isSendAlarmTemperature; }
            protected set { _isSendAlarmTemperature = value; OnPropertyChanged("IsSendAlarmTemperature"); }
        }

        public bool IsSendAlarmTemperatureDP
        {
            get { return _isSendAlarmTemperatureDP; }
            protected set { _isSendAlarmTemperatureDP = value; OnPropertyChanged("IsSendAlarmTemperatureDP"); }
        }

        public bool IsSendAlarmPressure
        {
            get { return _isSendAlarmPressure; }
            protected set { _isSendAlarmPressure = value; OnPropertyChanged("IsSendAlarmPressure"); }
        }

        public bool IsSendAlarmBattery
        {
            get { return _isSendAlarmBattery; }
            protected set { _isSendAlarmBattery = value; OnPropertyChanged("IsSendAlarmBattery"); }
        }

        public int NumberOfReconnects
        {
            get { return _numberOfReconnects; }
            protected set { _numberOfReconnects = value; OnPropertyChanged("NumberOfReconnects"); }
        }

        public int MinsSleepOnReconnects
        {
            get { return _minsSleepOnReconnects; }
            protected set { _minsSleepOnReconnects = value; OnPropertyChanged("MinsSleepOnReconnects"); }
        }


        #endregion

        #region Работа с передачей сообщений 5-й команды
        /// <summary>
        /// Variable ids sent in byte 0 of every command 5 payload. The numeric values are the wire
        /// ids, so renumbering breaks the exchange with the device. ReadAllParameters walks this
        /// enum, so a new member is requested automatically, but it is only decoded once
        /// HID005_Variable(Command) has a case for it.
        /// </summary>
        public enum VariablesTable : int
        {
            BATTERY_PERCENTAGE = 0,
            RADIO_FW = 1,
            RADIO_EUI64 = 2,
            RADIO_CH = 3,
            RADIO_PID = 4,
            RADIO_EPID = 5,
            RADIO_SSINK = 6,
            PIN_LOCK = 7,
            MEASURE_CURRENT = 8,
            MEASURE_MIN = 9,
            MEASURE_MAX = 10,
            MEASURE_AVG = 11,
            SECS_MEASURE = 12,
            MINS_ARCHIVE = 13,
            MINS_AVG = 14,
            MINS_RADIO = 15,
            NUMBER_OF_RECONNECTS = 16,
            MINS_OF_RECONNECTS = 17,
            MIN_ALARM_HUMIDITY = 18,
            MAX_ALARM_HUMIDITY = 19,
            MIN_ALARM_TEMPERATURE = 20,
            MAX_ALARM_TEMPERATURE = 21,
            MIN_ALARM_PRESSURE = 22,
            MAX_ALARM_PRESSURE = 23,
            MIN_ALARM_TEMPERATUREDP = 24,
            MAX_ALARM_TEMPERATUREDP = 25,
            ALARM_SEND_BITS = 26,
            IS_CHECK_SENSOR_CONNECTION = 27,
            SERIAL_NUMBER = 28,
            FACTORY_SAVE = 29,
        }
        /// <summary>
        /// Byte 1 of the payload; READ asks for the current value, WRITE is followed by the value
        /// bytes.
        /// </summary>
        public enum VariablesDirection : int
        {
            READ = 0,
            WRITE = 1
        }

        /// <summary>
        /// Builds the two-byte payload [variable id, direction] with no value, the form used for
        /// reads; a read of MINS_ARCHIVE gives {13, 0}.
        /// </summary>
        public Command HID005_Variable(VariablesTable variable, VariablesDirection direction)
        {
            byte[] bytesTemp = new byte[2];

            bytesTemp[0] = (byte)variable;
            bytesTemp[1] = (byte)direction;

            return new Command(PI002_Commands.HID005_VARIABLE, bytesTemp);
        }

        /// <summary>
        /// Builds the same header followed by the caller's raw value bytes, so the caller must
        /// encode the value as the parser reads it back. The MINS_* periods are little-endian
        /// 16-bit, and alarm limits are BitConverter floats. Writing MINS_ARCHIVE = 300 means
        /// passing {0x2C, 0x01}, which gives {13, 1, 0x2C, 0x01}. A null value throws at
        /// value.Length.
        /// </summary>
        public Command HID005_Variable(VariablesTable variable, VariablesDirection direction, byte[] value)
        {
            byte[] bytesTemp = new byte[2 + value.Length];

            bytesTemp[0] = (byte)variable;
            bytesTemp[1] = (byte)direction;
            Array.Copy(value, 0, bytesTemp, 2, value.Length);

            return new Command(PI002_Commands.HID005_VARIABLE, bytesTemp);
        }

        //Variables
        public bool HID005_Variable(Command msg)
        {
            // A reply with any status other than HID_ERROR_NO_ERROR returns false and changes no property.
            // Otherwise the method returns true, even for ids with no case such as PIN_LOCK or
            // FACTORY_SAVE, which are accepted without being decoded.
            if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR)
                return false;

            // Data[0] echoes the variable id and the value starts at Data[1]. BitConverter reads
            // in machine byte order, which is little-endian on the x86 Windows targets of .NET
            // Framework.
            switch ((VariablesTable)msg.Data[0])
            {
                case VariablesTable.BATTERY_PERCENTAGE:
                    BatteryPercent = BitConverter.ToInt16(msg.Data, 1);
                    break;

                case VariablesTable.RADIO_FW:
                    RadioFW = BitConverter.ToUInt16(msg.Data, 1);
                    break;

                case VariablesTable.RADIO_EUI64:
                    // String variables take every byte after the id, DataSize - 1 of them, and
                    // decode them as ASCII, so any padding bytes the device sends remain in the
                    // string.
                    byte[] bytesRadioEUI64 = new byte[msg.DataSize - 1];
                    Array.Copy(msg.Data, 1, bytesRadioEUI64, 0, bytesRadioEUI64.Length);
                    RadioEUI64 = System.Text.Encoding.ASCII.GetString(bytesRadioEUI64);
                    break;

                case VariablesTable.RADIO_CH:
                    RadioChannel = msg.Data[1];
                    break;

                case VariablesTable.RADIO_PID:
                    byte[] bytesRadioPID = new byte[msg.DataSize - 1];
                    Array.Copy(msg.Data, 1, bytesRadioPID, 0, bytesRadioPID.Length);
                    RadioPID = System.Text.Encoding.ASCII.GetString(bytesRadioPID);
                    break;

                case VariablesTable.RADIO_EPID:
                    byte[] bytesRadioEPID = new byte[msg.DataSize - 1];
                    Array.Copy(msg.Data, 1, bytesRadioEPID, 0, bytesRadioEPID.Length);
                    RadioEPID = System.Text.Encoding.ASCII.GetString(bytesRadioEPID);
                    break;

                case VariablesTable.RADIO_SSINK:
                    byte[] bytesRadioSSINK = new byte[msg.DataSize - 1];
                    Array.Copy(msg.Data, 1, bytesRadioSSINK, 0, bytesRadioSSINK.Length);
                    RadioSSINK = System.Text.Encoding.ASCII.GetString(bytesRadioSSINK);
                    break;

                case VariablesTable.MEASURE_CURRENT:
                    // Four 4-byte floats sit back to back at offsets 1, 5, 9 and 13, in the order
                    // humidity, temperature, dew point, pressure, so the reply needs at least 17
                    // data bytes. The MIN, MAX and AVG replies use the same layout.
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
                    // Single byte, so the measure period ranges from 0 to 255.
                    PeriodMeasure = msg.Data[1];
                    break;

                case VariablesTable.MINS_ARCHIVE:
                    // The minute periods are 16-bit little-endian, with the low byte at Data[1]
                    // and the high byte at Data[2]. For 0x2C and 0x01 the result is 44 + 256 =
                    // 300.
                    PeriodArchive = msg.Data[1] + (msg.Data[2] << 8);
                    break;

                case VariablesTable.MINS_AVG:
                    PeriodAvg = msg.Data[1] + (msg.Data[2] << 8);
                    break;

                case VariablesTable.MINS_RADIO:
                    PeriodRadio = msg.Data[1] + (msg.Data[2] << 8);
                    break;

                case VariablesTable.NUMBER_OF_RECONNECTS:
                    NumberOfReconnects = msg.Data[1];
                    break;

                case VariablesTable.MINS_OF_RECONNECTS:
                    MinsSleepOnReconnects = msg.Data[1];
                    break;

                case VariablesTable.MIN_ALARM_HUMIDITY:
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

                case VariablesTable.ALARM_SEND_BITS:
                    // Bit 0 is humidity, bit 1 temperature, bit 2 pressure, bit 3 dew point and
                    // bit 4 battery; pressure comes before dew point here, unlike the enum order.
                    // For bits = 0x05 only the humidity and pressure alarms are enabled, and bits
                    // 5 to 7 are ignored.
                    byte bits = msg.Data[1];
                    IsSendAlarmHumidity = (bits & 0b00000001) != 0;
                    IsSendAlarmTemperature = (bits & 0b00000010) != 0;
                    IsSendAlarmPressure = (bits & 0b00000100) != 0;
                    IsSendAlarmTemperatureDP = (bits & 0b00001000) != 0;
                    IsSendAlarmBattery = (bits & 0b00010000) != 0;
                    break;

                case VariablesTable.IS_CHECK_SENSOR_CONNECTION:
                    // Only bit 0 counts; the other bits of the byte are ignored.
                    IsCheckSensorConnection = (msg.Data[1] & 0b00000001) != 0;
                    break;

                case VariablesTable.SERIAL_NUMBER:
                    // The serial number is a signed 32-bit value in Data[1..4].
                    SerialNumber = BitConverter.ToInt32(msg.Data, 1);
                    break;
            }

            return true;
        }
        #endregion
        #region Чтение всех регистров устройства
        /// <summary>
        /// Passes requests to AddCommand in this order: sensor info, time and error status first,
        /// then one READ per VariablesTable member. Enum.GetValues returns the members sorted by
        /// value, so the variables are requested from BATTERY_PERCENTAGE (0) to FACTORY_SAVE (29),
        /// thirty requests in all. This includes ids that the reply parser does not decode.
        /// </summary>
        public override void ReadAllParameters()
        {
            Array values = Enum.GetValues(typeof(VariablesTable));

            //Get Sensor Info
            AddCommand(HID003_GetSensorInfo());

            //Read Time
            AddCommand(HID006_ReadTime());

            AddCommand(HID002_GetErrorStatus());

            //Variables
            foreach (VariablesTable tempVariable in values)
            {
                AddCommand(HID005_Variable(tempVariable, VariablesDirection.READ));
            }
        }
        #endregion
    }
}
