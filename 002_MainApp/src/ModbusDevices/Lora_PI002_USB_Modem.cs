/*
 * Models a LoRa USB modem reached over Modbus: it keeps a register map, sends reads and writes
 * through a BasicDevice, and turns the replies back into bindable properties. Requests go out
 * through the device's C3, C6, C16 and custom calls. Replies arrive later in CommandRecieve, which
 * strips the framing and passes register data to Command_C3 or message records to Command_C65.
 * Command_C3 walks the returned words against the register map and updates properties, each of
 * which raises PropertyChanged. A BasicDevice and a ReportServerID must both be set before any
 * register helper runs, because the map stays null until ReportServerID is assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Modbus;
using System.Collections.ObjectModel;
using static Hart.UniversalCommands.Enums;

namespace MainApp.ModbusDevices
{
    /*
        /// Read-only registers
        /// 0 REG_DEVICE_ID
        /// 1 REG_VERSION_FW
        /// 2 REG_VERSION_HW
        /// 3 REG_FW_CRC
        /// 4 REG_METROLOG_CRC
        /// 5 REG_ERROR
        /// 6 REG_SERIAL_NUMBER
        /// 7 REG_RTC
        /// 8 REG_LORA_BAND
        /// 9 REG_LORA_DR
        /// 10 REG_LORA_TXPOWER
        /// 11 REG_LORA_P2P_FREQ
        /// 12 REG_LORA_CONFIRM
        /// 13 REG_LORA_NETWORK_KEY
        /// 14 REG_IS_SLIP_ENABLED
        /// 15 REG_BUFFER_COUNT
        /// 
        /// Read-Write registers
        /// 16 REG_ACTION_VALUE
        /// 17 REG_ACTION_TYPE
        /// 18 REG_FACTORY
     */


    /// <summary>
    /// Block with Lora support
    /// Base block
    /// </summary>
    public class Lora_PI002_USB_Modem : INotifyPropertyChanged
    {
        public static readonly uint ClassModbusDeviceType = 0xC87EF946;
        public static readonly string ClassDeviceName = "Модем ПИ-002М USB-LoRa";
        private static readonly string _classModuleVersion = "1.0.0.0";

        #region [Prorerties]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Records pulled from the modem with command 65, kept in arrival order;
        /// StartReadingMsgsBuffer clears the buffer and Command_C65 appends to it.
        /// </summary>
        protected ObservableCollection<PI002MMsg> _msgsBuffer = new ObservableCollection<PI002MMsg>();
        public ObservableCollection<PI002MMsg> MsgsBuffer { get => _msgsBuffer; protected set => _msgsBuffer = value; }

        /// <summary>
        /// Information about the device on the BUS 485
        /// </summary>
        private Modbus.BasicDevice _device;
        /// <summary>
        /// Assigning also subscribes CommandRecieve to the connection's reply event. It never
        /// unsubscribes from a previous device, so each extra assignment, or one after the ref
        /// constructor, makes every reply get handled once more.
        /// </summary>
        public BasicDevice BasicDevice
        {
            get { return _device; }
            set
            {
                _device = value;
                _device.ConnectionInstance.Callbacks.MessageRecievedEvent += CommandRecieve;
            }
        }

        /// <summary>
        /// Basic block about bus 485
        /// </summary>
        private ReportServerID _reportServerID;
        /// <summary>
        /// Setting this seeds the firmware and hardware version words from the server ID and
        /// selects the register map. Until then _regInfo is null and every register helper fails.
        /// </summary>
        public ReportServerID ReportServerID
        {
            get { return _reportServerID; }
            set
            {
                _reportServerID = value;
                _swVersion = _reportServerID.FwVersion;
                _hwVersion = _reportServerID.HwVersion;
                _regInfo = _regInfo1_0;
            }
        }

        /// <summary>
        /// Register map as (id, start address, size in 16-bit registers). The ids equal the
        /// DeviceRegsId ordinals, and each start is the previous start plus its size. ReadRegs and
        /// ReadAllRegs rely on this list staying ordered by address.
        /// </summary>
        List<RegInfo> _regInfo1_0 = new List<RegInfo>()
        {
            new RegInfo(0, 0, 2),        // REG_DEVICE_ID
            new RegInfo(1, 2, 1),        // REG_VERSION_FW
            new RegInfo(2, 3, 1),        // REG_VERSION_HW
            new RegInfo(3, 4, 2),        // REG_FW_CRC
            new RegInfo(4, 6, 2),        // REG_METROLOG_CRC
            new RegInfo(5, 8, 1),        // REG_ERROR
            new RegInfo(6, 9, 2),        // REG_SERIAL_NUMBER
            new RegInfo(7, 11, 2),       // REG_RTC
            new RegInfo(8, 13, 1),       // REG_LORA_BAND
            new RegInfo(9, 14, 1),       // REG_LORA_DR
            new RegInfo(10, 15, 1),      // REG_LORA_TXPOWER
            new RegInfo(11, 16, 1),      // REG_LORA_P2P_FREQ
            new RegInfo(12, 17, 1),      // REG_LORA_CONFIRM
            new RegInfo(13, 18, 2),      // REG_LORA_NETWORK_KEY
            new RegInfo(14, 20, 1),      // REG_IS_SLIP_ENABLED
            new RegInfo(15, 21, 1),      // REG_BUFFER_COUNT
            new RegInfo(16, 22, 2),      // REG_ACTION_VALUE
            new RegInfo(17, 24, 1),      // REG_ACTION_TYPE
            new RegInfo(18, 25, 2),      // REG_FACTORY
        };
        private List<RegInfo> _regInfo;


        protected int _swVersion;
        /// <summary>
        /// The version word holds the major number in its high byte and the minor number in its low
        /// byte, so 0x0102 (258) reads as "1.2". The setter expects a decimal integer string, which
        /// is what Command_C3 passes.
        /// </summary>
        public string SwVersion { get => $"{_swVersion >> 8}.{_swVersion & 0xFF}"; set { _swVersion = Convert.ToInt32(value); OnPropertyChanged(); } }

        protected int _hwVersion;
        public string HwVersion { get => $"{_hwVersion >> 8}.{_hwVersion & 0xFF}"; set { _hwVersion = Convert.ToInt32(value); OnPropertyChanged(); } }

        /// <summary>
        /// Hex strings built by Command_C3 from the two CRC registers; they stay empty until those
        /// registers are read.
        /// </summary>
        protected string _fwCrc = "";
        public string FWCRC { get => _fwCrc; set { _fwCrc = value; OnPropertyChanged(); } }

        protected string _fwMetrologCrc = "";
        public string FW_MetrologCRC { get => _fwMetrologCrc; set { _fwMetrologCrc = value; OnPropertyChanged(); } }

        protected int _serialNumber;
        public int SerialNumber { get => _serialNumber; set { _serialNumber = value; OnPropertyChanged(); } }

        protected bool _isHaveArchive;
        public bool IsHaveArchive { get => _isHaveArchive; set { _isHaveArchive = value; OnPropertyChanged(); } }

        /// <summary>
        /// Placeholder shown until the first RTC read replaces it.
        /// </summary>
        protected DateTime _rtc = new DateTime(2000, 01, 01, 00, 00, 00);
        public DateTime Rtc { get => _rtc; set { _rtc = value; OnPropertyChanged(); } }

        protected int _deviceStatus;
        public int DeviceStatus { get => _deviceStatus; set { _deviceStatus = value; OnPropertyChanged(); } }

        /// <summary>
        /// This default and the LoRa defaults below only last until a main-parameter read returns
        /// the device's values.
        /// </summary>
        protected int _loraBand = 4;
        public int LoraBand { get => _loraBand; set { _loraBand = value; OnPropertyChanged(); } }

        protected int _loraDR = 0;
        public int LoraDR { get => _loraDR; set { _loraDR = value; OnPropertyChanged(); } }

        private int _loraTxPower = 12;
        public int LoraTxPower { get => _loraTxPower; set { _loraTxPower = value; OnPropertyChanged(); } }

        private int _loraP2PFreq;
        public int LoraP2PFreq { get => _loraP2PFreq; set { _loraP2PFreq = value; OnPropertyChanged(); } }

        protected bool _loraConfirm = true;
        public bool LoraConfirm { get => _loraConfirm; set { _loraConfirm = value; OnPropertyChanged(); } }

        /// <summary>
        /// A 32-bit value spread over two registers, low word first; see WriteMainParams and
        /// Command_C3.
        /// </summary>
        private int _loraNetworkKey;
        public int LoraNetworkKey { get => _loraNetworkKey; set { _loraNetworkKey = value; OnPropertyChanged(); } }

        protected bool _isSlipEnabled = true;
        public bool IsSlipEnabled { get => _isSlipEnabled; set { _isSlipEnabled = value; OnPropertyChanged(); } }

        /// <summary>
        /// While true, each command-65 reply triggers the next request. Clearing it ends the loop
        /// after the reply already in flight.
        /// </summary>
        protected bool _isMsgsBufferReading;
        public bool IsMsgsBufferReading { get => _isMsgsBufferReading; set { _isMsgsBufferReading = value; OnPropertyChanged(); } }

        protected int _totalReadedMsgs;
        public int TotalReadedMsgs { get => _totalReadedMsgs; set { _totalReadedMsgs = value; OnPropertyChanged(); } }

        #region PI002M_MSG
        /// <summary>
        /// One record from the modem's message buffer, decoded from a fixed 38-byte layout whose
        /// integer fields are little-endian.
        /// </summary>
        public class PI002MMsg : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            private DateTime _timeStamp = DateTime.Now;
            public DateTime Timestamp { get => _timeStamp; set { _timeStamp = value; OnPropertyChanged(); } }

            private string _type = "";
            /// <summary>
            /// Set only by the constructor's type-code switch, and unlike the other properties it
            /// raises no change notification.
            /// </summary>
            public string Type { get => _type; protected set => _type = value; }

            private int _serialNumber;
            public int SerialNumber { get => _serialNumber; set { _serialNumber = value; OnPropertyChanged(); } }

            /// <summary>
            /// Default kept by the parameterless constructor; the byte constructor overwrites it
            /// from the record.
            /// </summary>
            private float _battery = 100f;
            public float Battery { get => _battery; set { _battery = value; OnPropertyChanged(); } }

            private int _rssi;
            public int RSSI { get => _rssi; set { _rssi = value; OnPropertyChanged(); } }

            private int _snr;
            public int SNR { get => _snr; set { _snr = value; OnPropertyChanged(); } }

            private int _selfState;
            public int SelfState { get => _selfState; set { _selfState = value; OnPropertyChanged(); } }

            private float _pv;
            public float Pv { get => _pv; set { _pv = value; OnPropertyChanged(); } }

            private UnitsCodes _pvsi;
            public UnitsCodes PvSi { get => _pvsi; set { _pvsi = value; OnPropertyChanged(); } }

            private float _sv;
            public float Sv { get => _sv; set { _sv = value; OnPropertyChanged(); } }

            private UnitsCodes _svsi;
            public UnitsCodes SvSi { get => _svsi; set { _svsi = value; OnPropertyChanged(); } }

            private float _tv;
            public float Tv { get => _tv; set { _tv = value; OnPropertyChanged(); } }

            private UnitsCodes _tvsi;
            public UnitsCodes TvSi { get => _tvsi; set { _tvsi = value; OnPropertyChanged(); } }

            private float _qv;
            public float Qv { get => _qv; set { _qv = value; OnPropertyChanged(); } }

            private UnitsCodes _qvsi;
            public UnitsCodes QvSi { get => _qvsi; set { _qvsi = value; OnPropertyChanged(); } }

            public PI002MMsg()
            {
            }

            /// <summary>
            /// Layout by byte offset: 0–3 Unix seconds, 4 type code, 5–7 serial, 8–9 RSSI, 10–11
            /// SNR, 12–15 battery float. Then come four groups of a unit byte plus a float (16/17,
            /// 21/22, 26/27, 31/32), and 36–37 self state. The serial is 24-bit little-endian, so
            /// bytes 0x39 0x30 0x00 give 12345. Bytes past 37 are ignored.
            /// </summary>
            public PI002MMsg(byte[] data)
            {
                // Shorter input would read past the end at the last field, so it is rejected up
                // front. Command_C65 only calls this with 38 or more bytes.
                if (data == null || data.Length < 38)
                    throw new ArgumentException("Message data is too short", nameof(data));

                _timeStamp = DateTime.Now;
                _type = "";
                _battery = 100f;

                // The value is read as unsigned and then cast to int, so seconds above
                // int.MaxValue turn negative and land before the epoch.
                SetTimestamp((int)BitConverter.ToUInt32(data, 0));

                // Код ПИ-002М
                switch (data[4])
                {
                    // Type codes 80–84 map to the five model names; any other code is shown as
                    // "unk".
                    case 80:
                        Type = "ПИ-002/1М";
                        break;
                    case 81:
                        Type = "ПИ-002/2М";
                        break;
                    case 82:
                        Type = "ПИ-002/3М";
                        break;
                    case 83:
                        Type = "ПИ-002/4М";
                        break;
                    case 84:
                        Type = "ПИ-002/11М";
                        break;
                    default:
                        Type = "unk";
                        break;
                }

                // Serial number
                SerialNumber = (int)(data[5] + (data[6] << 8) + (data[7] << 16));

                // RSSI and SNR are signed 16-bit little-endian values. Bytes 0x9C 0xFF give
                // 0xFF9C, which the short cast turns into -100.
                RSSI = (short)(data[8] + (data[9] << 8));

                SNR = (short)(data[10] + (data[11] << 8));

                // Battery and the four process values are 4-byte floats decoded by BitConverter,
                // so they follow the host byte order.
                Battery = BitConverter.ToSingle(data, 12);

                // Each unit byte is cast straight to UnitsCodes; a code the enum lacks is kept as
                // its raw number.
                PvSi = (UnitsCodes)data[16];
                Pv = BitConverter.ToSingle(data, 17);

                SvSi = (UnitsCodes)data[21];
                Sv = BitConverter.ToSingle(data, 22);

                TvSi = (UnitsCodes)data[26];
                Tv = BitConverter.ToSingle(data, 27);

                QvSi = (UnitsCodes)data[31];
                Qv = BitConverter.ToSingle(data, 32);

                // Self state is an unsigned 16-bit little-endian word, so it ranges from 0 to
                // 65535.
                SelfState = (data[36] + (data[37] << 8));
            }

            /// <summary>
            /// Converts Unix seconds to local time and sets it through the Timestamp property, so
            /// listeners are notified.
            /// </summary>
            public void SetTimestamp(int timestamp)
            {
                var date = DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
                Timestamp = date;
            }

            public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "") { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop)); }
        }
        #endregion
        /// <summary>
        /// Public method for property changed listener
        /// </summary>
        /// <param name="prop"></param>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "") { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop)); }

        public string ClassModuleVersion
        {
            get
            {
                return _classModuleVersion;
            }
        }
        #endregion

        #region [Methods]
        /// <summary>
        /// Stores the device and subscribes to its replies; ReportServerID is still needed before
        /// any request.
        /// </summary>
        public Lora_PI002_USB_Modem(ref BasicDevice Device)
        {
            _device = Device;
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent += CommandRecieve;
        }

        /// <summary>
        /// Leaves the device unset, so BasicDevice must be assigned before any request or reply
        /// handling.
        /// </summary>
        public Lora_PI002_USB_Modem() { }

        /// <summary>
        /// Issues one read covering the register's full size; the reply arrives later through
        /// CommandRecieve. A DeviceRegsId missing from the map leaves reg null, and the call then
        /// fails.
        /// </summary>
        private void ReadReg(DeviceRegsId RegID)
        {
            var reg = _regInfo.Find(item => item.Id == (ushort)RegID);
            _device.C3_ReadHoldingRegister(reg.StartAddress, reg.Size);
        }

        /// <summary>
        /// Reads count consecutive map entries in one request by summing their sizes. Example:
        /// REG_LORA_BAND with 7 covers entries 8–14, sizes 1+1+1+1+1+2+1 = 8 registers from address
        /// 13. A count that runs past the end of the map throws.
        /// </summary>
        private void ReadRegs(DeviceRegsId startID, ushort count)
        {
            var reg = _regInfo.Find(item => item.Id == (ushort)startID);
            int index = _regInfo.IndexOf(reg);
            int end = index + count;
            int regCount = 0;
            for (; index < end; index++)
            {
                regCount += _regInfo[index].Size;
            }
            _device.C3_ReadHoldingRegister(reg.StartAddress, (ushort)regCount);
        }

        /// <summary>
        /// Single-register write (function 6), so only the first word of a wider register is
        /// targeted.
        /// </summary>
        private void WriteReg(DeviceRegsId RegID, ushort value)
        {
            var reg = _regInfo.Find(item => item.Id == (ushort)RegID);
            _device.C6_WriteRegister(reg.StartAddress, value);
        }

        /// <summary>
        /// Writes the values to consecutive addresses from the register's start, wherever the map's
        /// register boundaries fall.
        /// </summary>
        private void WriteRegs(DeviceRegsId RegID, ushort[] values)
        {
            var reg = _regInfo.Find(item => item.Id == (ushort)RegID);
            _device.C16_WriteRegisters(reg.StartAddress, values);
        }

        public void ReadDeviceStatus()
        {
            ReadReg(DeviceRegsId.REG_ERROR);
        }

        /// <summary>
        /// One read from address 0 through the end of the last register: 25 + 2 = 27 registers,
        /// which Command_C3 then splits across the mapped entries.
        /// </summary>
        public void ReadAllRegs()
        {
            var lastReg = _regInfo.Last();
            _device.C3_ReadHoldingRegister(0, (ushort)(lastReg.StartAddress + lastReg.Size));
        }

        public void UnlockModbus() { }

        /// <summary>
        /// The three words go to addresses 22, 23 and 24. In the map, 22–23 is REG_ACTION_VALUE and
        /// 24 is REG_ACTION_TYPE, so the action code lands at address 24 after a zero value.
        /// </summary>
        public void SaveSettings()
        {
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[] {
                0, // REG_ACTION_VALUE;
                0, // REG_ACTION_TYPE;
                (byte)ActionType.MA_WRITE_CONFIG,// REG_FACTORY;
            });
        }

        public void SaveSettingsFactory() { }

        /// <summary>
        /// Same three-word action write as SaveSettings, carrying the reboot code.
        /// </summary>
        public void RebootDevice()
        {
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[] {
                0, // REG_ACTION_VALUE;
                0, // REG_ACTION_TYPE;
                (byte)ActionType.MA_REBOOT,// REG_FACTORY;
            });
        }
        /// <summary>
        /// Same three-word action write as SaveSettings, carrying the factory-reset code.
        /// </summary>
        public void ResetToFactoryDevice()
        {
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[] {
                0, // REG_ACTION_VALUE;
                0, // REG_ACTION_TYPE;
                (byte)ActionType.MA_RESET_FACTORY,// REG_FACTORY;
            });
        }

        public void ReadMainParams()
        {
            ReadRegs(DeviceRegsId.REG_LORA_BAND, 7);
        }

        /// <summary>
        /// Writes seven words to addresses 14–20: DR, TX power, P2P frequency, confirm flag, key
        /// low word, key high word and SLIP flag. LoraBand is not written. Example: key 0x00012345
        /// goes out as 0x2345 then 0x0001. The read-back then refreshes the properties from the
        /// device.
        /// </summary>
        public void WriteMainParams()
        {
            List<ushort> values = new List<ushort>();
            values.Add((ushort)LoraDR);
            values.Add((ushort)LoraTxPower);
            values.Add((ushort)LoraP2PFreq);
            values.Add((ushort)(LoraConfirm ? 1 : 0));
            values.Add((ushort)(LoraNetworkKey & 0xFFFF));
            values.Add((ushort)((LoraNetworkKey >> 16) & 0xFFFF));
            values.Add((ushort)(IsSlipEnabled ? 1 : 0));
            WriteRegs(DeviceRegsId.REG_LORA_DR, values.ToArray());
            ReadMainParams();
        }

        public void ReadTime()
        {
            ReadReg(DeviceRegsId.REG_RTC);
        }

        /// <summary>
        /// Sends the time as UTC Unix seconds through the action registers. On a little-endian
        /// host, BitConverter's bytes regroup into the low word and then the high word, so
        /// 0x12345678 goes out as 0x5678, 0x1234, followed by the set-time code.
        /// </summary>
        public void WriteTime(DateTime time)
        {
            var rtcBytes = BitConverter.GetBytes((int)((DateTimeOffset)time.ToUniversalTime()).ToUnixTimeSeconds());
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[] {
                (ushort)(rtcBytes[0] + (rtcBytes[1] << 8)), // REG_ACTION_VALUE;
                (ushort)(rtcBytes[2] + (rtcBytes[3] << 8)), // REG_ACTION_TYPE;
                (byte)ActionType.MA_SET_TIME,// REG_FACTORY;
            });
        }

        public void WriteSerialNumber()
        {
        }

        public void EnterBootloader() { }

        /// <summary>
        /// Only clears the flag. The request already sent still gets its reply, which is stored but
        /// triggers no further request.
        /// </summary>
        public void StopReadingMsgsBuffer()
        {
            IsMsgsBufferReading = false;
        }
        /// <summary>
        /// Resets the buffer and counter, then sends the first command-65 request; Command_C65
        /// sends every request after that.
        /// </summary>
        public void StartReadingMsgsBuffer()
        {
            MsgsBuffer.Clear();
            TotalReadedMsgs = 0;
            IsMsgsBufferReading = true;
            _device.C_Custom(65, new byte[] { 0 });
        }

        // Explore commands
        private void Command_C3(ushort startAddress, int regCount, byte[] data)
        {
            // Create source reg values
            ushort[] regValues = new ushort[regCount];
            // Replies carry each register as two big-endian bytes, so bytes 0x01 0x02 become
            // 0x0102. data must hold at least 2 × regCount bytes.
            for (int i = 0, j = 0; i < regCount; i++, j += 2)
            {
                regValues[i] = (ushort)((data[j] << 8) | data[j + 1]);
            }
            // Parse y type param
            ushort start = startAddress;
            // Walks the words from startAddress. An address with no map entry skips one word, a
            // register larger than the words left ends the walk, and a matched register consumes
            // its full size. Example: a one-word echo at address 18 finds the two-word network key
            // and stops without updating anything.
            for (int i = 0; i < regValues.Length;)
            {
                var reg = _regInfo.Find(item => item.StartAddress == start);
                if (reg == null)
                {
                    start++;
                    i++;
                    continue;
                }
                if (i + reg.Size > regValues.Length)
                {
                    break;
                }
                {
                    ushort[] values = new ushort[reg.Size];
                    // Copies only this register's words, so the multi-word cases can index
                    // values[0] and values[1].
                    Array.Copy(regValues, i, values, 0, reg.Size);
                    switch ((DeviceRegsId)reg.Id)
                    {
                        // REG_VERSION_FW
                        case DeviceRegsId.REG_VERSION_FW:
                            {
                                // Passed as a decimal string, which the SwVersion setter parses
                                // back into the raw word.
                                SwVersion = Convert.ToString(values[0]);
                            }
                            break;

                        // REG_VERSION_HW
                        case DeviceRegsId.REG_VERSION_HW:
                            {
                                HwVersion = Convert.ToString(values[0]);
                            }
                            break;

                        // REG_FW_CRC
                        case DeviceRegsId.REG_FW_CRC:
                            {
                                // Reversing the array puts the second register first before the
                                // hex formatting.
                                Array.Reverse(values);
                                FWCRC = "0x" + _device.ByteArrayToHexString(values);
                            }
                            break;

                        // REG_METROLOG_CRC
                        case DeviceRegsId.REG_METROLOG_CRC:
                            {
                                Array.Reverse(values);
                                FW_MetrologCRC = "0x" + _device.ByteArrayToHexString(values);
                            }
                            break;

                        // REG_ERROR
                        case DeviceRegsId.REG_ERROR:
                            {
                                DeviceStatus = values[0];
                            }
                            break;

                        // REG_SERIAL_NUMBER
                        case DeviceRegsId.REG_SERIAL_NUMBER:
                            {
                                // Two-register values come low word first, so 0x3039, 0x0000 give
                                // 12345.
                                SerialNumber = values[0] + (values[1] << 16);
                            }
                            break;

                        // REG_RTC
                        case DeviceRegsId.REG_RTC:
                            {
                                // The low word plus the shifted high word are taken as Unix
                                // seconds and shown in local time.
                                var date = DateTimeOffset.FromUnixTimeSeconds(values[0] + (values[1] << 16)).LocalDateTime;
                                Rtc = date;
                            }
                            break;

                        // REG_LORA_BAND
                        case DeviceRegsId.REG_LORA_BAND:
                            {
                                LoraBand = values[0];
                            }
                            break;

                        // REG_LORA_DR
                        case DeviceRegsId.REG_LORA_DR:
                            {
                                LoraDR = values[0];
                            }
                            break;

                        // REG_LORA_TXPOWER
                        case DeviceRegsId.REG_LORA_TXPOWER:
                            {
                                LoraTxPower = values[0];
                            }
                            break;

                        // REG_LORA_P2P_FREQ
                        case DeviceRegsId.REG_LORA_P2P_FREQ:
                            {
                                LoraP2PFreq = values[0];
                            }
                            break;

                        // REG_LORA_CONFIRM
                        case DeviceRegsId.REG_LORA_CONFIRM:
                            {
                                LoraConfirm = values[0] != 0;
                            }
                            break;

                        // REG_LORA_NETWORK_KEY
                        case DeviceRegsId.REG_LORA_NETWORK_KEY:
                            {
                                LoraNetworkKey = values[0] + (values[1] << 16);
                            }
                            break;

                        // REG_IS_SLIP_ENABLED
                        case DeviceRegsId.REG_IS_SLIP_ENABLED:
                            {
                                IsSlipEnabled = values[0] != 0;
                            }
                            break;

                        // REG_BUFFER_COUNT
                        case DeviceRegsId.REG_BUFFER_COUNT:
                            {

                            }
                            break;

                        // Ids without a case, such as the device id and the action registers, land
                        // here. Their words are still consumed below, so the walk stays aligned.
                        default:
                            break;
                    }
                    start += reg.Size;
                    i += reg.Size;
                }
            }
        }

        /// <summary>
        /// Empty data means the device had no record, because CommandRecieve maps a zero first byte
        /// to empty, and it ends the loop. Records of 38 bytes or more are counted and stored.
        /// Records of 1 to 37 bytes are dropped but still lead to the next request while reading is
        /// on.
        /// </summary>
        private void Command_C65(byte[] data)
        {
            if (data.Length == 0)
            {
                StopReadingMsgsBuffer();
                return;
            }
            if (data.Length >= 38)
            {
                TotalReadedMsgs += 1;
                MsgsBuffer.Add(new PI002MMsg(data));
            }
            if (IsMsgsBufferReading)
            {
                _device.C_Custom(65, new byte[] { 0 });
            }
        }

        /// <summary>
        /// Reply dispatcher hooked to the connection. initial is the request that produced msg,
        /// used when the reply omits the start address.
        /// </summary>
        private void CommandRecieve(Message msg, Message initial)
        {
            switch (msg.Command)
            {
                case 3:
                case 4:
                    {
                        // Function 3/4 replies carry only a byte count and the data, so the start
                        // address is taken big-endian from the request's first two bytes. The byte
                        // count in msg.Data[0] is dropped and the rest is halved into registers.
                        int startAdr = initial.Data[1] + (initial.Data[0] << 8);
                        // Cut Data count for report
                        byte[] cuttedData = new byte[msg.Data.Count() - 1];
                        Array.Copy(msg.Data, 1, cuttedData, 0, cuttedData.Length);
                        Command_C3((ushort)startAdr, cuttedData.Length / 2, cuttedData);
                    }
                    break;

                // A function 6 echo repeats the address and the written value, so it is parsed as
                // a one-register read that updates the matching property.
                case 6: // WriteRegister
                    {
                        int startAdr = msg.Data[1] + (msg.Data[0] << 8);
                        byte[] resCuttedData = new byte[2];
                        resCuttedData[0] = msg.Data[2];
                        resCuttedData[1] = msg.Data[3];
                        Command_C3((ushort)startAdr, 1, resCuttedData);
                    }
                    break;

                // A first byte of 0 means no record and is passed on as empty; otherwise the first
                // byte is stripped and the rest is the record.
                case 65:
                    {
                        byte[] resCuttedData = new byte[0];
                        if (msg.Data[0] != 0)
                        {
                            resCuttedData = new byte[msg.Data.Count() - 1];
                            Array.Copy(msg.Data, 1, resCuttedData, 0, resCuttedData.Length);
                        }
                        Command_C65(resCuttedData);
                    }
                    break;

                // Multi-register write acknowledgements carry no values and are ignored;
                // WriteMainParams re-reads instead.
                case 16: // WriteRegisters
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region [DeviceRegsId]
        /// <summary>
        /// Action codes written through the action registers. They are cast to byte before sending,
        /// and every value listed fits in one byte.
        /// </summary>
        private enum ActionType : int
        {
            MA_NOTHING = 0,
            MA_WRITE_CONFIG = 1,
            MA_RESET_FACTORY = 2,
            MA_REBOOT = 3,
            MA_SET_TIME = 4,
            MA_WRITE_FACTORY = 0x40,
            MA_UPDATE_FW = 0xFE,
            MA_END = 0xFF,
        }

        /// <summary>
        /// The ordinals must match the ids in the register map, because lookups compare them as
        /// ushort.
        /// </summary>
        private enum DeviceRegsId : ushort
        {
            // Read-only registers 
            REG_DEVICE_ID,
            REG_VERSION_FW,
            REG_VERSION_HW,
            REG_FW_CRC,
            REG_METROLOG_CRC,
            REG_ERROR,
            REG_SERIAL_NUMBER,
            REG_RTC,
            REG_LORA_BAND,
            REG_LORA_DR,
            REG_LORA_TXPOWER,
            REG_LORA_P2P_FREQ,
            REG_LORA_CONFIRM,
            REG_LORA_NETWORK_KEY,
            REG_IS_SLIP_ENABLED,
            REG_BUFFER_COUNT,

            // Read-Write registers
            REG_ACTION_VALUE,
            REG_ACTION_TYPE,
            REG_FACTORY,
        }
        #endregion
    }
}
