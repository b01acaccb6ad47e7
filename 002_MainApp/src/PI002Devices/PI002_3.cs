/*
 * Holds a second device model's ADC temperature readings, display timeout, a calibration table and
 * a sensor-type list as properties, and exchanges them through HID005 variable messages. Requests
 * put the VariablesTable id in byte 0 and the direction in byte 1, followed by any payload.
 * Replies are decoded from offset 1 by HID005_Variable(Command). An ADC_RAW_RESISTANCE reply
 * writes into the calibration point chosen by SelectedPointADC, so that index has to be set before
 * such a reply arrives. ReadAllParameters queues time and error-status requests, then a READ for
 * every table entry.
 */
using OxyPlot;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using HIDDevice;
using static HIDDevice.Params.Enums;

namespace MainApp.PI002Devices
{
    public class PI002_3 : Device, INotifyPropertyChanged
    {
        public static readonly byte ClassPi002Type = 2; // 0 - ПИ-002/1M, 1 - ПИ-002/2М, 2 - ПИ-002/3М
        public string ClassModuleVersion => _classModuleVersion;
        public static readonly string ClassDeviceName = "ПИ-002/3М";
        private static readonly string _classModuleVersion = "1.0.1.0";

        public PlotModel ChartModel { get => _chartModel; protected set => _chartModel = value; }
        /// <summary>
        /// Non-null from construction; only this class or a derived class can replace it through
        /// the protected setter.
        /// </summary>
        protected PlotModel _chartModel = new PlotModel();

        #region Variables
        /// <summary>
        /// Only the first float of each MEASURE_* reply is stored in these four properties. The
        /// further floats listed in the table comments are not decoded.
        /// </summary>
        protected float _minTemperatureADC;
        public float MinTemperatureADC
        {
            get => _minTemperatureADC;
            protected set
            {
                _minTemperatureADC = value;
                OnPropertyChanged("MinTemperatureADC");
            }
        }
        protected float _maxTemperatureADC;
        public float MaxTemperatureADC
        {
            get => _maxTemperatureADC;
            protected set
            {
                _maxTemperatureADC = value;
                OnPropertyChanged("MaxTemperatureADC");
            }
        }
        protected float _avgTemperatureADC;
        public float AvgTemperatureADC
        {
            get => _avgTemperatureADC;
            protected set
            {
                _avgTemperatureADC = value;
                OnPropertyChanged("AvgTemperatureADC");
            }
        }
        protected float _valueTemperatureADC;
        public float ValueTemperatureADC
        {
            get => _valueTemperatureADC;
            protected set
            {
                _valueTemperatureADC = value;
                OnPropertyChanged("ValueTemperatureADC");
            }
        }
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
        /// <summary>
        /// A single calibration set built from a count of 9, nine zeroed floats and nine fixed
        /// values from 10 to 4000. ADC_RAW_RESISTANCE replies write into element 0 only.
        /// </summary>
        private CalibrationADC[] _calibrationADC = new CalibrationADC[1]
        {
            new CalibrationADC(9, new float[9], new float[9]{10, 50, 100, 150, 300, 1000, 2000, 3000, 4000})
        };
        public CalibrationADC[] calibrationADC { get => _calibrationADC; set => _calibrationADC = value; }
        /// <summary>
        /// -1 means no point is selected, and ADC_RAW_RESISTANCE replies are then discarded. Any
        /// other value must index an existing entry of calibrationADC[0].Data.
        /// </summary>
        private int _selectedPointADC = -1;
        public int SelectedPointADC
        {
            get => _selectedPointADC;
            set => _selectedPointADC = value;
        }

