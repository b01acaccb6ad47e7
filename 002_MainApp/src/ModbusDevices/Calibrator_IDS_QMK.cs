/*
 * Drives a Modbus calibrator. A register table maps each logical register to a start address and
 * width, requests go out as function 3, 6 or 16 calls on the wrapped BasicDevice, and replies are
 * decoded back into bindable properties. Replies reach CommandRecieve through the connection's
 * message event; it recovers the start address and passes the bytes to Command_C3, which walks the
 * table and routes each register's words to a property setter that raises PropertyChanged.
 * ReportServerID must be set before any register call because it selects the table.
 */
using Modbus;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;

namespace MainApp.ModbusDevices
{
    public class Calibrator_IDS_QMK : INotifyPropertyChanged
    {
        /// <summary>
        /// Connection wrapper used for every read and write; its message event is the only path by
        /// which replies reach this class.
        /// </summary>
        private BasicDevice _device;
        private ReportServerID _reportServerID { get; set; }

        /// <summary>
        /// Device type code published as a static so other code can match a device to this class
        /// without creating one.
        /// </summary>
        public static readonly uint ClassModbusDeviceType = 0x9B69D911;
        public static readonly string ClassDeviceName = "Калибратор ИД-S | Qмк";
        private static readonly string _classModuleVersion = "1.0.0.0";

        private static readonly string _sSw1_0 = "1.00";
        /// <summary>
        /// Packed version with the major number in the high byte and the minor number in the low
        /// byte: 256 is 0x0100, which SwVersion formats as "1.0".
        /// </summary>
        private static readonly int _iSw1_0 = 256; // 1.00

