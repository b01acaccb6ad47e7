/*
 * Reads and writes holding registers of an RS485 Modbus temperature device through a BasicDevice,
 * and exposes the decoded values as properties that raise PropertyChanged. Outgoing requests look
 * up a register entry by DeviceRegsId in the active table and pass its address and size to the
 * device's C3, C6 or C16 calls. Replies arrive through the connection's MessageRecievedEvent in
 * CommandRecieve. It recovers the start address and hands the register values to Command_C3, which
 * matches them by address against the same table. ReportServerID must be set before any request or
 * reply, because the active table stays null until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Modbus;

using System.Runtime.CompilerServices;
using System.Linq;

namespace MainApp.ModbusDevices
{
    // класс - контроллер запроса
    public class ZENDAVO_TT106M : INotifyPropertyChanged
    {
        public static readonly uint ClassModbusDeviceType = uint.MaxValue;
        public static readonly string ClassDeviceName = "ПИ-001 RS485";
        private static readonly string
            _classModuleVersion = "1.0.0.0";

        //версия 1.0
        private static readonly string _sSw1_0 = "1.00";
        /// <summary>
        /// Versions are packed with the major number in the high byte and the minor number in the
        /// low byte, so 1.0 is 256; SwVersion and HwVersion unpack them the same way.
        /// </summary>
        private static readonly int _iSw1_0 = (1 << 8) + 0;

        BasicDevice _device;
        ReportServerID _reportServerID;

        public BasicDevice BasicDevice
        {
            get => _device;
            set
            {
                if (_device != null)
                    _device.ConnectionInstance.Callbacks.MessageRecievedEvent -= CommandRecieve;
                // The value must not be null, because its connection is dereferenced to subscribe
                // the handler.
                _device = value;
                // The handler moves from the previous device to the new one, so each reply is handled once.
                _device.ConnectionInstance.Callbacks.MessageRecievedEvent += CommandRecieve;
            }
        }
        public ReportServerID ReportServerID
        {
            get => _reportServerID;
            set
            {
                // Copies the reported versions and picks the register table. Every firmware
                // version ends with _regInfo1_0, since the branch for versions up to 256 assigns
                // the same list. Setting this is what makes register lookups and reply parsing
                // usable.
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


        #region классы

        private List<RegInfo> _regInfo;
        /// <summary>
        /// Each entry maps a DeviceRegsId value to a start address and a size in 16-bit registers.
        /// Entries are in ascending address order, which ReadAllRegs relies on. Decoding follows
        /// the enum, so id 0x0F at address 0 decodes as REG_ADC_RAW_01 into AdcRaw. Id 0x0E appears
        /// twice: lookups by id return the entry at 0x50, while replies are matched by address, so
        /// both entries are consumed.
        /// </summary>
        private List<RegInfo> _regInfo1_0 = new List<RegInfo>
        {
            //id                start   count
            { new RegInfo( 0x0F,   0,      1) }, // версия сервера

            { new RegInfo( 0x00,   1,      1) }, //ID устройства
            { new RegInfo( 0x01,   3,      1) }, //скорость порта 
            { new RegInfo( 0x02,   10,     1) }, //четность порта 
            { new RegInfo( 0x03,   11,     1) }, //стоп биты порта 

            { new RegInfo( 0x04,   0x1F,   1) }, //температура модуля 
            { new RegInfo( 0x05,   0x21,   1) }, //перезагрузка
            { new RegInfo( 0x06,   0x22,   1) }, //Тип датчика
            { new RegInfo( 0x07,   0x23,   1) }, //температура первого канала 
            { new RegInfo( 0x08,   0x25,   2) }, //температура второго канала

            { new RegInfo( 0x0D,   0x3C,   1) }, //частота опроса датчиков 
            { new RegInfo( 0x0E,   0x50,   1) }, //поправка по частоте 
            { new RegInfo( 0x0B,   220,    1) }, //верхняя граница детектора в единичную сигнализацию
            { new RegInfo( 0x0C,   400,    1) }, //нижняя граница детектора в единичную сигнализацию
            { new RegInfo( 0x0E,   600,    1) }, //граница срабатывания Р-001 
            { new RegInfo( 0x09,   680,    2) }, //температура Р-001 
            { new RegInfo( 0x0A,   760,    2) }, //канд для остальных температур 
            { new RegInfo( 0x10,   820,    2) }, //канд для 010 
        };

        public string ClassModuleVersion => _classModuleVersion;
        protected string _fwCrc = "";
        protected string _fwMetrologCrc = "";
        public string SwVersion
        {
            get
            {
                // For example, 0x0102 (258) gives "1.2"; the minor number is not padded, so 0x010A
                // gives "1.10".
                return $"{_swVersion >> 8}.{_swVersion & 0x00FF}";
            }
            set
            {
                // Parses a decimal integer in packed form, so "258" reads back as "1.2"; a dotted
                // string such as "1.2" throws FormatException.
                _swVersion = Convert.ToInt32(value);
                OnPropertyChanged();
            }
        }
        public string HwVersion
        {
            get
            {
                return $"{_hwVersion >> 8}.{_hwVersion & 0x00FF}";
            }
            set
            {
                _hwVersion = Convert.ToInt32(value);
                OnPropertyChanged();
            }
        }
        public string FWCRC { get => _fwCrc; set { _fwCrc = value; OnPropertyChanged(); } }
        public string FW_MetrologCRC { get => _fwMetrologCrc; set { _fwMetrologCrc = value; OnPropertyChanged(); } }
        public int SerialNumber { get => _serialNumber; set { _serialNumber = value; OnPropertyChanged(); } }
        public int DeviceStatus { get => _deviceStatus; set { _deviceStatus = value; OnPropertyChanged(); } }
        public int ModbusId { get => _modbusId; set { _modbusId = value; OnPropertyChanged(); } }
        public int ModbusBaud { get => _modbusBaud; set { _modbusBaud = value; OnPropertyChanged(); } }
        public int ModbusParity { get => _modbusParity; set { _modbusParity = value; OnPropertyChanged(); } }
        public int ModbusStop { get => _modbusStop; set { _modbusStop = value; OnPropertyChanged(); } }
        public float TemperatureModule { get => _temperatureModule; set { _temperatureModule = value; OnPropertyChanged(); } }
        public float TemperatureCH1 { get => _temperatureCH1; set { _temperatureCH1 = value; OnPropertyChanged(); } }
        public float TemperatureCH2 { get => _temperatureCH2; set { _temperatureCH2 = value; OnPropertyChanged(); } }
        public int RefreshRate { get => _refreshRate; set { _refreshRate = value; OnPropertyChanged(); } }
        public float UpperLimit { get => _upperLimit; set { _upperLimit = value; OnPropertyChanged(); } }
        public float LowerLimit { get => _lowerLimit; set { _lowerLimit = value; OnPropertyChanged(); } }
        public int SensorType { get => _sensorType; set { _sensorType = value; OnPropertyChanged(); } }

        public int AdcRaw { get => _adcRaw; set { _adcRaw = value; OnPropertyChanged(); } }

        protected int _swVersion;
        protected int _hwVersion;
        protected int _serialNumber;
        protected int _deviceStatus;

        /// <summary>
        /// Stays 1 until a reply for REG_MODBUS_ID overwrites it.
        /// </summary>
        int _modbusId = 1;
        int _modbusBaud;
        int _modbusParity;
        int _modbusStop;

        float _temperatureModule;
        float _temperatureCH1;
        float _temperatureCH2;
        int _refreshRate;
        float _upperLimit;
        float _lowerLimit;
        int _sensorType;

        int _adcRaw;
        #endregion классы

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName]string prop = "")
        {
            // CallerMemberName fills prop with the calling property's name, so each setter raises
            // the event for itself.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }


        /// <summary>
        /// Subscribes at once, so replies on this connection reach CommandRecieve from construction
        /// onward; the ref parameter is never reassigned here.
        /// </summary>
        public ZENDAVO_TT106M(ref BasicDevice Device)
        {
            _device = Device;
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent += CommandRecieve;
        }

        /// <summary>
        /// Leaves _device null, so BasicDevice must be set before any request, or the calls throw
        /// NullReferenceException.
        /// </summary>
        public ZENDAVO_TT106M()
        {

        }

        #region modbus
        /// <summary>
        /// Members are numbered from 0 to 16 by position and must match the ids in the register
        /// tables; reordering or inserting a member changes which entry each name finds.
        /// </summary>
        private enum DeviceRegsId : byte
        {
            REG_MODBUS_ID,
            REG_MODBUS_BAUD,
            REG_MODBUS_PARITY,
            REG_MODBUS_STOP,
            REG_MODULE_TEMPERATURE_01,
            REG_REBOOT,
            REG_SENSOR_TYPE,
            REG_TEMPERATURE_CH1_01,
            REG_TEMPERATURE_CH2_01,
            REG_TEMPERATURE_001,
            REG_TEMPERATURE_CORRECTION_001,
            REG_UPPER_LIMIT_01,
            REG_LOWER_LIMIT_01,
            REG_REFRESH_RATE,
            REG_DEVICE_ID,
            REG_ADC_RAW_01,
            REG_ADC_RAW_001,
        }

        private void ReadReg(DeviceRegsId RegID)
        {
            // Find yields the first entry with this id; every member from 0 to 16 has an entry in
            // the 1.0 table.
            var regInfo = _regInfo.Find(item => item.Id == (byte)RegID);
            _device.C3_ReadHoldingRegister(regInfo.StartAddress, regInfo.Size);
        }

        private void ReadRegs(DeviceRegsId startID, UInt16 count)
        {
            var regInfo = _regInfo.Find(item => item.Id == (byte)startID);
            var startIndex = _regInfo.IndexOf(regInfo);
            // Reads count consecutive table entries in one request. Its register count is the sum
            // of their sizes, not their address span, so it covers them all only when they are
            // adjacent: from REG_REBOOT with count 2, entries 0x21 and 0x22 give 2 registers from
            // 0x21. A count running past the table's end makes the list indexer throw
            // ArgumentOutOfRangeException.
            var lastIndex = startIndex + count;
            int regCount = 0;
            while(startIndex < lastIndex)
            {
                regCount += _regInfo[startIndex].Size;
                startIndex++;
            }
            _device.C3_ReadHoldingRegister(regInfo.StartAddress, (UInt16)regCount);
        }


        private void WriteReg(DeviceRegsId RegID, UInt16 value)
        {
            var regInfo = _regInfo.Find(item => item.Id == (byte)RegID);
            // Function 6 writes one register at the entry's start address; a command-6 echo reply
            // is decoded by CommandRecieve, so the matching property updates.
            _device.C6_WriteRegister(regInfo.StartAddress, value);
        }
        private void WriteRegs(DeviceRegsId RegID, UInt16[] values)
        {
            var regInfo = _regInfo.Find(item => item.Id == (byte)RegID);
            // Function 16 writes all values from the entry's start address regardless of the
            // entry's size; its replies are not decoded, so no property changes.
            _device.C16_WriteRegisters(regInfo.StartAddress, values);
        }
        /// <summary>
        /// Reads from the first entry to the end of the last one, in requests of at most 125
        /// registers that each start and end on entry boundaries.
        /// </summary>
        public void ReadAllRegs()
        {
            // With the 1.0 table this sends five (start, count) requests: (0, 81), (220, 1), (400,
            // 1), (600, 82) and (760, 62). The first stops because 220 + 1 - 0 = 221 exceeds 125,
            // the Modbus limit for one read. Addresses between entries are read too and skipped
            // during parsing.
            int idx = 0;
            while (idx < _regInfo.Count)
            {
                var start = _regInfo[idx].StartAddress;
                int end = _regInfo[idx].StartAddress + _regInfo[idx].Size;
                idx++;
                while (idx < _regInfo.Count && _regInfo[idx].StartAddress + _regInfo[idx].Size - start <= 125)
                {
                    end = _regInfo[idx].StartAddress + _regInfo[idx].Size;
                    idx++;
                }
                _device.C3_ReadHoldingRegister(start, (UInt16)(end - start));
            }
        }

        /// <summary>
        /// перезагрузка устройства
        /// </summary>
        public void RebootDevice()
        {
            // Writes 0x0055 and then 0x00AA to two consecutive registers starting at REG_REBOOT's
            // address 0x21.
            WriteRegs(DeviceRegsId.REG_REBOOT, new UInt16[2] { 0x0055, 0x00AA });
        }


        void Command_C3(UInt16 startAddress, int regCount, byte[] data)
        {
            UInt16[] regValues = new UInt16[regCount];
            for (int i = 0, num = 0; i < regCount; i++, num += 2)
            {
                // Modbus sends each register big-endian, so bytes 0x01, 0x2C become 300; data must
                // hold at least 2 * regCount bytes.
                regValues[i] = (UInt16)((data[num] << 8) + data[num + 1]);
            }

            // An address with no table entry is skipped one register at a time, and parsing
            // continues with the next address.
            for (int i = 0, start = startAddress; i < regValues.Length;)
            {
                RegInfo regInfo = _regInfo.Find(item => item.StartAddress == start);
                if (regInfo != null)
                {
                    UInt16[] data_temp = new UInt16[regInfo.Size];
                    // An entry whose size runs past the end of the received values makes
                    // Array.Copy throw ArgumentException.
                    Array.Copy(regValues, i, data_temp, 0, regInfo.Size);
                    switch ((DeviceRegsId)regInfo.Id)
                    {
                        case DeviceRegsId.REG_MODBUS_ID:
                            ModbusId = data_temp[0];
                            break;
                        case DeviceRegsId.REG_MODBUS_BAUD:
                            ModbusBaud = data_temp[0];
                            break;
                        case DeviceRegsId.REG_MODBUS_PARITY:
                            ModbusParity = data_temp[0];
                            break;
                        case DeviceRegsId.REG_MODBUS_STOP:
                            ModbusStop = data_temp[0];
                            break;
                        case DeviceRegsId.REG_MODULE_TEMPERATURE_01:
                            // The cast to short reads the register as signed tenths: 0xFF9C is
                            // -100, giving -10.0.
                            TemperatureModule = (short)data_temp[0] / 10f;
                            break;

                        case DeviceRegsId.REG_TEMPERATURE_CH1_01:
                            TemperatureCH1 = (short)data_temp[0] / 10f;
                            break;
                        case DeviceRegsId.REG_TEMPERATURE_CH2_01:
                            TemperatureCH2 = (short)data_temp[0] / 10f;
                            break;
                        case DeviceRegsId.REG_REFRESH_RATE:
                            RefreshRate = (data_temp[0]);
                            break;
                        case DeviceRegsId.REG_UPPER_LIMIT_01:
                            UpperLimit = ((short)data_temp[0]) / 10f;
                            break;
                        case DeviceRegsId.REG_LOWER_LIMIT_01:
                            LowerLimit = ((short)data_temp[0]) / 10f;
                            break;
                        case DeviceRegsId.REG_ADC_RAW_01:
                            AdcRaw = data_temp[0];
                            break;
                        case DeviceRegsId.REG_SENSOR_TYPE:
                            SensorType = data_temp[0];
                            break;
                        // Ids without a case, such as REG_REBOOT or REG_TEMPERATURE_001, still
                        // consume their registers but set no property.
                        default:
                            break;
                    }
                    start += regInfo.Size;
                    i += regInfo.Size;
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine($"Данные с адресом {start} не обрабатываются в{System.Reflection.MethodInfo.GetCurrentMethod().Name}");
                    start++;
                    i++;
                }
            }
        }
        void CommandRecieve(Message msg, Message initial)
        {
            switch (msg.Command)
            {
                case 0x03: // чтение holding-регистров
                case 0x04: // чтение input-регистров
                    {
                        // Read replies carry no address, so it comes from the first two bytes of
                        // the request that produced this reply.
                        UInt16 startAddress = (UInt16)((initial.Data[0] << 8) + initial.Data[1]);
                        // The first reply byte is the byte count, so it is dropped, and the rest
                        // holds two bytes per register.
                        byte[] data = new byte[msg.Data.Count() - 1];
                        Array.Copy(msg.Data, 1, data, 0, data.Length);
                        Command_C3(startAddress, data.Length / 2, data);
                    }
                    break;
                case 0x06: // запись регистра
                    {
                        // The write reply echoes the address and value, so it is parsed like a
                        // one-register read, which updates the property that was written.
                        UInt16 startAddress = (UInt16)((msg.Data[0] << 8) + msg.Data[1]);
                        byte[] data = { msg.Data[2], msg.Data[3] };
                        Command_C3(startAddress, 1, data);
                    }
                    break;
                // Other functions, including replies to WriteRegs, are ignored.
                default:
                    break;
            }
        }

        #endregion
    }
}