        /// <summary>
        /// Built on the first read of PVTypeList, and the same collection is returned afterwards.
        /// Its ten entries are the GetDescription text of the PVType members, in the order listed.
        /// </summary>
        private ObservableCollection<string> _pvTypeList;
        public ObservableCollection<string> PVTypeList
        {
            get
            {
                if (_pvTypeList == null)
                {
                    _pvTypeList = new ObservableCollection<string>()
                    {
                        HIDDevice.Params.Enums.GetDescription(PVType.G_305),
                        HIDDevice.Params.Enums.GetDescription(PVType.G_100Pt),
                        HIDDevice.Params.Enums.GetDescription(PVType.G_100M),
                        HIDDevice.Params.Enums.GetDescription(PVType.Cu_50),
                        HIDDevice.Params.Enums.GetDescription(PVType.Cu_100),
                        HIDDevice.Params.Enums.GetDescription(PVType.P_306),
                        HIDDevice.Params.Enums.GetDescription(PVType.P_350Pt),
                        HIDDevice.Params.Enums.GetDescription(PVType.P_350M),
                        HIDDevice.Params.Enums.GetDescription(PVType.SP),
                        HIDDevice.Params.Enums.GetDescription(PVType.RvGv)
                    };
                }
                return _pvTypeList;
            }
        }
        #endregion Variables

        /// <summary>
        /// Ids 0 to 13 match PI002_1; ADC_SENSOR_TYPE (14), ADC_RAW_RESISTANCE (15), CALIBRATION_PV
        /// (16) and PERIOD_ADC (17) extend the table, and the numeric order is what goes on the
        /// wire.
        /// </summary>
        public enum VariablesTable
        {
            BATTERY_PERCENTAGE, // R, NONE(int) -> Status(0)
            PIN_LOCK,           // W/R, Pin(int) -> Status(0)/ W, Pin(int), NewPin(int) -> Status(0) Запись пин кода, а так же постановка и снятие блокировки.
                                //                  R, NONE -> Status(int) 0 - прибор не заблокирован, 1 - прибор заблокирован
            MEASURE_CURRENT,    // R, NONE -> Index(byte), ADC(float), Ohms(float), Tenths(float)
            MEASURE_MIN,        // R, NONE -> Index(byte), ADC(float), Ohms(float), Tenths(float)
            MEASURE_MAX,        // R, NONE -> Index(byte), ADC(float), Ohms(float), Tenths(float)
            MEASURE_AVG,        // R, NONE -> Index(byte), ADC(float), Ohms(float), Tenths(float)
            SECS_MEASURE,       // W/R, Period(int) -> Status(0) / Period(int), R, IntervalMin(directional), IntervalMax(directional)
            MINS_ARCHIVE,       // W/R, Period(int) -> Status(0) / Period(int), R, IntervalMin(directional), IntervalMax(directional)
            MINS_AVG,           // W/R, Period(int) -> Status(0) / Period(int), R, IntervalMin(directional), IntervalMax(directional)
            DISPLAY_TIME_OUT,   // W/R, Timeout(int) -> Status(0) / Timeout(int), R, IntervalMin(directional), IntervalMax(directional)
            IS_CHECK_SENSOR_CONNECTION, // W/R, Value(bool) -> Status(0) / Value(bool) Проверка подключения термопреобразователя сопротивления
            SERIAL_NUMBER,              // W/R, NONE -> Status(int) / PIN(int), Number(int) -> Status(0) / R, NONE -> Status(int), W, Number(int) -> Status(0) Записывать может только неблокированный прибор
            FACTORY_SAVE,               // W, синхронное сохранение во flash всех настроек с ОЗУ. Дорогая операция с флешом
            ARCHIVE_CLEAR,              // W, NONE -> Status(0) Очистка архива. После выполнения также перезаписываются настройки.
            ADC_SENSOR_TYPE,            // W/R, SensorType -> Status(0) / R, NONE -> Status(SensorType)
            ADC_RAW_RESISTANCE,         // R, NONE -> Status(Resistance)
            CALIBRATION_PV,             // W/R, Index(byte), Resistance1(float), R1(float), Resistance2(float), R2(float) -> Status(0) / R, Index(byte), Resistance1(float), R1(float), Resistance2(float), R2(float) -> Status(0)
            PERIOD_ADC                  // W/R, Period(ushort) -> Status(0) / Period(ushort), R, IntervalMin(directional), IntervalMax(directional)
        }

        public enum VariablesDirection
        {
            READ, WRITE
        }

        /// <summary>
        /// Payload follows the two header bytes: writing PERIOD_ADC with value {0xE8, 0x03} gives
        /// {17, 1, 0xE8, 0x03}. value must not be null, since its Length sizes the buffer.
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
        /// Header-only request used for every READ in ReadAllParameters; ADC_SENSOR_TYPE gives {14,
        /// 0}.
        /// </summary>
        public Command HID005_Variable(VariablesTable variable, VariablesDirection direction)
        {
            var data = new byte[2];
            data[0] = (byte)variable;
            data[1] = (byte)direction;
            return new Command(PI002_Commands.HID005_VARIABLE, data);
        }