        /// <summary>
        /// Active register table. It stays null until ReportServerID is assigned, so every read or
        /// write before then fails at the Find call.
        /// </summary>
        List<RegInfo> _regInfo;
        #region Regs 1.0
        /// <summary>
        /// The index of each entry equals its DeviceRegsId value, and each start address is the
        /// previous start plus its size (0, 2, 3, 4, 6 and so on). Command_C3 and ReadRegs rely on
        /// this packing, so a new or resized entry must shift every address after it.
        /// </summary>
        List<RegInfo> _regInfo1_0 = new List<RegInfo>()
        {
            new RegInfo((ushort)DeviceRegsId.REG_DEVICE_ID         , 0 , 2), // 0
            new RegInfo((ushort)DeviceRegsId.REG_VERSION_FW        , 2 , 1), // 1
            new RegInfo((ushort)DeviceRegsId.REG_VERSION_HW        , 3 , 1),// 2
            new RegInfo((ushort)DeviceRegsId.REG_FW_CRC            , 4 , 2),// 3
            new RegInfo((ushort)DeviceRegsId.REG_METROLOG_CRC      , 6 , 2),// 4
            new RegInfo((ushort)DeviceRegsId.REG_SERIAL_NUMBER     , 8 , 2),// 5
            new RegInfo((ushort)DeviceRegsId.REG_ACTION_VALUE      , 10, 2),// 6
            new RegInfo((ushort)DeviceRegsId.REG_ACTION_TYPE       , 12, 1),// 7
            new RegInfo((ushort)DeviceRegsId.REG_MODBUS_ID         , 13, 1),// 8
            new RegInfo((ushort)DeviceRegsId.REG_MODBUS_BAUD       , 14, 1),// 9
            new RegInfo((ushort)DeviceRegsId.REG_MODBUS_PARITY     , 15, 1),// 10
            new RegInfo((ushort)DeviceRegsId.REG_MODBUS_STOP       , 16, 1),// 11
            new RegInfo((ushort)DeviceRegsId.REG_ADC_STATUS        , 17, 1),// 12
            new RegInfo((ushort)DeviceRegsId.REG_ADC_RAW_DATA      , 18, 1),// 13
            new RegInfo((ushort)DeviceRegsId.REG_ADC_RAW_SOURCE    , 19, 2),// 14
            new RegInfo((ushort)DeviceRegsId.REG_ADC_SOURCE        , 21, 2),// 15
            new RegInfo((ushort)DeviceRegsId.REG_IS_RELAY_SUPPLY_ENABLE, 23, 1),// 16
            new RegInfo((ushort)DeviceRegsId.REG_IS_RELAY_I2C_ENABLE, 24, 1),// 17
            new RegInfo((ushort)DeviceRegsId.REG_IC_TYPE           , 25, 1),// 18
            new RegInfo((ushort)DeviceRegsId.REG_FACTORY           , 26, 2),// 19
            new RegInfo((ushort)DeviceRegsId.REG_CALIB_ADC_A       , 28, 2),// 20
            new RegInfo((ushort)DeviceRegsId.REG_CALIB_ADC_B       , 30, 2),// 21
            new RegInfo((ushort)DeviceRegsId.REG_ERROR_STATUS      , 32, 1),// 22
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER0           , 33, 1),// 23
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER1           , 34, 1),// 24
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER2           , 35, 1),// 25
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER3           , 36, 1),// 26
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER4           , 37, 1),// 27
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER5           , 38, 1),// 28
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER6           , 39, 1),// 29
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER7           , 40, 1),// 30
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER8           , 41, 1),// 31
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER9           , 42, 1),// 32
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER10          , 43, 1),// 33
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER11          , 44, 1),// 34
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER12          , 45, 1),// 35
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER13          , 46, 1),// 36
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER14          , 47, 1),// 37
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER15          , 48, 1),// 38
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER16          , 49, 1),// 39
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER17          , 50, 1),// 40
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER18          , 51, 1),// 41
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER19          , 52, 1),// 42
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER20          , 53, 1),// 43
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER21          , 54, 1),// 44
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER22          , 55, 1),// 45
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER23          , 56, 1),// 46
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER24          , 57, 1),// 47
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER25          , 58, 1),// 48
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER26          , 59, 1),// 49
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER27          , 60, 1),// 50
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER28          , 61, 1),// 51
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER29          , 62, 1),// 52
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER30          , 63, 1),// 53
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER31          , 64, 1),// 54
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER32          , 65, 1),// 55
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER33          , 66, 1),// 56
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER34          , 67, 1),// 57
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER35          , 68, 1),// 58
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER36          , 69, 1),// 59
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER37          , 70, 1),// 60
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER38          , 71, 1),// 61
            new RegInfo((ushort)DeviceRegsId.REG_BUFFER39          , 72, 1),// 62
        };
        #endregion

        /// <summary>
        /// Subscribes CommandRecieve to the device's message event; without that subscription no
        /// reply would ever update the properties.
        /// </summary>
        public Calibrator_IDS_QMK(ref BasicDevice Device)
        {
            _device = Device;
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent += CommandRecieve;
        }

        /// <summary>
        /// For creation without a device; the BasicDevice setter must then be used so that the
        /// reply subscription is made.
        /// </summary>
        public Calibrator_IDS_QMK()
        {
        }

        #region Property
        public BasicDevice BasicDevice
        {
            get { return _device; }
            // Each assignment subscribes CommandRecieve to the new device's message event.
            set
            {
                _device = value;
                _device.ConnectionInstance.Callbacks.MessageRecievedEvent += CommandRecieve;
            }
        }
        public ReportServerID ReportServerID
        {
            get { return _reportServerID; }
            // Takes the firmware and hardware versions from the report and picks the register
            // table; every firmware version currently resolves to the 1.0 table.
            set
            {
                _reportServerID = value;
                _swVersion = _reportServerID.FwVersion;
                _hwVersion = _reportServerID.HwVersion;
                _regInfo = _regInfo1_0;
                if (_swVersion <= _iSw1_0)
                {
                    _regInfo = _regInfo1_0;
                }
            }
        }
        /// <summary>
        /// Packed as major in the high byte and minor in the low byte, as filled from
        /// REG_VERSION_FW.
        /// </summary>
        protected int _swVersion;
        protected int _hwVersion;
        protected int _serialNumber;
        protected int _deviceStatus;

        protected string _fwCrc = "";
        protected string _fwMetrologCrc = "";

        private int _modbusId = 1;
        private int _modbusBaud;
        private int _modbusParity;
        private int _modbusStop;

        protected bool _isRelaySupplyEnabled;
        protected bool _isRelayI2CEnabled;

        /// <summary>
        /// Forty slots, one for each REG_BUFFER0 to REG_BUFFER39 register.
        /// </summary>
        public class ConnectedDeviceBuffer
        {
            public short[] i2cBuffer = new short[40];
        }
        /// <summary>
        /// Describes one register of the attached chip: its address, byte size, value and the byte
        /// order used to assemble the value.
        /// </summary>
        public class I2CReg
        {
            public enum OrderType
            {
                LittleEndian,
                BigEndian
            }
            public int Address { get; set; }
            public int Size { get; set; }
            public int Value { get; set; }
            public OrderType Order { get; set; }
        }
        public class ConnectedDevice : ConnectedDeviceBuffer, INotifyPropertyChanged
        {
            public List<I2CReg> Regs = new List<I2CReg>();

            public event PropertyChangedEventHandler PropertyChanged;
            public void OnPropertyChanged([CallerMemberName] string prop = "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
            }
        }

        private int _adcStatus;
        private int _adcRawValue;
        private float _source;

        /// <summary>
        /// Chooses which property a REG_ADC_RAW_SOURCE reply fills: Device4mA when true, Device20mA
        /// when false.
        /// </summary>
        bool isAdc4maReaded = false;
        private float _device4mA;
        private float _device20mA;

        IcType _icType;
        #endregion

        #region Property
        public string ClassModuleVersion
        {
            get { return _classModuleVersion; }
        }

        public string SwVersion
        {
            get
            {
                // Splits the packed word: 0x0102 (258) gives 258 >> 8 = 1 and 258 & 0xFF = 2, so
                // the text is "1.2".
                return $"{_swVersion >> 8}.{_swVersion & 0xFF}";
            }
            set
            {
                // Takes a decimal integer string, which is what Command_C3 passes, not the dotted
                // form the getter returns.
                _swVersion = Convert.ToInt32(value);
                OnPropertyChanged();
            }
        }
        public string HwVersion
        {
            get
            {
                // Same major.minor split as SwVersion, applied to the hardware word.
                return $"{_hwVersion >> 8}.{_hwVersion & 0xFF}";
            }
            set
            {
                _hwVersion = Convert.ToInt32(value);
                OnPropertyChanged();
            }
        }
        public string FWCRC { get { return _fwCrc; } set { _fwCrc = value; OnPropertyChanged(); } }
        public string FW_MetrologCRC { get { return _fwMetrologCrc; } set { _fwMetrologCrc = value; OnPropertyChanged(); } }
        public int SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                _serialNumber = value;
                OnPropertyChanged();
            }
        }
        public int DeviceStatus { get { return _deviceStatus; } set { _deviceStatus = value; OnPropertyChanged(); } }
        public int ModbusId { get { return _modbusId; } set { _modbusId = value; OnPropertyChanged(); } }
        public int ModbusBaud { get { return _modbusBaud; } set { _modbusBaud = value; OnPropertyChanged(); } }
        public int ModbusParity { get { return _modbusParity; } set { _modbusParity = value; OnPropertyChanged(); } }
        public int ModbusStop { get { return _modbusStop; } set { _modbusStop = value; OnPropertyChanged(); } }
        public bool IsRelaySupplyEnabled { get { return _isRelaySupplyEnabled; } set { _isRelaySupplyEnabled = value; OnPropertyChanged(); } }
        public bool IsRelayI2CEnabled { get { return _isRelayI2CEnabled; } set { _isRelayI2CEnabled = value; OnPropertyChanged(); } }
        public int AdcStatus { get { return _adcStatus; } set { _adcStatus = value; OnPropertyChanged(); } }
        public int AdcRawValue { get { return _adcRawValue; } set { _adcRawValue = value; OnPropertyChanged(); } }
        public float Source { get { return _source; } set { _source = value; OnPropertyChanged(); } }
        public float Device4mA { get { return _device4mA; } set { _device4mA = value; OnPropertyChanged(); } }
        public float Device20mA { get { return _device20mA; } set { _device20mA = value; OnPropertyChanged(); } }
        public IcType ICType { get { return _icType; } set { _icType = value; OnPropertyChanged(); } }
        #endregion

        #region ModbusRegs
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills the name of the calling property, so each setter raises the event
        /// under its own name.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
        #endregion
        /// <summary>
        /// Values equal the index of the matching entry in the register table and are compared as
        /// bytes against RegInfo.Id.
        /// </summary>
        enum DeviceRegsId : byte
        {
            REG_DEVICE_ID = 0,
            REG_VERSION_FW = 1,
            REG_VERSION_HW = 2,
            REG_FW_CRC = 3,
            REG_METROLOG_CRC = 4,
            REG_SERIAL_NUMBER = 5,
            REG_ACTION_VALUE = 6,
            REG_ACTION_TYPE = 7,
            REG_MODBUS_ID = 8,
            REG_MODBUS_BAUD = 9,
            REG_MODBUS_PARITY = 10,
            REG_MODBUS_STOP = 11,
            REG_ADC_STATUS = 12,
            REG_ADC_RAW_DATA = 13,
            REG_ADC_RAW_SOURCE = 14,
            REG_ADC_SOURCE = 15,
            REG_IS_RELAY_SUPPLY_ENABLE = 16,
            REG_IS_RELAY_I2C_ENABLE = 17,
            REG_IC_TYPE = 18,
            REG_FACTORY = 19,
            REG_CALIB_ADC_A = 20,
            REG_CALIB_ADC_B = 21,
            REG_ERROR_STATUS = 22,
            REG_BUFFER0 = 23,
            REG_BUFFER1 = 24,
            REG_BUFFER2 = 25,
            REG_BUFFER3 = 26,
            REG_BUFFER4 = 27,
            REG_BUFFER5 = 28,
            REG_BUFFER6 = 29,
            REG_BUFFER7 = 30,
            REG_BUFFER8 = 31,
            REG_BUFFER9 = 32,
            REG_BUFFER10 = 33,
            REG_BUFFER11 = 34,
            REG_BUFFER12 = 35,
            REG_BUFFER13 = 36,
            REG_BUFFER14 = 37,
            REG_BUFFER15 = 38,
            REG_BUFFER16 = 39,
            REG_BUFFER17 = 40,
            REG_BUFFER18 = 41,
            REG_BUFFER19 = 42,
            REG_BUFFER20 = 43,
            REG_BUFFER21 = 44,
            REG_BUFFER22 = 45,
            REG_BUFFER23 = 46,
            REG_BUFFER24 = 47,
            REG_BUFFER25 = 48,
            REG_BUFFER26 = 49,
            REG_BUFFER27 = 50,
            REG_BUFFER28 = 51,
            REG_BUFFER29 = 52,
            REG_BUFFER30 = 53,
            REG_BUFFER31 = 54,
            REG_BUFFER32 = 55,
            REG_BUFFER33 = 56,
            REG_BUFFER34 = 57,
            REG_BUFFER35 = 58,
            REG_BUFFER36 = 59,
            REG_BUFFER37 = 60,
            REG_BUFFER38 = 61,
            REG_BUFFER39 = 62,
        };

        /// <summary>
        /// Codes written to REG_ACTION_TYPE in the same frame that writes the two-word
        /// REG_ACTION_VALUE.
        /// </summary>
        enum ActionType
        {
            MA_NOTHING            = 0,
            MA_WRITE_CONFIG       = 1,
            MA_RESET_FACTORY      = 2,
            MA_REBOOT             = 3,
            MA_ADC_SELFCALIBRATION= 4,
            MA_CHANGE_RELAY_SUPPLY= 5,
            MA_CHANGE_RELAY_I2C   = 6,
            MA_FIND_IC            = 7,
            MA_READ_REG8          = 8,
            MA_READ_REG16         = 9,
            MA_READ_REGS          = 10,
            MA_WRITE_REG8         = 11,
            MA_WRITE_REG16        = 12,
            MA_WRITE_REGS         = 13,
            MA_WRITE_FACTORY      = 64,
            MA_END                = 65,
        };

        public enum IcType { IC_NONE, IC_ZSC31050, IC_NSA2860 };

        #region Modbus
        /// <summary>
        /// Reads exactly one logical register, so a two-word register such as REG_ADC_SOURCE is
        /// read as two holding registers in one request.
        /// </summary>
        void ReadReg(DeviceRegsId RegID)
        {
            var regInfo = _regInfo.Find(item => item.Id == (byte)RegID);
            _device.C3_ReadHoldingRegister(regInfo.StartAddress, regInfo.Size);
        }

        /// <summary>
        /// Adds up the sizes of count consecutive table entries, starting at startID, to get the
        /// register count. For example, ReadRegs(REG_ADC_RAW_SOURCE, 2) covers sizes 2 and 2 and
        /// reads 4 registers from address 19. The range must stay inside the table.
        /// </summary>
        void ReadRegs(DeviceRegsId startID, ushort count)
        {
            var regInfo = _regInfo.Find(item => item.Id == (byte)startID);
            int startIndex = _regInfo.IndexOf(regInfo);
            int lastIndex = startIndex + count;
            int totalSize = 0;
            for (; startIndex < lastIndex; startIndex++)
            {
                totalSize += _regInfo[startIndex].Size;
            }

            _device.C3_ReadHoldingRegister(regInfo.StartAddress, (ushort)totalSize);
        }
        /// <summary>
        /// Single-register write (function 6); the device echoes it, and CommandRecieve decodes the
        /// echo as a one-register reply.
        /// </summary>
        void WriteReg(DeviceRegsId RegID, ushort value)
        {
            var regInfo = _regInfo.Find(item => item.Id == (byte)RegID);
            _device.C6_WriteRegister(regInfo.StartAddress, value);
        }

        /// <summary>
        /// Multi-register write (function 16) starting at the entry's address; values may run past
        /// that entry into the next ones.
        /// </summary>
        void WriteRegs(DeviceRegsId RegID, ushort[] values)
        {
            var regInfo = _regInfo.Find(item => item.Id == (byte)RegID);
            _device.C16_WriteRegisters(regInfo.StartAddress, values);
        }

        public void ReadDeviceStatus()
        {
            ReadReg(DeviceRegsId.REG_ERROR_STATUS);
        }

        public void ReadAllRegs()
        {
            // The count is the last end address (72 + 1 = 73). It equals the number of registers
            // only because the first entry starts at address 0.
            var lastRegInfo = _regInfo.Last();
            _device.C3_ReadHoldingRegister(_regInfo[0].StartAddress, (ushort)(lastRegInfo.StartAddress + lastRegInfo.Size));
            // Starts source polling once the full read has been requested; the timer runs until
            // the connection is found closed.
            _updateSourceTimer.Elapsed += _updateSourceTimer_Elapsed;
            _updateSourceTimer.Start();
        }

        /// <summary>
        /// Fires every 2000 ms. With no SynchronizingObject set, Elapsed runs on a thread-pool
        /// thread.
        /// </summary>
        System.Timers.Timer _updateSourceTimer = new System.Timers.Timer(2000);

        private void _updateSourceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Polling ends with the connection.
            if (!_device.IsOpen)
            {
                _updateSourceTimer.Stop();
                return;
            }
            // Only the source value is refreshed on each tick; its reply updates Source through
            // Command_C3.
            ReadReg(DeviceRegsId.REG_ADC_SOURCE);
        }

        public void UnlockModbus()
        {
        }
        public void ChangeRelaySupply(bool state)
        {
            // Writes three registers from address 10: the two-word action value (1 or 0, then 0)
            // at 10 and 11 and the action code at 12, so the value and the command arrive
            // together.
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[] { (ushort)(state?1:0), 0, (ushort)ActionType.MA_CHANGE_RELAY_SUPPLY });
        }
        public void ChangeRelayI2C(bool state)
        {
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[] { (ushort)(state ? 1 : 0), 0, (ushort)ActionType.MA_CHANGE_RELAY_I2C }); 
        }

        /// <summary>
        /// Asks the device to store its current configuration, using the same value-plus-code frame
        /// with a zero value.
        /// </summary>
        public void SaveSettings()
        {
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[] { 0, 0, (ushort)ActionType.MA_WRITE_CONFIG });

        }
        public void RebootDevice()
        {
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[] { 0, 0, (ushort)ActionType.MA_REBOOT });
        }

        public void ResetToFactoryDevice()
        {
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[] { 0, 0, (ushort)ActionType.MA_RESET_FACTORY });
        }

        public void WriteAdcCalibration(float etalon4mA, float etalon20mA, float device4mA, float device20mA)
        {
        }
        public void WriteSerialNumber(int uid)
        {
        }
        public void ReadAdcCurrent4mA()
        {
        }
        public void ReadAdcCurrent20mA()
        {
        }
        public void FindIC()
        {
            // The action write is sent first, then REG_IC_TYPE is requested, and its reply sets
            // ICType.
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[] { 0, 0, (ushort)ActionType.MA_FIND_IC });
            ReadReg(DeviceRegsId.REG_IC_TYPE);
        }

        /// <summary>
        /// Holds the forty REG_BUFFER words; each one lands at its register id minus 23.
        /// </summary>
        short[] I2CBuffer = new short[40];

        /// <summary>
        /// Decodes a block of registers that starts at startAddress, in two steps. First, each
        /// big-endian byte pair becomes one word, so bytes 0x01 0x2C give 300. Second, the code
        /// walks the table from startAddress, taking as many words as each entry's size. Every
        /// address reached must be the start of a table entry, and the block must end on an entry
        /// boundary.
        /// </summary>
        private void Command_C3(ushort startAddress, int regCount, byte[] data)
        {
            var vals = new ushort[regCount];

            int valIndex = 0;
            int dataIndex = 0;
            while (valIndex < regCount)
            {
                vals[valIndex] = (ushort)((data[dataIndex] << 8) | data[dataIndex + 1]);
                valIndex++;
                dataIndex += 2;
            }

            RegInfo regInfo;
            ushort address;
            int index = 0;
            // The address and the word index both advance by the current entry's size, so a
            // two-word register consumes two words in one step.
            for (address = startAddress; index < vals.Length; address += regInfo.Size, index += regInfo.Size)
            {
                regInfo = _regInfo.Find(item => item.StartAddress == address);

                var val = new ushort[regInfo.Size];
                Array.Copy(vals, index, val, 0, regInfo.Size);

                switch ((DeviceRegsId)(byte)regInfo.Id)
                {
                    case DeviceRegsId.REG_VERSION_FW:
                        SwVersion = Convert.ToString(val[0]);
                        break;
                    case DeviceRegsId.REG_VERSION_HW:
                        HwVersion = Convert.ToString(val[0]);
                        break;
                    case DeviceRegsId.REG_FW_CRC:
                        // The word order is reversed, so the register read second is passed first
                        // to the hex formatter.
                        Array.Reverse(val);
                        FWCRC = "0x" + _device.ByteArrayToHexString(val);
                        break;
                    case DeviceRegsId.REG_METROLOG_CRC:
                        Array.Reverse(val);
                        FW_MetrologCRC = "0x" + _device.ByteArrayToHexString(val);
                        break;
                    case DeviceRegsId.REG_SERIAL_NUMBER:
                        // The first word is the low half: {0x0001, 0x0002} gives 0x00020001 =
                        // 131073. A high word of 0x8000 or more produces a negative int.
                        SerialNumber = val[0] + (val[1]<<16);
                        break;
                    case DeviceRegsId.REG_MODBUS_ID:
                        ModbusId = val[0];
                        break;
                    case DeviceRegsId.REG_MODBUS_BAUD:
                        ModbusBaud = val[0];
                        break;
                    case DeviceRegsId.REG_MODBUS_PARITY:
                        ModbusParity = val[0];
                        break;
                    case DeviceRegsId.REG_MODBUS_STOP:
                        ModbusStop = val[0];
                        break;
                    case DeviceRegsId.REG_ADC_STATUS:
                        AdcStatus = val[0];
                        break;
                    case DeviceRegsId.REG_ADC_RAW_DATA:
                        AdcRawValue = val[0];
                        break;
                    case DeviceRegsId.REG_ADC_RAW_SOURCE:
                        if (isAdc4maReaded)
                            Device4mA = _device.GetSingle(val[1], val[0]);
                        else
                            Device20mA = _device.GetSingle(val[1], val[0]);
                        break;
                    case DeviceRegsId.REG_ADC_SOURCE:
                        Source = _device.GetSingle(val[1], val[0]);
                        break;
                    case DeviceRegsId.REG_IS_RELAY_SUPPLY_ENABLE:
                        IsRelaySupplyEnabled = val[0] != 0;
                        break;
                    case DeviceRegsId.REG_IS_RELAY_I2C_ENABLE:
                        IsRelayI2CEnabled = val[0] != 0;
                        break;
                    case DeviceRegsId.REG_IC_TYPE:
                        ICType = (IcType)val[0];
                        break;
                    case DeviceRegsId.REG_ERROR_STATUS:
                        DeviceStatus = val[0];
                        break;
                    case DeviceRegsId.REG_BUFFER0:
                    case DeviceRegsId.REG_BUFFER1:
                    case DeviceRegsId.REG_BUFFER2:
                    case DeviceRegsId.REG_BUFFER3:
                    case DeviceRegsId.REG_BUFFER4:
                    case DeviceRegsId.REG_BUFFER5:
                    case DeviceRegsId.REG_BUFFER6:
                    case DeviceRegsId.REG_BUFFER7:
                    case DeviceRegsId.REG_BUFFER8:
                    case DeviceRegsId.REG_BUFFER9:
                    case DeviceRegsId.REG_BUFFER10:
                    case DeviceRegsId.REG_BUFFER11:
                    case DeviceRegsId.REG_BUFFER12:
                    case DeviceRegsId.REG_BUFFER13:
                    case DeviceRegsId.REG_BUFFER14:
                    case DeviceRegsId.REG_BUFFER15:
                    case DeviceRegsId.REG_BUFFER16:
                    case DeviceRegsId.REG_BUFFER17:
                    case DeviceRegsId.REG_BUFFER18:
                    case DeviceRegsId.REG_BUFFER19:
                    case DeviceRegsId.REG_BUFFER20:
                    case DeviceRegsId.REG_BUFFER21:
                    case DeviceRegsId.REG_BUFFER22:
                    case DeviceRegsId.REG_BUFFER23:
                    case DeviceRegsId.REG_BUFFER24:
                    case DeviceRegsId.REG_BUFFER25:
                    case DeviceRegsId.REG_BUFFER26:
                    case DeviceRegsId.REG_BUFFER27:
                    case DeviceRegsId.REG_BUFFER28:
                    case DeviceRegsId.REG_BUFFER29:
                    case DeviceRegsId.REG_BUFFER30:
                    case DeviceRegsId.REG_BUFFER31:
                    case DeviceRegsId.REG_BUFFER32:
                    case DeviceRegsId.REG_BUFFER33:
                    case DeviceRegsId.REG_BUFFER34:
                    case DeviceRegsId.REG_BUFFER35:
                    case DeviceRegsId.REG_BUFFER36:
                    case DeviceRegsId.REG_BUFFER37:
                    case DeviceRegsId.REG_BUFFER38:
                    case DeviceRegsId.REG_BUFFER39:
                        // REG_BUFFER0 has id 23, so subtracting 23 maps the forty buffer registers
                        // onto indexes 0 to 39; REG_BUFFER5 (id 28) lands at index 5.
                        I2CBuffer[regInfo.Id - 23] = (short)val[0];
                        break;
                }
            }
        }

        #endregion

        #region CommandRecieve
        /// <summary>
        /// Called for each received message along with the request that produced it. The reply
        /// types that carry register contents are decoded, and all others are ignored.
        /// </summary>
        void CommandRecieve(Message msg, Message initial)
        {
            switch (msg.Command)
            {
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                case 4:
                    // A read reply carries no address, so the start address is taken big-endian
                    // from the first two data bytes of the original request.
                    int startAddress = (initial.Data[1] | (initial.Data[0] << 8));
                    // The first reply byte is the byte count and is skipped. A 73-register read
                    // returns 146 data bytes, which become 73 words.
                    byte[] values = new byte[msg.Data.Count() - 1];
                    Array.Copy(msg.Data, 1, values, 0, values.Length);
                    Command_C3((ushort)startAddress, values.Length / 2, values);
                    break;
                case 5:
                    break;
                case 6:
                    // The write echo repeats the address and the written value, so it is fed to
                    // Command_C3 as a one-register read, and the matching property follows the
                    // write.
                    startAddress = (msg.Data[1] | (msg.Data[0] << 8));
                    values = new byte[2];
                    values[0] = msg.Data[2];
                    values[1] = msg.Data[3];
                    Command_C3((ushort)startAddress, 1, values);
                    break;
                case 15:
                    break;
                // Multi-register writes, which all action commands use, update no properties; a
                // later read is needed to see their effect.
                case 16:
                    break;
            }
        }
        #endregion
    }
}
