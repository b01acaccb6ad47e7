/*
 * Holds the register values of an RS-485 temperature transmitter reached over Modbus through a
 * BasicDevice, and presents them as bindable properties. A list of RegInfo entries maps each
 * logical register id to a start address and a size in 16-bit words. The Read and Write helpers
 * look entries up by id to build function 3, 6 and 16 requests. Replies arrive through the
 * device's MessageRecievedEvent: CommandRecieve recovers the start address, then Command_C3 maps
 * the returned words back to entries by address and sets the matching properties. The register
 * list is chosen when ReportServerID is set, so that must happen before any request.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Modbus;

namespace MainApp.ModbusDevices
{
    public class ZENDAVO_TT106M : INotifyPropertyChanged
    {
        //Класс-наследник прибора с его спиком ModbusType
        public static readonly uint ClassModbusDeviceType = 0xffffffff;
        //Название класса - вида устройства, derived от Modbus.BasicDevice по-умолчанию, для прибора с его спиком ModbusType описан в наследнике
        public static readonly string ClassDeviceName = "ПИ-001 RS485";
        //Версия наследуемого этим устройством модуля
        private static readonly string _classModuleVersion = "1.0.0.0";

        //Версии прошивки
        private static readonly string _sSw1_0 = "1.00"; private static readonly int _iSw1_0 = 256;

        //Список регистров версии прибора, как увеличивается количество регистров - добавляем в этот список новый словарь regStruct, загружаем разделы в нем
        private List<RegInfo> _regInfo1_0 = new List<RegInfo>()
        {
            new RegInfo((ushort)DeviceRegsId.REG_ADC_RAW_01,                    (ushort)0,   (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_MODBUS_ID,                     (ushort)30,  (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_MODBUS_BAUD,                   (ushort)31,  (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_TEMPERATURE_CH1_01,            (ushort)10,  (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_TEMPERATURE_CH2_01,            (ushort)11,  (ushort)1),

            new RegInfo((ushort)DeviceRegsId.REG_MODBUS_BAUD,                   (ushort)31,  (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_DEVICE_ID,                     (ushort)33,  (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_MODBUS_STOP,                   (ushort)34,  (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_MODBUS_PARITY,                 (ushort)35,  (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_REBOOT,                        (ushort)37,  (ushort)2),

            new RegInfo((ushort)DeviceRegsId.REG_UPPER_LIMIT_01,                (ushort)60,  (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_LOWER_LIMIT_01,                (ushort)80,  (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_SENSOR_TYPE,                   (ushort)220, (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_ADC_RAW_01,                    (ushort)400, (ushort)1),
            new RegInfo((ushort)DeviceRegsId.REG_REFRESH_RATE,                  (ushort)600, (ushort)1),

            new RegInfo((ushort)DeviceRegsId.REG_TEMPERATURE_001,               (ushort)680, (ushort)2),
            new RegInfo((ushort)DeviceRegsId.REG_TEMPERATURE_CORRECTION_001,    (ushort)760, (ushort)2),
            new RegInfo((ushort)DeviceRegsId.REG_ADC_RAW_001,                   (ushort)820, (ushort)2),

        };

        #region Private reg vars
        /// <summary>
        /// Slave id shown before the first reply; it stays 1 until the register at address 30 is
        /// decoded.
        /// </summary>
        private int _modbusId = 1;
        private int _modbusBaud;
        private int _modbusParity;
        private int _modbusStop;

        /// <summary>
        /// Temperatures and limits are stored already scaled: the register holds a signed value in
        /// tenths, which Command_C3 divides by 10.
        /// </summary>
        private float _temperatureModule;
        private float _temperatureCH1;
        private float _temperatureCH2;
        private int _refreshRate;
        private float _upperLimit;
        private float _lowerLimit;
        private int _sensorType;

        private int _adcRaw;

        /// <summary>
        /// Versions are packed with the major number in the high byte and the minor in the low
        /// byte, so 256 is version 1.0.
        /// </summary>
        protected int _swVersion;
        protected int _hwVersion;
        protected string _fwCrc = "";
        protected string _fwMetrologCrc = "";
        protected int _serialNumber;
        protected int _deviceStatus;
        #endregion
        #region Доступные переменные устройства
        //Дефолтный список регистров конкретного устройства (если перепрошивка устройства - осторожно при перезагрузке, он начинает использовать регистры актуальной
        //версии прошивки, а не те, с которыми он работает.
        private List<RegInfo> _regInfo;

        public string ClassModuleVersion { get { return _classModuleVersion; } }

        /// <summary>
        /// The getter unpacks major.minor, so 258 (0x0102) shows as "1.2". The setter parses its
        /// text as a plain integer, so it takes the packed form such as "258"; a dotted string like
        /// "1.2" throws FormatException.
        /// </summary>
        public string SwVersion { get { return String.Format("{0}.{1}", _swVersion >> 8, _swVersion & 0xff); }
            set { _swVersion = Convert.ToInt32(value); OnPropertyChanged("SwVersion"); }
        }
        public string HwVersion { get { return String.Format("{0}.{1}", _hwVersion >> 8, _hwVersion & 0xff);  }
            set { _hwVersion = Convert.ToInt32(value); OnPropertyChanged("HwVersion"); }
        }
        public string FWCRC { get { return _fwCrc; }
            set { _fwCrc = value; OnPropertyChanged("FWCRC"); }
        }
        public string FW_MetrologCRC { get { return _fwMetrologCrc; }
            set { _fwMetrologCrc = value; OnPropertyChanged("FW_MetrologCRC"); }
        }
        public int SerialNumber { get { return _serialNumber; }
            set { _serialNumber = value; OnPropertyChanged("SerialNumber"); }
        }
        public int DeviceStatus { get { return _deviceStatus; }
            set { _deviceStatus = value; OnPropertyChanged("DeviceStatus"); }
        }
        public int ModbusId { get { return _modbusId; }
            set { _modbusId = value; OnPropertyChanged("ModbusId"); }
        }

        public int ModbusBaud { get{ return _modbusBaud; } set { _modbusBaud = value; OnPropertyChanged("ModbusBaud"); } }
        public int ModbusParity { get { return _modbusParity; } set { _modbusParity = value; OnPropertyChanged("ModbusParity"); } }
        public int ModbusStop { get { return _modbusStop; } set { _modbusStop = value; OnPropertyChanged("ModbusStop"); } }

        public float TemperatureModule { get { return _temperatureModule; } set { _temperatureModule = value; OnPropertyChanged("TemperatureModule"); } }
        public float TemperatureCH1 { get { return _temperatureCH1; } set { _temperatureCH1 = value; OnPropertyChanged("TemperatureCH1"); } }
        public float TemperatureCH2 { get { return _temperatureCH2; } set { _temperatureCH2 = value; OnPropertyChanged("TemperatureCH2"); } }

        public int RefreshRate { get { return _refreshRate; } set { _refreshRate = value; OnPropertyChanged("RefreshRate"); } }
        public float UpperLimit { get { return _upperLimit; } set { _upperLimit = value; OnPropertyChanged("UpperLimit"); } }
        public float LowerLimit { get { return _lowerLimit; } set { _lowerLimit = value; OnPropertyChanged("LowerLimit"); } }
        public int SensorType { get { return _sensorType; } set { _sensorType = value; OnPropertyChanged("SensorType"); } }

        public int AdcRaw { get { return _adcRaw; } set { _adcRaw = value; OnPropertyChanged("AdcRaw"); } }

        /// <summary>
        /// Connection used by every request. The parameterless constructor leaves it null, so
        /// BasicDevice must be assigned before any read or write.
        /// </summary>
        BasicDevice _device;
        public BasicDevice BasicDevice
        {
            get { return _device; }
            // Assigning subscribes CommandRecieve to the connection's message event, which is how
            // replies reach Command_C3; every assignment adds another subscription.
            set
            {
                _device = value;
                _device.ConnectionInstance.Callbacks.MessageRecievedEvent += this.CommandRecieve;
            }
        }

        ReportServerID _reportServerID;
        public ReportServerID ReportServerID
        {
            get
            {
                return _reportServerID;
            }
            // Takes the firmware and hardware versions from the report and selects the register
            // list; any version gets the 1.0 list. Until this setter runs, _regInfo is null and
            // the Read and Write helpers throw.
            set
            {
                _reportServerID = value;
                _swVersion = _reportServerID.FwVersion;
                _hwVersion = _reportServerID.HwVersion;
                _regInfo = _regInfo1_0;
                if (_swVersion <= _iSw1_0) { _regInfo = _regInfo1_0; }
            }
        }
        #endregion
        /// <summary>
        /// Subscribes to replies at once, so only ReportServerID remains to be set before use. The
        /// ref parameter is only read, and the caller's variable is not reassigned.
        /// </summary>
        public ZENDAVO_TT106M(ref BasicDevice Device)
        {
            this._device = Device;
            this._device.ConnectionInstance.Callbacks.MessageRecievedEvent += this.CommandRecieve;
        }

        public ZENDAVO_TT106M()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no argument, CallerMemberName supplies the calling member's name; the setters here
        /// pass their names explicitly.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        #region Работа с регистрами прибора
        /// <summary>
        /// Logical ids stored in RegInfo.Id. They are independent of Modbus addresses, which come
        /// only from the register list, so a register moved in firmware means editing the list, not
        /// this enum.
        /// </summary>
        private enum DeviceRegsId : byte
        {
            REG_MODBUS_ID = 0x00,
            REG_MODBUS_BAUD = 0x01,
            REG_MODULE_TEMPERATURE_01 = 0x02,
            REG_DEVICE_ID = 0x03,
            REG_MODBUS_STOP = 0x04,
            REG_MODBUS_PARITY = 0x05,
            REG_REBOOT = 0x06,
            REG_SENSOR_TYPE = 0x07,
            REG_TEMPERATURE_CH1_01 = 0x08,
            REG_TEMPERATURE_CH2_01 = 0x09,
            REG_TEMPERATURE_001 = 0x0A,
            REG_TEMPERATURE_CORRECTION_001 = 0x0B,
            REG_UPPER_LIMIT_01 = 0x0C,
            REG_LOWER_LIMIT_01 = 0x0D,
            REG_REFRESH_RATE = 0x0E,
            REG_OFFSET = 0x0F,
            REG_ADC_RAW_01 = 0x10,
            REG_ADC_RAW_001 = 0x011,
        }

        void ReadReg(DeviceRegsId RegID)
        {
            // Find returns the first entry with this id. REG_ADC_RAW_01 and REG_MODBUS_BAUD appear
            // twice, so their lookups resolve to addresses 0 and 31. An id missing from the list
            // gives null, and the next line throws.
            RegInfo regStruct = _regInfo.Find(item => item.Id == (byte)RegID);

            _device.C3_ReadHoldingRegister((ushort)regStruct.StartAddress, (ushort)regStruct.Size);
        }

        /// <summary>
        /// Reads count consecutive list entries, starting at startID and in list order, as one
        /// request. Its length is the sum of their sizes, starting from the first entry's address.
        /// For REG_MODBUS_ID with count 2, the entries at 30 and 31 give a 2-word read from 30. The
        /// addresses of the later entries are not checked, only their sizes are summed.
        /// </summary>
        void ReadRegs(DeviceRegsId startID, ushort count = 1)
        {
            RegInfo regStructStart = _regInfo.Find(item => item.Id == (byte)startID);

            int index = _regInfo.IndexOf(regStructStart);
            int endIndex = index + count;

            ushort sizeTemp = 0;
            while (index < endIndex)
            {
                sizeTemp += (ushort)_regInfo[index].Size;

                index++;
            }

            _device.C3_ReadHoldingRegister((ushort)regStructStart.StartAddress, (ushort)sizeTemp);
        }

        /// <summary>
        /// Writes one 16-bit word with function 6 at the entry's start address. The device's echo
        /// comes back through case 6 of CommandRecieve and updates the property.
        /// </summary>
        void WriteReg(DeviceRegsId RegID, ushort value)
        {
            RegInfo regStruct = _regInfo.Find(item => item.Id == (byte)RegID);

            _device.C6_WriteRegister((ushort)regStruct.StartAddress, (ushort)value);
        }

        /// <summary>
        /// Writes with function 16 from the entry's address. The array length, not the entry's
        /// size, decides how many registers are written.
        /// </summary>
        void WriteRegs(DeviceRegsId RegID, ushort[] values)
        {
            RegInfo regStruct = _regInfo.Find(item => item.Id == (byte)RegID);

            _device.C16_WriteRegisters(regStruct.StartAddress, values);
        }

        /// <summary>
        /// Requests blocks of at most 125 words, the most one function 3 read carries, from address
        /// 0 to the end of the last list entry. With the 1.0 list that entry is at 820 with size 2,
        /// so 822 words are requested in seven reads. This only covers every register while the
        /// last entry has the highest address.
        /// </summary>
        public void ReadAllRegs()
        {
            var lastReg = _regInfo.Last();

            int total = lastReg.StartAddress + lastReg.Size;
            for (int start = 0; start < total; start += 125)
                _device.C3_ReadHoldingRegister((ushort)start, (ushort)Math.Min(125, total - start));
        }

        /// <summary>
        /// Sends the two-word value 0x0055, 0x00AA to the REG_REBOOT entry (address 37, size 2) in
        /// one function 16 write.
        /// </summary>
        public void RebootDevice()
        {
            ushort[] data = new ushort[2];
            data[0] = 0x55;
            data[1] = 0xaa;

            WriteRegs(DeviceRegsId.REG_REBOOT, data);
        }

        #endregion

        #region Работа с приходящими сообщениями
        /// <summary>
        /// First joins byte pairs into big-endian words, so bytes 0x00, 0xEB become 235. It then
        /// walks the words by address: an entry at the current address consumes its size in words
        /// and sets its property, and an address with no entry skips one word. For 6 words from 30:
        /// ModbusId at 30, ModbusBaud at 31, 32 skipped, REG_DEVICE_ID at 33 matched but not
        /// decoded, ModbusStop at 34, ModbusParity at 35.
        /// </summary>
        private void Command_C3(ushort startAddress, int regCount, byte[] data)
        {
            RegInfo regStruct;

            ushort[] regs = new ushort[regCount];
            int index = 0;
            int indexData = 0;
            while (index < regCount)
            {
                regs[index] = (ushort)((data[indexData] << 8) | (data[indexData + 1]));

                index++;
                indexData += 2;
            }

            index = 0;
            ushort nextStart = startAddress;
            while (index < regs.Length)
            {
                // The lookup is by address, so an id listed twice decodes at both of its
                // addresses, and the first entry with this address wins.
                regStruct = _regInfo.Find(item => item.StartAddress == nextStart);

                if (regStruct != null)
                {
                    ushort[] dataTemp = new ushort[regStruct.Size];
                    Array.Copy(regs, index, dataTemp, 0, regStruct.Size);

                    switch ((DeviceRegsId)regStruct.Id)
                    {
                        case DeviceRegsId.REG_MODBUS_ID:
                            ModbusId = dataTemp[0];
                            break;

                        case DeviceRegsId.REG_MODBUS_BAUD:
                            ModbusBaud = dataTemp[0];
                            break;

                        case DeviceRegsId.REG_MODBUS_PARITY:
                            ModbusParity = dataTemp[0];
                            break;

                        case DeviceRegsId.REG_MODBUS_STOP:
                            ModbusStop = dataTemp[0];
                            break;

                        case DeviceRegsId.REG_MODULE_TEMPERATURE_01:
                            // The cast to Int16 before scaling keeps negative readings negative:
                            // word 0xFF9C becomes -100 and then -10.0, where the unsigned value
                            // would give 6543.6.
                            TemperatureModule = (float)(Int16)dataTemp[0] / 10F;
                            break;

                        case DeviceRegsId.REG_TEMPERATURE_CH1_01:
                            TemperatureCH1 = (float)(Int16)dataTemp[0] / 10F;
                            break;

                        case DeviceRegsId.REG_TEMPERATURE_CH2_01:
                            TemperatureCH2 = (float)(Int16)dataTemp[0] / 10F;
                            break;

                        case DeviceRegsId.REG_REFRESH_RATE:
                            RefreshRate = dataTemp[0];
                            break;

                        case DeviceRegsId.REG_UPPER_LIMIT_01:
                            UpperLimit = (float)(Int16)dataTemp[0] / 10F;
                            break;

                        case DeviceRegsId.REG_LOWER_LIMIT_01:
                            LowerLimit = (float)(Int16)dataTemp[0] / 10F;
                            break;

                        case DeviceRegsId.REG_ADC_RAW_01:
                            AdcRaw = dataTemp[0];
                            break;

                        case DeviceRegsId.REG_SENSOR_TYPE:
                            SensorType = dataTemp[0];
                            break;

                        case DeviceRegsId.REG_ADC_RAW_001:
                            break;
                    }

                    // Advancing both counters by the entry size keeps the address and the word
                    // index in step, so a two-word entry consumes both of its words.
                    nextStart += regStruct.Size;
                    index += regStruct.Size;
                }
                else
                {
                    nextStart++;
                    index++;
                }
            }
        }

        /// <summary>
        /// Function 3 and 4 replies carry a byte count in Data[0] followed by the register bytes,
        /// but not the start address. The address is therefore taken big-endian from
        /// initial.Data[0..1] of the original request. A reply whose Data.Count() is 13 gives (13 -
        /// 1) / 2 = 6 registers.
        /// </summary>
        private void CommandRecieve(Message msg, Message initial)
        {
            switch (msg.Command)
            {
                case 3:
                case 4:
                    int startAddress = initial.Data[1] | (initial.Data[0] << 8);
                    const int addressData = 1;
                    int regCount = (msg.Data.Count() - addressData) / 2; // количество регистров для чтения   = количество байтов в сообщении / 2 
                    byte[] data = new byte[msg.Data.Count() - addressData];
                    Array.Copy(msg.Data, addressData, data, 0, data.Length);
                    Command_C3((ushort)startAddress, regCount, data);
                    break;

                // A function 6 reply echoes the address in Data[0..1] and the value in Data[2..3],
                // so it is decoded as a one-word read at that address. Other function codes,
                // including 16, are ignored.
                case 6:
                    int memPosition = msg.Data[1] | (msg.Data[0] << 8);
                    byte[] dataByte = new byte[2];
                    dataByte[0] = msg.Data[2];
                    dataByte[1] = msg.Data[3];
                    Command_C3((ushort)memPosition, 1, dataByte);
                    break;
            }
        }
        #endregion
    }
}