        public bool HID005_Variable(Command msg)
        {
            // Any status other than HID_ERROR_NO_ERROR leaves every property unchanged and reports false to
            // the caller.
            if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR) { return false; }

            // PIN_LOCK, FACTORY_SAVE, ARCHIVE_CLEAR and CALIBRATION_PV have no case here, so they
            // change nothing but still return true.
            switch ((VariablesTable)msg.Data[0])
            {
                case VariablesTable.BATTERY_PERCENTAGE:
                    BatteryPercent = BitConverter.ToInt16(msg.Data, 1);
                    break;
                case VariablesTable.MEASURE_CURRENT:
                    // Only the float at offsets 1 to 4 is read, so a five-byte reply is enough for
                    // any MEASURE_* case.
                    ValueTemperatureADC = BitConverter.ToSingle(msg.Data, 1);
                    break;
                case VariablesTable.MEASURE_MIN:
                    MinTemperatureADC = BitConverter.ToSingle(msg.Data, 1);
                    break;
                case VariablesTable.MEASURE_MAX:
                    MaxTemperatureADC = BitConverter.ToSingle(msg.Data, 1);
                    break;
                case VariablesTable.MEASURE_AVG:
                    AvgTemperatureADC = BitConverter.ToSingle(msg.Data, 1);
                    break;
                case VariablesTable.SECS_MEASURE:
                    // A single byte, so this path yields only 0 to 255.
                    PeriodMeasure = msg.Data[1];
                    break;
                case VariablesTable.MINS_ARCHIVE:
                    // Little-endian by hand: Data[1] = 0x3C and Data[2] = 0x00 give 60.
                    PeriodArchive = msg.Data[1] + (msg.Data[2] << 8);
                    break;
                case VariablesTable.MINS_AVG:
                    PeriodAvg = msg.Data[1] + (msg.Data[2] << 8);
                    break;
                case VariablesTable.DISPLAY_TIME_OUT:
                    DisplayTimeOut = BitConverter.ToInt32(msg.Data, 1);
                    break;
                case VariablesTable.IS_CHECK_SENSOR_CONNECTION:
                    // Only bit 0 counts: 0x02 gives false, 0x03 gives true.
                    IsCheckSensorConnection = (msg.Data[1] & 0x01) == 0 ? false : true;
                    break;
                case VariablesTable.SERIAL_NUMBER:
                    SerialNumber = BitConverter.ToInt32(msg.Data, 1);
                    break;
                case VariablesTable.ADC_SENSOR_TYPE:
                    // The raw byte is cast straight to PVType; C# accepts a byte with no matching
                    // member without raising an error.
                    PVType = (PVType)(msg.Data[1]);
                    break;
                case VariablesTable.ADC_RAW_RESISTANCE:
                    // Skipped while no point is selected; otherwise the float at offset 1 becomes
                    // the X value of the selected point.
                    if (SelectedPointADC != -1)
                    {
                        calibrationADC[0].Data[SelectedPointADC].X = BitConverter.ToSingle(msg.Data, 1);
                    }
                    break;
                case VariablesTable.PERIOD_ADC:
                    // Unsigned 16-bit value in the machine's byte order: bytes 0xE8, 0x03 give
                    // 1000 on a little-endian machine.
                    PeriodADC = BitConverter.ToUInt16(msg.Data, 1);
                    break;
            }
            return true;
        }

        /// <summary>
        /// No device-info or sensor-info request is queued here. The order is time, error status,
        /// then one READ per id from 0 through 17 ascending, as Enum.GetValues returns them.
        /// </summary>
        public override void ReadAllParameters()
        {
            var VariablesTable = Enum.GetValues(typeof(VariablesTable));
            AddCommand(HID006_ReadTime());
            AddCommand(HID002_GetErrorStatus());
            foreach (var v in VariablesTable)
            {
                AddCommand(HID005_Variable((VariablesTable)v, VariablesDirection.READ));
            }
        }
    }
}
