/*
 * Mirrors a Modbus device with sixteen transmitter slots, four analog outputs and two relays as
 * properties that raise PropertyChanged. Register IDs from DeviceRegsId become start addresses and
 * sizes through _regInfo, and only the ReportServerID setter assigns _regInfo, so it must be set
 * before any request. Requests go out through BasicDevice, and replies come back through
 * CommandRecieve. CommandRecieve hands register data to Command_C3, which decodes it into
 * properties, and archive blocks to Command_C66. Archive reading fetches 256-byte blocks one after
 * another into a single buffer, then ArchiveParse keeps the CRC-valid 32-byte records, sorted by
 * time.
 */
using static Hart.UniversalCommands.Enums;
using HIDDevice;
using MainApp.ModbusDevices;
using Modbus;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace MainApp.ModbusDevices
{
    public class Lora_Gateway_D : INotifyPropertyChanged
    {
        /// <summary>
        /// Both class constants are static, so the type code and the display name can be read
        /// without creating an instance.
        /// </summary>
        public static readonly uint ClassModbusDeviceType = 0x6AE15678;
        public static readonly string ClassDeviceName = "БС LoRa корпус Д";   //この装置の名前

        /// <summary>
        /// One decoded archive entry. The byte constructor reads a fixed 32-byte layout, and
        /// CompareTo orders entries by Time alone. Most setters are protected, so the values come
        /// from the bytes and stay fixed after construction.
        /// </summary>
        public class ArchiveRecord : IComparable
        {
            public bool IsShow { get => _isShow; set => _isShow = value; }
            public int ID { get => _id; protected set => _id = value; }
            public DateTime Time { get => _time; protected set => _time = value; }
            public string Type { get => _type; protected set => _type = value; }
            public int SerialNumber { get => _serialNumber; protected set => _serialNumber = value; }
            public int Status
            {
                get => _status;
                protected set
                {
                    _status = value;

                }
            }
            /// <summary>
            /// ValueType is the only field besides IsShow with a public setter. The constructor
            /// fills it from a single byte cast to UnitsCodes.
            /// </summary>
            public UnitsCodes ValueType { get => _valueType; set => _valueType = value; }
            public float Value { get => _value; protected set => _value = value; }
            public float Percent { get => _percent; protected set => _percent = value; }
            public float Current
            {
                get => _current;
                protected set
                {
                    _current = value;

                }
            }
            public byte Battery { get => _battery; protected set => _battery = value; }
            /// <summary>
            /// FilterName is a snapshot of ToString() taken at the end of decoding. It does not
            /// follow Type or SerialNumber if they change later.
            /// </summary>
            public string FilterName { get => _filterName; protected set => _filterName = value; }

            /// <summary>
            /// The parameterless constructor keeps these initial values: shown, stamped with the
            /// current local time, and battery at 100.
            /// </summary>
            private bool _isShow = true;
            private int _id;
            private DateTime _time = DateTime.Now;
            private string _type = "";
            private int _serialNumber;
            private int _status;
            private UnitsCodes _valueType;
            private float _value;
            private float _percent;
            private float _current;
            private byte _battery = 100;
            /// <summary>
            /// The checksum word from bytes 28 to 31 is kept only here. No property exposes it, and
            /// ArchiveParse verifies the checksum from the raw buffer before it builds a record.
            /// </summary>
            private int _crc;
            private string _filterName = "";

            public ArchiveRecord() { }

            /// <summary>
            /// Layout from offset: ID at 0–3, type code at 4, 24-bit serial at 5–7, Unix seconds at
            /// 8–11, status at 12, unit code at 13, value, percent and current floats at 14, 18 and
            /// 22, battery at 26, checksum at 28–31. Byte 27 is not read. The array must hold
            /// offset + 32 bytes, or the BitConverter calls throw.
            /// </summary>
            public ArchiveRecord(byte[] data, int offset)
            {
                _isShow = true;
                _time = DateTime.Now;
                _type = "";
                _battery = 100;
                _filterName = "";
                // BitConverter reads in the host's byte order, so on a little-endian machine byte
                // offset holds the lowest byte of the ID.
                ID = BitConverter.ToInt32(data, offset);
                // The same codes appear as the low byte of a transmitter DevAddr in
                // Transmitter.SetDevAddr. An unlisted code falls back to its decimal text, so 0x10
                // shows as "16".
                switch (data[offset + 4])
                {
                    case 0x57:
                        Type = "Undef";
                        break;
                    case 0x58:
                        Type = "ПС";
                        break;
                    case 0x59:
                        Type = "ПЕ";
                        break;
                    case 0x5A:
                        Type = "УП";
                        break;
                    case 0x5B:
                        Type = "ИД-F";
                        break;
                    default:
                        Type = data[offset + 4].ToString();
                        break;
                }
                // The serial is assembled little-endian from three bytes. For example, 0x39, 0x30,
                // 0x00 give 0x3039 = 12345.
                SerialNumber = data[offset + 5] + (data[offset + 6] << 8) + (data[offset + 7] << 16);
                // The stamp is signed 32-bit Unix seconds, converted to local time for display and
                // for the sort in ArchiveParse.
                DateTimeOffset x = DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToInt32(data, offset + 8));
                Time = x.LocalDateTime;
                Status = data[offset + 12];
                ValueType = (UnitsCodes)data[offset + 13];
                // Three consecutive IEEE singles, each 4 bytes, in host byte order.
                Value = BitConverter.ToSingle(data, offset + 14);
                Percent = BitConverter.ToSingle(data, offset + 18);
                Current = BitConverter.ToSingle(data, offset + 22);
                // The battery is a single byte at 26. Byte 27 is skipped, which puts the checksum
                // on the 4-byte boundary at 28.
                Battery = data[offset + 26];
                _crc = BitConverter.ToInt32(data, offset + 28);
                // With type byte 0x59 and serial 12345, this gives "ПЕ № 12345".
                FilterName = ToString();
                IsShow = true;
            }

            /// <summary>
            /// Orders by Time only, so two records with the same stamp compare as equal. The
            /// argument is cast unchecked: a non-ArchiveRecord throws InvalidCastException, and
            /// null throws NullReferenceException.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (this.Time == ((ArchiveRecord)obj).Time)
                    return 0;
                else if (this.Time < ((ArchiveRecord)obj).Time)
                    return -1;
                else if (this.Time > ((ArchiveRecord)obj).Time)
                    return 1;

                return 0;
            }

            /// <summary>
            /// Type label followed by serial number. The constructor also uses it to fill
            /// FilterName.
            /// </summary>
            public override string ToString()
            {
                return $"{Type} № {SerialNumber}";
            }
        }
        /// <summary>
        /// State of one transmitter slot on the device. Command_C3 writes its properties from the
        /// slot's 16-ID register block, and WriteChanelsParams reads DevAddr and the three period
        /// values back out of it. Every setter raises PropertyChanged with its own name.
        /// </summary>
        public class Transmitter : INotifyPropertyChanged
        {
            private int _id;
            private int _type;
            private uint _uid;
            private DateTime _timeStamp = DateTime.Now;
            private int _status;
            private float _battery = 100;
            private float _current;
            private float _percent;
            private float _pv;
            private UnitsCodes _pvsi;
            private float _min;
            private float _max;
            /// <summary>
            /// These defaults stay until the slot's block is decoded. WriteChanelsParams sends
            /// MeasureTime, LoraSendTime and TimeoutTime as they stand.
            /// </summary>
            private int _measureTime = 5;
            private int _loraSendTime = 5;
            private int _timeoutTime = 35;
            private int _rssi;
            private int _snr;
            private int _selfState;



            /// <summary>
            /// ID is the slot index set by the constructor. The parameterless gateway constructor
            /// uses 0–15, matching the TRANSMITTERn register blocks.
            /// </summary>
            public int ID { get => _id; set { _id = value; OnPropertyChanged(); } }
            public int Type { get => _type; set { _type = value; OnPropertyChanged(); } }
            public uint UID { get => _uid; set { _uid = value; OnPropertyChanged(); } }
            public DateTime Timestamp
            {
                get => _timeStamp;
                set
                {
                    _timeStamp = value;
                    OnPropertyChanged();
                }
            }
            public int Status { get => _status; set { _status = value; OnPropertyChanged(); } }
            public float Battery { get => _battery; set { _battery = value; OnPropertyChanged(); } }
            public float Current
            {
                get => _current;
                set
                {
                    _current = value;
                    OnPropertyChanged();
                }
            }
            public float Percent { get => _percent; set { _percent = value; OnPropertyChanged(); } }
            public float Pv { get => _pv; set { _pv = value; OnPropertyChanged(); } }
            public UnitsCodes PvSi { get => _pvsi; set { _pvsi = value; OnPropertyChanged(); } }
            public float Min { get => _min; set { _min = value; OnPropertyChanged(); } }
            public float Max { get => _max; set { _max = value; OnPropertyChanged(); } }
            public int MeasureTime { get => _measureTime; set { _measureTime = value; OnPropertyChanged(); } }
            public int LoraSendTime { get => _loraSendTime; set { _loraSendTime = value; OnPropertyChanged(); } }
            public int TimeoutTime { get => _timeoutTime; set { _timeoutTime = value; OnPropertyChanged(); } }
            public int RSSI { get => _rssi; set { _rssi = value; OnPropertyChanged(); } }
            public int SNR { get => _snr; set { _snr = value; OnPropertyChanged(); } }
            public int SelfState { get => _selfState; set { _selfState = value; OnPropertyChanged(); } }


            public Transmitter(int ID)
            {
                this.ID = ID;
            }

            /// <summary>
            /// Takes signed Unix seconds and stores local time. For example, 0 becomes 1970-01-01
            /// 00:00 UTC shown in the local zone.
            /// </summary>
            public void SetTimestamp(int timestamp)
            {
                DateTimeOffset x = DateTimeOffset.FromUnixTimeSeconds(timestamp);
                DateTime dt = x.LocalDateTime;
                Timestamp = dt;
            }

            /// <summary>
            /// Packs Type and UID into the 32-bit address sent to the device, the inverse of
            /// SetDevAddr. With UID 0x1234 and Type 2: 0x1234 &lt;&lt; 8 = 0x123400, plus 90 gives
            /// 0x12345A.
            /// </summary>
            public uint GetDevAddr()
            {
                uint res = 0;
                // Types 0 to 3 add a code byte of 0x58 + Type (0x58–0x5B). Any larger Type sends
                // UID unchanged, with no code byte.
                if (Type <= 3)
                {
                    // Shifting a 32-bit UID left by 8 drops its top 8 bits, so only the low 24
                    // bits of UID reach the address.
                    res = (uint)(UID << 8);
                    res += (uint)(Type + 88);
                }
                else
                    res = UID;


                return res;
            }

            /// <summary>
            /// Splits a 32-bit address into a type code (low byte) and a UID (the rest). For
            /// example, 0x12345A gives Type 2 and UID 0x1234, the reverse of the GetDevAddr
            /// example.
            /// </summary>
            public void SetDevAddr(int data)
            {
                int type = 0;
                // Both 0x57 and 0x58 map to type 0, so GetDevAddr writes 0x57 back as 0x58. Any
                // unlisted low byte leaves type at its initial 0.
                switch (data & 0xff)
                {
                    case 0x57:
                        type = 0;
                        break;
                    case 0x58:
                        type = 0;
                        break;
                    case 0x59:
                        type = 1;
                        break;
                    case 0x5A:
                        type = 2;
                        break;
                    case 0x5B:
                        type = 3;
                        break;

                }
                Type = type;
                // The shift is on a signed int, so it is arithmetic. The high bits of the result
                // follow the address's top bit before the cast to uint.
                UID = (uint)(data >> 8);
            }

            /// <summary>
            /// CallerMemberName supplies the calling property's name, so setters call this with no
            /// argument.
            /// </summary>
            public void OnPropertyChanged([CallerMemberName] string prop = "")
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// State of one analog output, filled by Command_C3 from its 7-ID block and written back by
        /// WriteAOParams. Range selects the signal span used by SetAOSource, and 0 means the output
        /// is off.
        /// </summary>
        public class AnalogOutput : INotifyPropertyChanged
        {
            private int _id;
            private int _range;
            private int _error;
            private int _channel;
            private float _min;
            private float _max;
            private float _currentValue;
            private int _status;
            private bool _isEnabled;


            public int ID { get => _id; set { _id = value; OnPropertyChanged(); } }
            /// <summary>
            /// ID plus one, for display numbering from 1. It has no backing field and raises no
            /// notification of its own.
            /// </summary>
            public int ViewID { get => _id + 1; }
            /// <summary>
            /// Command_C3 sets IsEnabled to Range != 0 each time it decodes the range register.
            /// </summary>
            public int Range { get => _range; set { _range = value; OnPropertyChanged(); } }
            public int Error { get => _error; set { _error = value; OnPropertyChanged(); } }
            public int Channel { get => _channel; set { _channel = value; OnPropertyChanged(); } }
            public float Min { get => _min; set { _min = value; OnPropertyChanged(); } }
            public float Max { get => _max; set { _max = value; OnPropertyChanged(); } }
            public float CurrentValue { get => _currentValue; set { _currentValue = value; OnPropertyChanged(); } }
            public int Status { get => _status; set { _status = value; OnPropertyChanged(); } }
            /// <summary>
            /// WriteAOParams writes nothing for an output whose IsEnabled is false.
            /// </summary>
            public bool IsEnabled { get => _isEnabled; set { _isEnabled = value; OnPropertyChanged(); } }

            public AnalogOutput(int ID)
            {
                this.ID = ID;
            }

            public void OnPropertyChanged([CallerMemberName] string prop = "")
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The parameterless gateway constructor gives each output its own three RoutedCommand
            /// instances. This class only creates them.
            /// </summary>
            public RoutedCommand SetFixedSource { get; set; }
            public RoutedCommand SetSettetSource { get; set; }
            public RoutedCommand DisableFixedSource { get; set; }
        }

        /// <summary>
        /// Logical register numbers, not bus addresses. _regInfo maps each one to a start address
        /// and a size in registers. The blocks repeat at fixed strides: 7 IDs per analog output, 7
        /// per relay, and 16 per transmitter. Several methods compute an ID from a base plus index
        /// × stride and cast it back to this enum.
        /// </summary>
        private enum DeviceRegsId : ushort
        {
            REG_DEVICE_ID = 0x00,
            REG_VERSION_FW = 0x01,
            REG_VERSION_HW = 0x02,
            REG_FW_CRC = 0x03,
            REG_METROLOG_CRC = 0x04,
            REG_ERROR = 0x05,
            REG_SERIAL_NUMBER = 0x06,
            REG_IS_HAVE_ARCHIVE = 0x07,
            REG_MODBUS_ID = 0x08,
            REG_MODBUS_BAUD = 0x09,
            REG_MODBUS_PARITY = 0x0A,
            REG_MODBUS_STOP = 0x0B,
            REG_RTC = 0x0C,
            /// <summary>
            /// Output n's block starts at 0x0D + 7n. WriteAOParams starts its write at 0x0E + 7n,
            /// the ERROR entry, which skips RANGE.
            /// </summary>
            REG_AO0_RANGE = 0x0D,
            REG_AO0_ERROR = 0x0E,
            REG_AO0_TRANSMITTER_CH = 0x0F,
            REG_AO0_MIN = 0x10,
            REG_AO0_MAX = 0x11,
            REG_AO0_CURRENT = 0x12,
            REG_AO0_STATUS = 0x13,
            REG_AO1_RANGE = 0x14,
            REG_AO1_ERROR = 0x15,
            REG_AO1_TRANSMITTER_CH = 0x16,
            REG_AO1_MIN = 0x17,
            REG_AO1_MAX = 0x18,
            REG_AO1_CURRENT = 0x19,
            REG_AO1_STATUS = 0x1A,
            REG_AO2_RANGE = 0x1B,
            REG_AO2_ERROR = 0x1C,
            REG_AO2_TRANSMITTER_CH = 0x1D,
            REG_AO2_MIN = 0x1E,
            REG_AO2_MAX = 0x1F,
            REG_AO2_CURRENT = 0x20,
            REG_AO2_STATUS = 0x21,
            REG_AO3_RANGE = 0x22,
            REG_AO3_ERROR = 0x23,
            REG_AO3_TRANSMITTER_CH = 0x24,
            REG_AO3_MIN = 0x25,
            REG_AO3_MAX = 0x26,
            REG_AO3_CURRENT = 0x27,
            REG_AO3_STATUS = 0x28,
            /// <summary>
            /// The relay blocks start at 0x29 and 0x30. Each block's four-word threshold set is
            /// written by WriteRelayParams from TRIGGER onward.
            /// </summary>
            REG_RELAY0_TYPE = 0x29,
            REG_RELAY0_TRIGGER = 0x2A,
            REG_RELAY0_THRESHOLD_INITIAL = 0x2B,
            REG_RELAY0_THRESHOLD_MIN = 0x2C,
            REG_RELAY0_THRESHOLD_MAX = 0x2D,
            REG_RELAY0_THRESHOLD_HYST = 0x2E,
            REG_RELAY0_CURRENT_STATE = 0x2F,
            REG_RELAY1_TYPE = 0x30,
            REG_RELAY1_TRIGGER = 0x31,
            REG_RELAY1_THRESHOLD_INITIAL = 0x32,
            REG_RELAY1_THRESHOLD_MIN = 0x33,
            REG_RELAY1_THRESHOLD_MAX = 0x34,
            REG_RELAY1_THRESHOLD_HYST = 0x35,
            REG_RELAY1_CURRENT_STATE = 0x36,
            /// <summary>
            /// These five single-register LoRa settings are contiguous, which lets ReadMainParams
            /// read them with one request and WriteMainParams write them with one request.
            /// </summary>
            REG_LORA_BAND = 0x37,
            REG_LORA_DR = 0x38,
            REG_LORA_TXPOWER = 0x39,
            REG_LORA_P2P_FREQ = 0x3A,
            REG_LORA_CONFIRM = 0x3B,
            /// <summary>
            /// Transmitter n's block starts at 0x3C + 16n, so slot 15 starts at 0x12C. DEVADDR + 10
            /// is MEASURE_PERIOD, which WriteChanelsParams uses to reach the three period entries.
            /// </summary>
            REG_TRANSMITTER0_DEVADDR = 0x3C,
            REG_TRANSMITTER0_TIMESTAMP = 0x3D,
            REG_TRANSMITTER0_BATTERY = 0x3E,
            REG_TRANSMITTER0_STATUS = 0x3F,
            REG_TRANSMITTER0_CURRENT = 0x40,
            REG_TRANSMITTER0_PERCENT = 0x41,
            REG_TRANSMITTER0_VALUE_TYPE = 0x42,
            REG_TRANSMITTER0_VALUE = 0x43,
            REG_TRANSMITTER0_MIN = 0x44,
            REG_TRANSMITTER0_MAX = 0x45,
            REG_TRANSMITTER0_MEASURE_PERIOD = 0x46,
            REG_TRANSMITTER0_SEND_PERIOD = 0x47,
            REG_TRANSMITTER0_TIME_OUT_MINS = 0x48,
            REG_TRANSMITTER0_RSSI = 0x49,
            REG_TRANSMITTER0_SNR = 0x4A,
            REG_TRANSMITTER0_SELF_STATE = 0x4B,
            REG_TRANSMITTER1_DEVADDR = 0x4C,
            REG_TRANSMITTER1_TIMESTAMP = 0x4D,
            REG_TRANSMITTER1_BATTERY = 0x4E,
            REG_TRANSMITTER1_STATUS = 0x4F,
            REG_TRANSMITTER1_CURRENT = 0x50,
            REG_TRANSMITTER1_PERCENT = 0x51,
            REG_TRANSMITTER1_VALUE_TYPE = 0x52,
            REG_TRANSMITTER1_VALUE = 0x53,
            REG_TRANSMITTER1_MIN = 0x54,
            REG_TRANSMITTER1_MAX = 0x55,
            REG_TRANSMITTER1_MEASURE_PERIOD = 0x56,
            REG_TRANSMITTER1_SEND_PERIOD = 0x57,
            REG_TRANSMITTER1_TIME_OUT_MINS = 0x58,
            REG_TRANSMITTER1_RSSI = 0x59,
            REG_TRANSMITTER1_SNR = 0x5A,
            REG_TRANSMITTER1_SELF_STATE = 0x5B,
            REG_TRANSMITTER2_DEVADDR = 0x5C,
            REG_TRANSMITTER2_TIMESTAMP = 0x5D,
            REG_TRANSMITTER2_BATTERY = 0x5E,
            REG_TRANSMITTER2_STATUS = 0x5F,
            REG_TRANSMITTER2_CURRENT = 0x60,
            REG_TRANSMITTER2_PERCENT = 0x61,
            REG_TRANSMITTER2_VALUE_TYPE = 0x62,
            REG_TRANSMITTER2_VALUE = 0x63,
            REG_TRANSMITTER2_MIN = 0x64,
            REG_TRANSMITTER2_MAX = 0x65,
            REG_TRANSMITTER2_MEASURE_PERIOD = 0x66,
            REG_TRANSMITTER2_SEND_PERIOD = 0x67,
            REG_TRANSMITTER2_TIME_OUT_MINS = 0x68,
            REG_TRANSMITTER2_RSSI = 0x69,
            REG_TRANSMITTER2_SNR = 0x6A,
            REG_TRANSMITTER2_SELF_STATE = 0x6B,
            REG_TRANSMITTER3_DEVADDR = 0x6C,
            REG_TRANSMITTER3_TIMESTAMP = 0x6D,
            REG_TRANSMITTER3_BATTERY = 0x6E,
            REG_TRANSMITTER3_STATUS = 0x6F,
            REG_TRANSMITTER3_CURRENT = 0x70,
            REG_TRANSMITTER3_PERCENT = 0x71,
            REG_TRANSMITTER3_VALUE_TYPE = 0x72,
            REG_TRANSMITTER3_VALUE = 0x73,
            REG_TRANSMITTER3_MIN = 0x74,
            REG_TRANSMITTER3_MAX = 0x75,
            REG_TRANSMITTER3_MEASURE_PERIOD = 0x76,
            REG_TRANSMITTER3_SEND_PERIOD = 0x77,
            REG_TRANSMITTER3_TIME_OUT_MINS = 0x78,
            REG_TRANSMITTER3_RSSI = 0x79,
            REG_TRANSMITTER3_SNR = 0x7A,
            REG_TRANSMITTER3_SELF_STATE = 0x7B,
            REG_TRANSMITTER4_DEVADDR = 0x7C,
            REG_TRANSMITTER4_TIMESTAMP = 0x7D,
            REG_TRANSMITTER4_BATTERY = 0x7E,
            REG_TRANSMITTER4_STATUS = 0x7F,
            REG_TRANSMITTER4_CURRENT = 0x80,
            REG_TRANSMITTER4_PERCENT = 0x81,
            REG_TRANSMITTER4_VALUE_TYPE = 0x82,
            REG_TRANSMITTER4_VALUE = 0x83,
            REG_TRANSMITTER4_MIN = 0x84,
            REG_TRANSMITTER4_MAX = 0x85,
            REG_TRANSMITTER4_MEASURE_PERIOD = 0x86,
            REG_TRANSMITTER4_SEND_PERIOD = 0x87,
            REG_TRANSMITTER4_TIME_OUT_MINS = 0x88,
            REG_TRANSMITTER4_RSSI = 0x89,
            REG_TRANSMITTER4_SNR = 0x8A,
            REG_TRANSMITTER4_SELF_STATE = 0x8B,
            REG_TRANSMITTER5_DEVADDR = 0x8C,
            REG_TRANSMITTER5_TIMESTAMP = 0x8D,
            REG_TRANSMITTER5_BATTERY = 0x8E,
            REG_TRANSMITTER5_STATUS = 0x8F,
            REG_TRANSMITTER5_CURRENT = 0x90,
            REG_TRANSMITTER5_PERCENT = 0x91,
            REG_TRANSMITTER5_VALUE_TYPE = 0x92,
            REG_TRANSMITTER5_VALUE = 0x93,
            REG_TRANSMITTER5_MIN = 0x94,
            REG_TRANSMITTER5_MAX = 0x95,
            REG_TRANSMITTER5_MEASURE_PERIOD = 0x96,
            REG_TRANSMITTER5_SEND_PERIOD = 0x97,
            REG_TRANSMITTER5_TIME_OUT_MINS = 0x98,
            REG_TRANSMITTER5_RSSI = 0x99,
            REG_TRANSMITTER5_SNR = 0x9A,
            REG_TRANSMITTER5_SELF_STATE = 0x9B,
            REG_TRANSMITTER6_DEVADDR = 0x9C,
            REG_TRANSMITTER6_TIMESTAMP = 0x9D,
            REG_TRANSMITTER6_BATTERY = 0x9E,
            REG_TRANSMITTER6_STATUS = 0x9F,
            REG_TRANSMITTER6_CURRENT = 0xA0,
            REG_TRANSMITTER6_PERCENT = 0xA1,
            REG_TRANSMITTER6_VALUE_TYPE = 0xA2,
            REG_TRANSMITTER6_VALUE = 0xA3,
            REG_TRANSMITTER6_MIN = 0xA4,
            REG_TRANSMITTER6_MAX = 0xA5,
            REG_TRANSMITTER6_MEASURE_PERIOD = 0xA6,
            REG_TRANSMITTER6_SEND_PERIOD = 0xA7,
            REG_TRANSMITTER6_TIME_OUT_MINS = 0xA8,
            REG_TRANSMITTER6_RSSI = 0xA9,
            REG_TRANSMITTER6_SNR = 0xAA,
            REG_TRANSMITTER6_SELF_STATE = 0xAB,
            REG_TRANSMITTER7_DEVADDR = 0xAC,
            REG_TRANSMITTER7_TIMESTAMP = 0xAD,
            REG_TRANSMITTER7_BATTERY = 0xAE,
            REG_TRANSMITTER7_STATUS = 0xAF,
            REG_TRANSMITTER7_CURRENT = 0xB0,
            REG_TRANSMITTER7_PERCENT = 0xB1,
            REG_TRANSMITTER7_VALUE_TYPE = 0xB2,
            REG_TRANSMITTER7_VALUE = 0xB3,
            REG_TRANSMITTER7_MIN = 0xB4,
            REG_TRANSMITTER7_MAX = 0xB5,
            REG_TRANSMITTER7_MEASURE_PERIOD = 0xB6,
            REG_TRANSMITTER7_SEND_PERIOD = 0xB7,
            REG_TRANSMITTER7_TIME_OUT_MINS = 0xB8,
            REG_TRANSMITTER7_RSSI = 0xB9,
            REG_TRANSMITTER7_SNR = 0xBA,
            REG_TRANSMITTER7_SELF_STATE = 0xBB,
            REG_TRANSMITTER8_DEVADDR = 0xBC,
            REG_TRANSMITTER8_TIMESTAMP = 0xBD,
            REG_TRANSMITTER8_BATTERY = 0xBE,
            REG_TRANSMITTER8_STATUS = 0xBF,
            REG_TRANSMITTER8_CURRENT = 0xC0,
            REG_TRANSMITTER8_PERCENT = 0xC1,
            REG_TRANSMITTER8_VALUE_TYPE = 0xC2,
            REG_TRANSMITTER8_VALUE = 0xC3,
            REG_TRANSMITTER8_MIN = 0xC4,
            REG_TRANSMITTER8_MAX = 0xC5,
            REG_TRANSMITTER8_MEASURE_PERIOD = 0xC6,
            REG_TRANSMITTER8_SEND_PERIOD = 0xC7,
            REG_TRANSMITTER8_TIME_OUT_MINS = 0xC8,
            REG_TRANSMITTER8_RSSI = 0xC9,
            REG_TRANSMITTER8_SNR = 0xCA,
            REG_TRANSMITTER8_SELF_STATE = 0xCB,
            REG_TRANSMITTER9_DEVADDR = 0xCC,
            REG_TRANSMITTER9_TIMESTAMP = 0xCD,
            REG_TRANSMITTER9_BATTERY = 0xCE,
            REG_TRANSMITTER9_STATUS = 0xCF,
            REG_TRANSMITTER9_CURRENT = 0xD0,
            REG_TRANSMITTER9_PERCENT = 0xD1,
            REG_TRANSMITTER9_VALUE_TYPE = 0xD2,
            REG_TRANSMITTER9_VALUE = 0xD3,
            REG_TRANSMITTER9_MIN = 0xD4,
            REG_TRANSMITTER9_MAX = 0xD5,
            REG_TRANSMITTER9_MEASURE_PERIOD = 0xD6,
            REG_TRANSMITTER9_SEND_PERIOD = 0xD7,
            REG_TRANSMITTER9_TIME_OUT_MINS = 0xD8,
            REG_TRANSMITTER9_RSSI = 0xD9,
            REG_TRANSMITTER9_SNR = 0xDA,
            REG_TRANSMITTER9_SELF_STATE = 0xDB,
            REG_TRANSMITTER10_DEVADDR = 0xDC,
            REG_TRANSMITTER10_TIMESTAMP = 0xDD,
            REG_TRANSMITTER10_BATTERY = 0xDE,
            REG_TRANSMITTER10_STATUS = 0xDF,
            REG_TRANSMITTER10_CURRENT = 0xE0,
            REG_TRANSMITTER10_PERCENT = 0xE1,
            REG_TRANSMITTER10_VALUE_TYPE = 0xE2,
            REG_TRANSMITTER10_VALUE = 0xE3,
            REG_TRANSMITTER10_MIN = 0xE4,
            REG_TRANSMITTER10_MAX = 0xE5,
            REG_TRANSMITTER10_MEASURE_PERIOD = 0xE6,
            REG_TRANSMITTER10_SEND_PERIOD = 0xE7,
            REG_TRANSMITTER10_TIME_OUT_MINS = 0xE8,
            REG_TRANSMITTER10_RSSI = 0xE9,
            REG_TRANSMITTER10_SNR = 0xEA,
            REG_TRANSMITTER10_SELF_STATE = 0xEB,
            REG_TRANSMITTER11_DEVADDR = 0xEC,
            REG_TRANSMITTER11_TIMESTAMP = 0xED,
            REG_TRANSMITTER11_BATTERY = 0xEE,
            REG_TRANSMITTER11_STATUS = 0xEF,
            REG_TRANSMITTER11_CURRENT = 0xF0,
            REG_TRANSMITTER11_PERCENT = 0xF1,
            REG_TRANSMITTER11_VALUE_TYPE = 0xF2,
            REG_TRANSMITTER11_VALUE = 0xF3,
            REG_TRANSMITTER11_MIN = 0xF4,
            REG_TRANSMITTER11_MAX = 0xF5,
            REG_TRANSMITTER11_MEASURE_PERIOD = 0xF6,
            REG_TRANSMITTER11_SEND_PERIOD = 0xF7,
            REG_TRANSMITTER11_TIME_OUT_MINS = 0xF8,
            REG_TRANSMITTER11_RSSI = 0xF9,
            REG_TRANSMITTER11_SNR = 0xFA,
            REG_TRANSMITTER11_SELF_STATE = 0xFB,
            REG_TRANSMITTER12_DEVADDR = 0xFC,
            REG_TRANSMITTER12_TIMESTAMP = 0xFD,
            REG_TRANSMITTER12_BATTERY = 0xFE,
            REG_TRANSMITTER12_STATUS = 0xFF,
            REG_TRANSMITTER12_CURRENT = 0x100,
            REG_TRANSMITTER12_PERCENT = 0x101,
            REG_TRANSMITTER12_VALUE_TYPE = 0x102,
            REG_TRANSMITTER12_VALUE = 0x103,
            REG_TRANSMITTER12_MIN = 0x104,
            REG_TRANSMITTER12_MAX = 0x105,
            REG_TRANSMITTER12_MEASURE_PERIOD = 0x106,
            REG_TRANSMITTER12_SEND_PERIOD = 0x107,
            REG_TRANSMITTER12_TIME_OUT_MINS = 0x108,
            REG_TRANSMITTER12_RSSI = 0x109,
            REG_TRANSMITTER12_SNR = 0x10A,
            REG_TRANSMITTER12_SELF_STATE = 0x10B,
            REG_TRANSMITTER13_DEVADDR = 0x10C,
            REG_TRANSMITTER13_TIMESTAMP = 0x10D,
            REG_TRANSMITTER13_BATTERY = 0x10E,
            REG_TRANSMITTER13_STATUS = 0x10F,
            REG_TRANSMITTER13_CURRENT = 0x110,
            REG_TRANSMITTER13_PERCENT = 0x111,
            REG_TRANSMITTER13_VALUE_TYPE = 0x112,
            REG_TRANSMITTER13_VALUE = 0x113,
            REG_TRANSMITTER13_MIN = 0x114,
            REG_TRANSMITTER13_MAX = 0x115,
            REG_TRANSMITTER13_MEASURE_PERIOD = 0x116,
            REG_TRANSMITTER13_SEND_PERIOD = 0x117,
            REG_TRANSMITTER13_TIME_OUT_MINS = 0x118,
            REG_TRANSMITTER13_RSSI = 0x119,
            REG_TRANSMITTER13_SNR = 0x11A,
            REG_TRANSMITTER13_SELF_STATE = 0x11B,
            REG_TRANSMITTER14_DEVADDR = 0x11C,
            REG_TRANSMITTER14_TIMESTAMP = 0x11D,
            REG_TRANSMITTER14_BATTERY = 0x11E,
            REG_TRANSMITTER14_STATUS = 0x11F,
            REG_TRANSMITTER14_CURRENT = 0x120,
            REG_TRANSMITTER14_PERCENT = 0x121,
            REG_TRANSMITTER14_VALUE_TYPE = 0x122,
            REG_TRANSMITTER14_VALUE = 0x123,
            REG_TRANSMITTER14_MIN = 0x124,
            REG_TRANSMITTER14_MAX = 0x125,
            REG_TRANSMITTER14_MEASURE_PERIOD = 0x126,
            REG_TRANSMITTER14_SEND_PERIOD = 0x127,
            REG_TRANSMITTER14_TIME_OUT_MINS = 0x128,
            REG_TRANSMITTER14_RSSI = 0x129,
            REG_TRANSMITTER14_SNR = 0x12A,
            REG_TRANSMITTER14_SELF_STATE = 0x12B,
            REG_TRANSMITTER15_DEVADDR = 0x12C,
            REG_TRANSMITTER15_TIMESTAMP = 0x12D,
            REG_TRANSMITTER15_BATTERY = 0x12E,
            REG_TRANSMITTER15_STATUS = 0x12F,
            REG_TRANSMITTER15_CURRENT = 0x130,
            REG_TRANSMITTER15_PERCENT = 0x131,
            REG_TRANSMITTER15_VALUE_TYPE = 0x132,
            REG_TRANSMITTER15_VALUE = 0x133,
            REG_TRANSMITTER15_MIN = 0x134,
            REG_TRANSMITTER15_MAX = 0x135,
            REG_TRANSMITTER15_MEASURE_PERIOD = 0x136,
            REG_TRANSMITTER15_SEND_PERIOD = 0x137,
            REG_TRANSMITTER15_TIME_OUT_MINS = 0x138,
            REG_TRANSMITTER15_RSSI = 0x139,
            REG_TRANSMITTER15_SNR = 0x13A,
            REG_TRANSMITTER15_SELF_STATE = 0x13B,
            /// <summary>
            /// The value (two registers) and the type (one register) sit next to each other at
            /// 0x1D4 and 0x1D6. Every action method writes all three words in one request, value
            /// words first and the ActionType code last.
            /// </summary>
            REG_ACTION_VALUE = 0x13C,
            REG_ACTION_TYPE = 0x13D,
            REG_FACTORY = 0x13E,
            REG_IS_VERIFY_MODE = 0x13F,
            /// <summary>
            /// Command_C3 has no case for the calibration IDs, so a reply covering them is stepped
            /// over without changing any property.
            /// </summary>
            REG_CALIB_AO0_DAC0 = 0x140,
            REG_CALIB_AO0_DAC1 = 0x141,
            REG_CALIB_AO0_DAC2 = 0x142,
            REG_CALIB_AO0_DAC3 = 0x143,
            REG_CALIB_AO0_DAC4 = 0x144,
            REG_CALIB_AO1_DAC0 = 0x145,
            REG_CALIB_AO1_DAC1 = 0x146,
            REG_CALIB_AO1_DAC2 = 0x147,
            REG_CALIB_AO1_DAC3 = 0x148,
            REG_CALIB_AO1_DAC4 = 0x149,
            REG_CALIB_AO2_DAC0 = 0x14A,
            REG_CALIB_AO2_DAC1 = 0x14B,
            REG_CALIB_AO2_DAC2 = 0x14C,
            REG_CALIB_AO2_DAC3 = 0x14D,
            REG_CALIB_AO2_DAC4 = 0x14E,
            REG_CALIB_AO3_DAC0 = 0x14F,
            REG_CALIB_AO3_DAC1 = 0x150,
            REG_CALIB_AO3_DAC2 = 0x151,
            REG_CALIB_AO3_DAC3 = 0x152,
            REG_CALIB_AO3_DAC4 = 0x153,
        }

        /// <summary>
        /// Archive state shared between StartReadingArchive, Command_C66 and ArchiveParse.
        /// </summary>
        protected bool _isArchiveReading = false;
        /// <summary>
        /// Lock object registered with the WPF binding system for ArchiveRecords by the
        /// parameterless constructor.
        /// </summary>
        private object lockArchiveRecords = new object();
        protected ObservableCollection<ArchiveRecord> _archiveRecords = new ObservableCollection<ArchiveRecord>();
        /// <summary>
        /// 0x400000 bytes hold 16384 blocks of 256 bytes. Command_C66 stops the chain at block
        /// 0x4000 − 1 so that writes stay inside this buffer.
        /// </summary>
        protected byte[] _archive = new byte[0x400000];
        /// <summary>
        /// One more than the index of the last block stored. ArchiveParse scans that many × 256
        /// bytes and then resets the count to 0.
        /// </summary>
        protected int _totalReadedArchiveBlocks = 0;
        /// <summary>
        /// StartReadingArchive clears this collection, and ArchiveParse swaps in a newly built one
        /// sorted by time.
        /// </summary>
        public ObservableCollection<ArchiveRecord> ArchiveRecords   //для списка записей архива
        {
            get => _archiveRecords;
            protected set => _archiveRecords = value;
        }

        /// <summary>
        /// StartReadingArchive sets this to true. StopReadingArchive, or Command_C66 at the end of
        /// the archive, sets it back to false. Command_C66 drops blocks while it is false.
        /// </summary>
        public bool IsArchiveReading
        {
            get => _isArchiveReading;
            protected set
            {
                _isArchiveReading = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every block stored, so reading progress can be bound.
        /// </summary>
        public int TotalReadedArchiveBlocks
        {
            get => _totalReadedArchiveBlocks;
            protected set
            {
                _totalReadedArchiveBlocks = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Command_C3 indexes Transmitters[0] to [15] directly, so all sixteen slots must exist.
        /// Only the parameterless constructor creates them.
        /// </summary>
        private ObservableCollection<Transmitter> _transmitters = new ObservableCollection<Transmitter>();
        public ObservableCollection<Transmitter> Transmitters { get => _transmitters; set { _transmitters = value; OnPropertyChanged(); } }

        /// <summary>
        /// Command_C3 and the AO methods index AnalogOutputs[0] to [3] directly. Only the
        /// parameterless constructor creates the four entries.
        /// </summary>
        private ObservableCollection<AnalogOutput> _analogOutputs = new ObservableCollection<AnalogOutput>();
        public ObservableCollection<AnalogOutput> AnalogOutputs { get => _analogOutputs; set { _analogOutputs = value; OnPropertyChanged(); } }

        /// <summary>
        /// Null until ReportServerID is set. ReadReg, ReadRegs, WriteRegs, the block reads and
        /// Command_C3 all dereference it.
        /// </summary>
        private List<RegInfo> _regInfo;

        /// <summary>
        /// Each entry is (ID, start address, size in registers). Each address equals the previous
        /// address plus the previous size, so the map has no gaps. List position equals ID for
        /// entries 0 to 315, which is what _regInfo[n] indexing and ReadRegs depend on. From 316
        /// the list follows address order: ID 319 at 0x1D3 comes before IDs 316–318, and ID 316
        /// (the action value) sits at 0x1D4, directly before the action type at 0x1D6.
        /// </summary>
        private List<RegInfo> _regInfo1_0 = new List<RegInfo>() {
                new RegInfo(0, 0x0000, 2),
                new RegInfo(1, 0x0002, 1),
                new RegInfo(2, 0x0003, 1),
                new RegInfo(3, 0x0004, 2),
                new RegInfo(4, 0x0006, 2),
                new RegInfo(5, 0x0008, 1),
                new RegInfo(6, 0x0009, 2),
                new RegInfo(7, 0x000B, 1),
                new RegInfo(8, 0x000C, 1),
                new RegInfo(9, 0x000D, 1),
                new RegInfo(10, 0x000E, 1),
                new RegInfo(11, 0x000F, 1),
                new RegInfo(12, 0x0010, 2),
                new RegInfo(13, 0x0012, 1),
                new RegInfo(14, 0x0013, 1),
                new RegInfo(15, 0x0014, 1),
                new RegInfo(16, 0x0015, 2),
                new RegInfo(17, 0x0017, 2),
                new RegInfo(18, 0x0019, 2),
                new RegInfo(19, 0x001B, 1),
                new RegInfo(20, 0x001C, 1),
                new RegInfo(21, 0x001D, 1),
                new RegInfo(22, 0x001E, 1),
                new RegInfo(23, 0x001F, 2),
                new RegInfo(24, 0x0021, 2),
                new RegInfo(25, 0x0023, 2),
                new RegInfo(26, 0x0025, 1),
                new RegInfo(27, 0x0026, 1),
                new RegInfo(28, 0x0027, 1),
                new RegInfo(29, 0x0028, 1),
                new RegInfo(30, 0x0029, 2),
                new RegInfo(31, 0x002B, 2),
                new RegInfo(32, 0x002D, 2),
                new RegInfo(33, 0x002F, 1),
                new RegInfo(34, 0x0030, 1),
                new RegInfo(35, 0x0031, 1),
                new RegInfo(36, 0x0032, 1),
                new RegInfo(37, 0x0033, 2),
                new RegInfo(38, 0x0035, 2),
                new RegInfo(39, 0x0037, 2),
                new RegInfo(40, 0x0039, 1),
                new RegInfo(41, 0x003A, 1),
                new RegInfo(42, 0x003B, 1),
                new RegInfo(43, 0x003C, 1),
                new RegInfo(44, 0x003D, 2),
                new RegInfo(45, 0x003F, 2),
                new RegInfo(46, 0x0041, 2),
                new RegInfo(47, 0x0043, 1),
                new RegInfo(48, 0x0044, 1),
                new RegInfo(49, 0x0045, 1),
                new RegInfo(50, 0x0046, 1),
                new RegInfo(51, 0x0047, 2),
                new RegInfo(52, 0x0049, 2),
                new RegInfo(53, 0x004B, 2),
                new RegInfo(54, 0x004D, 1),
                new RegInfo(55, 0x004E, 1),
                new RegInfo(56, 0x004F, 1),
                new RegInfo(57, 0x0050, 1),
                new RegInfo(58, 0x0051, 1),
                new RegInfo(59, 0x0052, 1),
                new RegInfo(60, 0x0053, 2),
                new RegInfo(61, 0x0055, 2),
                new RegInfo(62, 0x0057, 2),
                new RegInfo(63, 0x0059, 1),
                new RegInfo(64, 0x005A, 2),
                new RegInfo(65, 0x005C, 2),
                new RegInfo(66, 0x005E, 1),
                new RegInfo(67, 0x005F, 2),
                new RegInfo(68, 0x0061, 2),
                new RegInfo(69, 0x0063, 2),
                new RegInfo(70, 0x0065, 1),
                new RegInfo(71, 0x0066, 1),
                new RegInfo(72, 0x0067, 1),
                new RegInfo(73, 0x0068, 1),
                new RegInfo(74, 0x0069, 1),
                new RegInfo(75, 0x006A, 1),
                new RegInfo(76, 0x006B, 2),
                new RegInfo(77, 0x006D, 2),
                new RegInfo(78, 0x006F, 2),
                new RegInfo(79, 0x0071, 1),
                new RegInfo(80, 0x0072, 2),
                new RegInfo(81, 0x0074, 2),
                new RegInfo(82, 0x0076, 1),
                new RegInfo(83, 0x0077, 2),
                new RegInfo(84, 0x0079, 2),
                new RegInfo(85, 0x007B, 2),
                new RegInfo(86, 0x007D, 1),
                new RegInfo(87, 0x007E, 1),
                new RegInfo(88, 0x007F, 1),
                new RegInfo(89, 0x0080, 1),
                new RegInfo(90, 0x0081, 1),
                new RegInfo(91, 0x0082, 1),
                new RegInfo(92, 0x0083, 2),
                new RegInfo(93, 0x0085, 2),
                new RegInfo(94, 0x0087, 2),
                new RegInfo(95, 0x0089, 1),
                new RegInfo(96, 0x008A, 2),
                new RegInfo(97, 0x008C, 2),
                new RegInfo(98, 0x008E, 1),
                new RegInfo(99, 0x008F, 2),
                new RegInfo(100, 0x0091, 2),
                new RegInfo(101, 0x0093, 2),
                new RegInfo(102, 0x0095, 1),
                new RegInfo(103, 0x0096, 1),
                new RegInfo(104, 0x0097, 1),
                new RegInfo(105, 0x0098, 1),
                new RegInfo(106, 0x0099, 1),
                new RegInfo(107, 0x009A, 1),
                new RegInfo(108, 0x009B, 2),
                new RegInfo(109, 0x009D, 2),
                new RegInfo(110, 0x009F, 2),
                new RegInfo(111, 0x00A1, 1),
                new RegInfo(112, 0x00A2, 2),
                new RegInfo(113, 0x00A4, 2),
                new RegInfo(114, 0x00A6, 1),
                new RegInfo(115, 0x00A7, 2),
                new RegInfo(116, 0x00A9, 2),
                new RegInfo(117, 0x00AB, 2),
                new RegInfo(118, 0x00AD, 1),
                new RegInfo(119, 0x00AE, 1),
                new RegInfo(120, 0x00AF, 1),
                new RegInfo(121, 0x00B0, 1),
                new RegInfo(122, 0x00B1, 1),
                new RegInfo(123, 0x00B2, 1),
                new RegInfo(124, 0x00B3, 2),
                new RegInfo(125, 0x00B5, 2),
                new RegInfo(126, 0x00B7, 2),
                new RegInfo(127, 0x00B9, 1),
                new RegInfo(128, 0x00BA, 2),
                new RegInfo(129, 0x00BC, 2),
                new RegInfo(130, 0x00BE, 1),
                new RegInfo(131, 0x00BF, 2),
                new RegInfo(132, 0x00C1, 2),
                new RegInfo(133, 0x00C3, 2),
                new RegInfo(134, 0x00C5, 1),
                new RegInfo(135, 0x00C6, 1),
                new RegInfo(136, 0x00C7, 1),
                new RegInfo(137, 0x00C8, 1),
                new RegInfo(138, 0x00C9, 1),
                new RegInfo(139, 0x00CA, 1),
                new RegInfo(140, 0x00CB, 2),
                new RegInfo(141, 0x00CD, 2),
                new RegInfo(142, 0x00CF, 2),
                new RegInfo(143, 0x00D1, 1),
                new RegInfo(144, 0x00D2, 2),
                new RegInfo(145, 0x00D4, 2),
                new RegInfo(146, 0x00D6, 1),
                new RegInfo(147, 0x00D7, 2),
                new RegInfo(148, 0x00D9, 2),
                new RegInfo(149, 0x00DB, 2),
                new RegInfo(150, 0x00DD, 1),
                new RegInfo(151, 0x00DE, 1),
                new RegInfo(152, 0x00DF, 1),
                new RegInfo(153, 0x00E0, 1),
                new RegInfo(154, 0x00E1, 1),
                new RegInfo(155, 0x00E2, 1),
                new RegInfo(156, 0x00E3, 2),
                new RegInfo(157, 0x00E5, 2),
                new RegInfo(158, 0x00E7, 2),
                new RegInfo(159, 0x00E9, 1),
                new RegInfo(160, 0x00EA, 2),
                new RegInfo(161, 0x00EC, 2),
                new RegInfo(162, 0x00EE, 1),
                new RegInfo(163, 0x00EF, 2),
                new RegInfo(164, 0x00F1, 2),
                new RegInfo(165, 0x00F3, 2),
                new RegInfo(166, 0x00F5, 1),
                new RegInfo(167, 0x00F6, 1),
                new RegInfo(168, 0x00F7, 1),
                new RegInfo(169, 0x00F8, 1),
                new RegInfo(170, 0x00F9, 1),
                new RegInfo(171, 0x00FA, 1),
                new RegInfo(172, 0x00FB, 2),
                new RegInfo(173, 0x00FD, 2),
                new RegInfo(174, 0x00FF, 2),
                new RegInfo(175, 0x0101, 1),
                new RegInfo(176, 0x0102, 2),
                new RegInfo(177, 0x0104, 2),
                new RegInfo(178, 0x0106, 1),
                new RegInfo(179, 0x0107, 2),
                new RegInfo(180, 0x0109, 2),
                new RegInfo(181, 0x010B, 2),
                new RegInfo(182, 0x010D, 1),
                new RegInfo(183, 0x010E, 1),
                new RegInfo(184, 0x010F, 1),
                new RegInfo(185, 0x0110, 1),
                new RegInfo(186, 0x0111, 1),
                new RegInfo(187, 0x0112, 1),
                new RegInfo(188, 0x0113, 2),
                new RegInfo(189, 0x0115, 2),
                new RegInfo(190, 0x0117, 2),
                new RegInfo(191, 0x0119, 1),
                new RegInfo(192, 0x011A, 2),
                new RegInfo(193, 0x011C, 2),
                new RegInfo(194, 0x011E, 1),
                new RegInfo(195, 0x011F, 2),
                new RegInfo(196, 0x0121, 2),
                new RegInfo(197, 0x0123, 2),
                new RegInfo(198, 0x0125, 1),
                new RegInfo(199, 0x0126, 1),
                new RegInfo(200, 0x0127, 1),
                new RegInfo(201, 0x0128, 1),
                new RegInfo(202, 0x0129, 1),
                new RegInfo(203, 0x012A, 1),
                new RegInfo(204, 0x012B, 2),
                new RegInfo(205, 0x012D, 2),
                new RegInfo(206, 0x012F, 2),
                new RegInfo(207, 0x0131, 1),
                new RegInfo(208, 0x0132, 2),
                new RegInfo(209, 0x0134, 2),
                new RegInfo(210, 0x0136, 1),
                new RegInfo(211, 0x0137, 2),
                new RegInfo(212, 0x0139, 2),
                new RegInfo(213, 0x013B, 2),
                new RegInfo(214, 0x013D, 1),
                new RegInfo(215, 0x013E, 1),
                new RegInfo(216, 0x013F, 1),
                new RegInfo(217, 0x0140, 1),
                new RegInfo(218, 0x0141, 1),
                new RegInfo(219, 0x0142, 1),
                new RegInfo(220, 0x0143, 2),
                new RegInfo(221, 0x0145, 2),
                new RegInfo(222, 0x0147, 2),
                new RegInfo(223, 0x0149, 1),
                new RegInfo(224, 0x014A, 2),
                new RegInfo(225, 0x014C, 2),
                new RegInfo(226, 0x014E, 1),
                new RegInfo(227, 0x014F, 2),
                new RegInfo(228, 0x0151, 2),
                new RegInfo(229, 0x0153, 2),
                new RegInfo(230, 0x0155, 1),
                new RegInfo(231, 0x0156, 1),
                new RegInfo(232, 0x0157, 1),
                new RegInfo(233, 0x0158, 1),
                new RegInfo(234, 0x0159, 1),
                new RegInfo(235, 0x015A, 1),
                new RegInfo(236, 0x015B, 2),
                new RegInfo(237, 0x015D, 2),
                new RegInfo(238, 0x015F, 2),
                new RegInfo(239, 0x0161, 1),
                new RegInfo(240, 0x0162, 2),
                new RegInfo(241, 0x0164, 2),
                new RegInfo(242, 0x0166, 1),
                new RegInfo(243, 0x0167, 2),
                new RegInfo(244, 0x0169, 2),
                new RegInfo(245, 0x016B, 2),
                new RegInfo(246, 0x016D, 1),
                new RegInfo(247, 0x016E, 1),
                new RegInfo(248, 0x016F, 1),
                new RegInfo(249, 0x0170, 1),
                new RegInfo(250, 0x0171, 1),
                new RegInfo(251, 0x0172, 1),
                new RegInfo(252, 0x0173, 2),
                new RegInfo(253, 0x0175, 2),
                new RegInfo(254, 0x0177, 2),
                new RegInfo(255, 0x0179, 1),
                new RegInfo(256, 0x017A, 2),
                new RegInfo(257, 0x017C, 2),
                new RegInfo(258, 0x017E, 1),
                new RegInfo(259, 0x017F, 2),
                new RegInfo(260, 0x0181, 2),
                new RegInfo(261, 0x0183, 2),
                new RegInfo(262, 0x0185, 1),
                new RegInfo(263, 0x0186, 1),
                new RegInfo(264, 0x0187, 1),
                new RegInfo(265, 0x0188, 1),
                new RegInfo(266, 0x0189, 1),
                new RegInfo(267, 0x018A, 1),
                new RegInfo(268, 0x018B, 2),
                new RegInfo(269, 0x018D, 2),
                new RegInfo(270, 0x018F, 2),
                new RegInfo(271, 0x0191, 1),
                new RegInfo(272, 0x0192, 2),
                new RegInfo(273, 0x0194, 2),
                new RegInfo(274, 0x0196, 1),
                new RegInfo(275, 0x0197, 2),
                new RegInfo(276, 0x0199, 2),
                new RegInfo(277, 0x019B, 2),
                new RegInfo(278, 0x019D, 1),
                new RegInfo(279, 0x019E, 1),
                new RegInfo(280, 0x019F, 1),
                new RegInfo(281, 0x01A0, 1),
                new RegInfo(282, 0x01A1, 1),
                new RegInfo(283, 0x01A2, 1),
                new RegInfo(284, 0x01A3, 2),
                new RegInfo(285, 0x01A5, 2),
                new RegInfo(286, 0x01A7, 2),
                new RegInfo(287, 0x01A9, 1),
                new RegInfo(288, 0x01AA, 2),
                new RegInfo(289, 0x01AC, 2),
                new RegInfo(290, 0x01AE, 1),
                new RegInfo(291, 0x01AF, 2),
                new RegInfo(292, 0x01B1, 2),
                new RegInfo(293, 0x01B3, 2),
                new RegInfo(294, 0x01B5, 1),
                new RegInfo(295, 0x01B6, 1),
                new RegInfo(296, 0x01B7, 1),
                new RegInfo(297, 0x01B8, 1),
                new RegInfo(298, 0x01B9, 1),
                new RegInfo(299, 0x01BA, 1),
                new RegInfo(300, 0x01BB, 2),
                new RegInfo(301, 0x01BD, 2),
                new RegInfo(302, 0x01BF, 2),
                new RegInfo(303, 0x01C1, 1),
                new RegInfo(304, 0x01C2, 2),
                new RegInfo(305, 0x01C4, 2),
                new RegInfo(306, 0x01C6, 1),
                new RegInfo(307, 0x01C7, 2),
                new RegInfo(308, 0x01C9, 2),
                new RegInfo(309, 0x01CB, 2),
                new RegInfo(310, 0x01CD, 1),
                new RegInfo(311, 0x01CE, 1),
                new RegInfo(312, 0x01CF, 1),
                new RegInfo(313, 0x01D0, 1),
                new RegInfo(314, 0x01D1, 1),
                new RegInfo(315, 0x01D2, 1),
                new RegInfo(319, 0x01D3, 1),
                new RegInfo(316, 0x01D4, 2),
                new RegInfo(317, 0x01D6, 1),
                new RegInfo(318, 0x01D7, 2),
                new RegInfo(320, 0x01D9, 1),
                new RegInfo(321, 0x01DA, 1),
                new RegInfo(322, 0x01DB, 1),
                new RegInfo(323, 0x01DC, 1),
                new RegInfo(324, 0x01DD, 1),
                new RegInfo(325, 0x01DE, 1),
                new RegInfo(326, 0x01DF, 1),
                new RegInfo(327, 0x01E0, 1),
                new RegInfo(328, 0x01E1, 1),
                new RegInfo(329, 0x01E2, 1),
                new RegInfo(330, 0x01E3, 1),
                new RegInfo(331, 0x01E4, 1),
                new RegInfo(332, 0x01E5, 1),
                new RegInfo(333, 0x01E6, 1),
                new RegInfo(334, 0x01E7, 1),
                new RegInfo(335, 0x01E8, 1),
                new RegInfo(336, 0x01E9, 1),
                new RegInfo(337, 0x01EA, 1),
                new RegInfo(338, 0x01EB, 1),
                new RegInfo(339, 0x01EC, 1),                };

        protected string _fwCrc = "";
        protected string _fwMetrologCrc = "";
        /// <summary>
        /// Placeholder shown until a REG_RTC reply is decoded.
        /// </summary>
        protected DateTime _rtc = new DateTime(2000, 1, 1, 0, 0, 0);
        /// <summary>
        /// Modbus settings are filled from IDs 8 to 11 by Command_C3 and sent back as a four-word
        /// block by WriteMainParams.
        /// </summary>
        private int _modbusId = 1;
        private int _modbusBaud;
        private int _modbusParity;
        private int _modbusStop;

        /// <summary>
        /// Command_C3 has no case for these single-transmitter fields. Device reads leave them at
        /// these values, or at whatever was set through their properties.
        /// </summary>
        protected int _transmitterUID = 1;
        protected UnitsCodes _transmitterPvSi = UnitsCodes.Percent;
        protected DeviceID _transmitterType = DeviceID.UNKNOWN;

        /// <summary>
        /// Command_C3 fills the relay 0 fields from its block. Enabled is derived from Type rather
        /// than read from a register of its own.
        /// </summary>
        protected int _relay0Type;
        protected bool _relay0Enabled;
        protected int _relay0Trigger;
        protected int _relay0ThresholdInitial;
        protected float _relay0Min;
        protected float _relay0Max;
        protected float _relay0Hyst;
        protected bool _relay0State = false;

        protected int _relay1Type;
        protected bool _relay1Enabled;
        protected int _relay1Trigger;
        protected int _relay1ThresholdInitial;
        protected float _relay1Min;
        protected float _relay1Max;
        protected float _relay1Hyst;
        protected bool _relay1State = false;
        protected int _transmitterMeasureMethod;

        protected int _transmitterStatus = 0;
        protected int _deviceStatus;


        /// <summary>
        /// Like the single-transmitter fields above, Command_C3 does not set these. Only their
        /// properties change them.
        /// </summary>
        protected float _transmitterMin;
        protected float _transmitterMax;
        protected float _transmitterCurrent;
        protected float _transmitterPercent;
        protected float _transmitterPv;
        protected float _transmitterLineCurrent;
        protected bool _isVerifyMode;

        /// <summary>
        /// Threshold and timing values with their initial settings. Command_C3 has no case for any
        /// of them.
        /// </summary>
        protected bool _isReedActive = true;
        protected int _thresholdVariable = 2;
        protected bool _isThresholdActiveMin = false;
        protected bool _isThresholdActiveMax = false;
        protected float _thresholdMin = 20;
        protected float _thresholdMax = 80;
        protected float _thresholdHyst = 5;
        protected int _transmitterSendType = 1;
        protected int _transmitterWarmUpTime = 14;
        protected int _transmitterMeasureTime = 5;
        protected int _loraSendTime = 5;
        /// <summary>
        /// LoRa settings, filled from the five REG_LORA entries and written back by
        /// WriteMainParams. The initial values show until the first read.
        /// </summary>
        protected int _loraBand = 4;
        protected bool _loraConfirm = true;
        protected int _loraDR;
        private int _loraTxPower = 12;
        private int _loraP2PFreq;

        /// <summary>
        /// Carries every request and raises the reply event. Both the ref constructor and the
        /// BasicDevice setter attach CommandRecieve to it.
        /// </summary>
        private BasicDevice _device;
        private ReportServerID _reportServerID;

        /// <summary>
        /// Static version string of this class module, exposed through an instance property.
        /// </summary>
        public string ClassModuleVersion => _classModuleVersion;

        private static readonly string _classModuleVersion = "1.0.0.0";


        /// <summary>
        /// Each assignment attaches CommandRecieve again without removing an earlier handler.
        /// Assigning twice makes every reply decode twice.
        /// </summary>
        public BasicDevice BasicDevice
        {
            get { return _device; }
            set
            {
                _device = value;
                _device.ConnectionInstance.Callbacks.MessageRecievedEvent += new BusCallbacks.MessageRecieved(CommandRecieve);
            }
        }

        /// <summary>
        /// Copies the firmware and hardware version words straight into the backing fields,
        /// bypassing the SwVersion and HwVersion setters. It then installs the register map. The
        /// same map is chosen for any version.
        /// </summary>
        public ReportServerID ReportServerID
        {
            get => _reportServerID;
            set
            {
                _reportServerID = value;
                _swVersion = _reportServerID.FwVersion;
                _hwVersion = _reportServerID.HwVersion;
                _regInfo = _regInfo1_0;
            }
        }


        /// <summary>
        /// The version word holds the major part in its high byte and the minor part in its low
        /// byte.
        /// </summary>
        protected int _swVersion;
        protected int _hwVersion;
        protected int _serialNumber;
        protected bool _isHaveArchive;



        /// <summary>
        /// The getter splits the word by bytes, so 0x0102 (258) reads "1.2". The setter parses a
        /// decimal string, the form Command_C3 produces from the register. Non-numeric text throws
        /// FormatException.
        /// </summary>
        public string SwVersion
        {
            get { return $"{_swVersion >> 8}.{_swVersion & 0x00FF}"; }
            set { _swVersion = System.Convert.ToInt32(value); OnPropertyChanged(); }
        }
        public string HwVersion
        {
            get { return $"{_hwVersion >> 8}.{_hwVersion & 0x00FF}"; }
            set { _hwVersion = System.Convert.ToInt32(value); OnPropertyChanged(); }
        }
        /// <summary>
        /// Command_C3 fills both CRC strings from two-register values, with the second word first,
        /// behind a "0x" prefix.
        /// </summary>
        public string FWCRC { get => _fwCrc; set { _fwCrc = value; OnPropertyChanged(); } }
        public string FW_MetrologCRC { get => _fwMetrologCrc; set { _fwMetrologCrc = value; OnPropertyChanged(); } }
        /// <summary>
        /// Command_C3 builds this from two words with the low word first.
        /// </summary>
        public int SerialNumber
        {
            get => _serialNumber;
            set
            {
                _serialNumber = value;
                OnPropertyChanged();

            }
        }
        public bool IsHaveArchive { get => _isHaveArchive; set { _isHaveArchive = value; OnPropertyChanged(); } }
        /// <summary>
        /// Local time converted from the device's Unix seconds in REG_RTC.
        /// </summary>
        public DateTime Rtc { get => _rtc; set { _rtc = value; OnPropertyChanged(); } }
        public int ModbusId { get => _modbusId; set { _modbusId = value; OnPropertyChanged(); } }
        public int ModbusBaud { get => _modbusBaud; set { _modbusBaud = value; OnPropertyChanged(); } }
        public int ModbusParity { get => _modbusParity; set { _modbusParity = value; OnPropertyChanged(); } }
        public int ModbusStop { get => _modbusStop; set { _modbusStop = value; OnPropertyChanged(); } }

        /// <summary>
        /// Command_C3 sets Relay0Enabled to Type != 0 whenever it decodes this register.
        /// WriteRelayParams checks that flag.
        /// </summary>
        public int Relay0Type { get => _relay0Type; set { _relay0Type = value; OnPropertyChanged(); } }
        public bool Relay0Enabled { get => _relay0Enabled; set { _relay0Enabled = value; OnPropertyChanged(); } }
        public int Relay0Trigger { get => _relay0Trigger; set { _relay0Trigger = value; OnPropertyChanged(); } }
        public int Relay0ThresholdInitial { get => _relay0ThresholdInitial; set { _relay0ThresholdInitial = value; OnPropertyChanged(); } }
        public float Relay0Min { get => _relay0Min; set { _relay0Min = value; OnPropertyChanged(); } }
        public float Relay0Max { get => _relay0Max; set { _relay0Max = value; OnPropertyChanged(); } }
        public float Relay0Hyst { get => _relay0Hyst; set { _relay0Hyst = value; OnPropertyChanged(); } }
        public bool Relay0State { get => _relay0State; set { _relay0State = value; OnPropertyChanged(); } }

        public int Relay1Type { get => _relay1Type; set { _relay1Type = value; OnPropertyChanged(); } }
        public bool Relay1Enabled { get => _relay1Enabled; set { _relay1Enabled = value; OnPropertyChanged(); } }
        public int Relay1Trigger { get => _relay1Trigger; set { _relay1Trigger = value; OnPropertyChanged(); } }
        public int Relay1ThresholdInitial { get => _relay1ThresholdInitial; set { _relay1ThresholdInitial = value; OnPropertyChanged(); } }
        public float Relay1Min { get => _relay1Min; set { _relay1Min = value; OnPropertyChanged(); } }
        public float Relay1Max { get => _relay1Max; set { _relay1Max = value; OnPropertyChanged(); } }
        public float Relay1Hyst { get => _relay1Hyst; set { _relay1Hyst = value; OnPropertyChanged(); } }
        public bool Relay1State { get => _relay1State; set { _relay1State = value; OnPropertyChanged(); } }
        public int TransmitterMeasureMethod { get => _transmitterMeasureMethod; set { _transmitterMeasureMethod = value; OnPropertyChanged(); } }

        public int TransmitterUID { get => _transmitterUID; set { _transmitterUID = value; OnPropertyChanged(); } }
        public int TransmitterStatus { get => _transmitterStatus; set { _transmitterStatus = value; OnPropertyChanged(); } }
        /// <summary>
        /// Raw word from REG_ERROR, read by ReadDeviceStatus and by the first request of
        /// ReadAllRegs.
        /// </summary>
        public int DeviceStatus
        {
            get => _deviceStatus;
            set
            {
                _deviceStatus = value;
                OnPropertyChanged();
            }
        }
        public float TransmitterMin
        {
            get => _transmitterMin;
            set
            {
                _transmitterMin = value;
                OnPropertyChanged();

            }
        }
        public float TransmitterMax
        {
            get => _transmitterMax;
            set
            {
                _transmitterMax = value;
                OnPropertyChanged();

            }
        }
        public float TransmitterCurrent
        {
            get => _transmitterCurrent;
            set
            {
                _transmitterCurrent = value;
                OnPropertyChanged();
            }
        }
        public float TransmitterPercent { get => _transmitterPercent; set { _transmitterPercent = value; OnPropertyChanged(); } }
        public float TransmitterPv
        {
            get => _transmitterPv;
            set
            {
                _transmitterPv = value;
                OnPropertyChanged();
            }
        }
        public UnitsCodes TransmitterPvSi { get => _transmitterPvSi; set { _transmitterPvSi = value; OnPropertyChanged(); } }
        public DeviceID TransmitterType { get => _transmitterType; set { _transmitterType = value; OnPropertyChanged(); } }
        public float TransmitterLineCurrent
        {
            get => _transmitterLineCurrent;
            set
            {
                _transmitterLineCurrent = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Decoded from REG_IS_VERIFY_MODE, which several methods read again after writing to it.
        /// </summary>
        public bool IsVerifyMode { get => _isVerifyMode; set { _isVerifyMode = value; OnPropertyChanged(); } }

        public bool IsReedActive { get => _isReedActive; set { this._isReedActive = value; OnPropertyChanged(); } }
        public int ThresholdVariable { get => _thresholdVariable; set { _thresholdVariable = value; OnPropertyChanged(); } }
        public bool IsThresholdActiveMin { get => _isThresholdActiveMin; set { _isThresholdActiveMin = value; OnPropertyChanged(); } }
        public bool IsThresholdActiveMax { get => _isThresholdActiveMax; set { _isThresholdActiveMax = value; OnPropertyChanged(); } }
        public float ThresholdMin { get => _thresholdMin; set { this._thresholdMin = value; OnPropertyChanged(); } }
        public float ThresholdMax { get => _thresholdMax; set { this._thresholdMax = value; OnPropertyChanged(); } }
        public float ThresholdHyst { get => _thresholdHyst; set { this._thresholdHyst = value; OnPropertyChanged(); } }
        public int TransmitterSendType { get => _transmitterSendType; set { _transmitterSendType = value; OnPropertyChanged(); } }
        public int TransmitterWarmUpTime { get => _transmitterWarmUpTime; set { _transmitterWarmUpTime = value; OnPropertyChanged(); } }
        public int TransmitterMeasureTime { get => _transmitterMeasureTime; set { _transmitterMeasureTime = value; OnPropertyChanged(); } }
        public int LoraSendTime { get => _loraSendTime; set { _loraSendTime = value; OnPropertyChanged(); } }
        public int LoraBand { get => _loraBand; set { _loraBand = value; OnPropertyChanged(); } }
        public bool LoraConfirm { get => _loraConfirm; set { _loraConfirm = value; OnPropertyChanged(); } }
        public int LoraDR { get => _loraDR; set { _loraDR = value; OnPropertyChanged(); } }
        public int LoraTxPower { get => _loraTxPower; set { _loraTxPower = value; OnPropertyChanged(); } }
        public int LoraP2PFreq { get => _loraP2PFreq; set { _loraP2PFreq = value; OnPropertyChanged(); } }

        /// <summary>
        /// Public, so code outside this class can raise a change for any property name.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public event PropertyChangedEventHandler PropertyChanged;





        /// <summary>
        /// Attaches the reply handler right away. Unlike the parameterless constructor, it leaves
        /// Transmitters and AnalogOutputs empty and registers no collection lock.
        /// </summary>
        public Lora_Gateway_D(ref BasicDevice Device)
        {
            this._device = Device;
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent += new BusCallbacks.MessageRecieved(CommandRecieve);



        }

        /// <summary>
        /// Builds the sixteen transmitter slots and four outputs that Command_C3 indexes. A device
        /// must be supplied later through BasicDevice, and the map through ReportServerID.
        /// </summary>
        public Lora_Gateway_D()
        {

            // Slot IDs 0 to 15 line up with the TRANSMITTER0 to TRANSMITTER15 register blocks.
            for (int i = 0; i < 16; i++)
            {
                Transmitters.Add(new Transmitter(i));
            }

            // Output IDs 0 to 3 line up with the AO0 to AO3 blocks. Each output gets its own
            // command objects.
            for (int i = 0; i < 4; i++)
            {
                AnalogOutputs.Add(new AnalogOutput(i));
                AnalogOutputs[i].SetFixedSource = new RoutedCommand();
                AnalogOutputs[i].SetSettetSource = new RoutedCommand();
                AnalogOutputs[i].DisableFixedSource = new RoutedCommand();
            }

            //static lock collections
            BindingOperations.EnableCollectionSynchronization(ArchiveRecords, lockArchiveRecords);
        }

        /// <summary>
        /// Looks up the entry by ID and reads exactly its size, so a two-register value comes back
        /// whole. An ID missing from the map leaves tmp null and throws.
        /// </summary>
        private void ReadReg(DeviceRegsId RegID)
        {
            RegInfo tmp = _regInfo.Find(item => item.Id == (ushort)RegID);
            _device.C3_ReadHoldingRegister(tmp.StartAddress, tmp.Size);
        }

        /// <summary>
        /// Reads count consecutive map entries in one request, summing their sizes by list
        /// position. For REG_MODBUS_ID with count 4, entries 8 to 11 of size 1 give 4 registers
        /// from 0x000C.
        /// </summary>
        private void ReadRegs(DeviceRegsId startID, ushort count)
        {
            RegInfo tmp = _regInfo.Find(item => item.Id == (ushort)startID);
            int index = _regInfo.IndexOf(tmp);
            // The range is counted in list positions, not IDs, so it follows the map's ordering
            // and assumes the entries are contiguous in address.
            int limit = index + count;
            int size = 0;
            for (; index < limit; index++)
            {
                size += _regInfo[index].Size;
            }
            _device.C3_ReadHoldingRegister(tmp.StartAddress, (ushort)size);
        }

        /// <summary>
        /// Function 6 writes one word to the entry's start address. Only the first register of a
        /// two-register entry would change.
        /// </summary>
        private void WriteReg(DeviceRegsId RegID, ushort value)
        {
            RegInfo tmp = _regInfo.Find(item => item.Id == (ushort)RegID);
            _device.C6_WriteRegister(tmp.StartAddress, value);
        }

        /// <summary>
        /// Function 16 writes all the values from the entry's start address. The array may run
        /// across several following entries, as the block writes below rely on.
        /// </summary>
        private void WriteRegs(DeviceRegsId RegID, ushort[] values)
        {
            RegInfo tmp = _regInfo.Find(item => item.Id == (ushort)RegID);
            _device.C16_WriteRegisters(tmp.StartAddress, values);
        }

        /// <summary>
        /// Entry 41 is REG_RELAY0_TYPE at 0x003A. Twenty registers cover both relay blocks of 10
        /// (0x3A–0x43 and 0x44–0x4D) and end just before REG_LORA_BAND at 0x004E.
        /// </summary>
        public void ReadRelayParams()
        {
            _device.C3_ReadHoldingRegister(_regInfo[41].StartAddress, 20);
        }
        /// <summary>
        /// Writes trigger, initial, min, max and hysteresis as 8 words from REG_RELAYn_TRIGGER,
        /// leaving type and state as they are. A relay is written only when its last read type was
        /// non-zero. Both relays are read back afterwards.
        /// </summary>
        public void WriteRelayParams()
        {
            List<ushort> data = new List<ushort>();

            if (Relay0Enabled)
            {
                data.Add((ushort)Relay0Trigger);
                data.Add((ushort)Relay0ThresholdInitial);
                // Each float must come out of GetBytes as two words, to fill its two-register MIN,
                // MAX or HYST entry.
                data.AddRange(_device.GetBytes(Relay0Min));
                data.AddRange(_device.GetBytes(Relay0Max));
                data.AddRange(_device.GetBytes(Relay0Hyst));

                WriteRegs(DeviceRegsId.REG_RELAY0_TRIGGER, data.ToArray());
            }

            if (Relay1Enabled)
            {
                // A fresh list keeps relay 0's words out of relay 1's write.
                data = new List<ushort>();
                data.Add((ushort)Relay1Trigger);
                data.Add((ushort)Relay1ThresholdInitial);
                data.AddRange(_device.GetBytes(Relay1Min));
                data.AddRange(_device.GetBytes(Relay1Max));
                data.AddRange(_device.GetBytes(Relay1Hyst));

                WriteRegs(DeviceRegsId.REG_RELAY1_TRIGGER, data.ToArray());
            }

            // Queues a read of both relay blocks, so the properties update from Command_C3 once
            // the reply arrives.
            ReadRelayParams();
        }

        /// <summary>
        /// Entries 60, 124, 188 and 252 are the DEVADDR entries of transmitters 0, 4, 8 and 12. A
        /// block is 24 registers, so each 96-register read covers four slots. That keeps each read
        /// under the 125-register Modbus cap that a single 384-register read would exceed.
        /// </summary>
        public void ReadChanelsParams()
        {
            _device.C3_ReadHoldingRegister(_regInfo[60].StartAddress, 96);
            _device.C3_ReadHoldingRegister(_regInfo[124].StartAddress, 96);
            _device.C3_ReadHoldingRegister(_regInfo[188].StartAddress, 96);
            _device.C3_ReadHoldingRegister(_regInfo[252].StartAddress, 96);
        }

        /// <summary>
        /// Sends a slot's address and its three period values as two separate writes, without
        /// reading them back. channelNum must be 0 to 15, or the Transmitters index throws before
        /// anything is sent.
        /// </summary>
        public void WriteChanelsParams(int channelNum)
        {
            // The block stride is 16 IDs. Channel 2 gives 0x3C + 32 = 0x5C,
            // REG_TRANSMITTER2_DEVADDR.
            DeviceRegsId startId = (DeviceRegsId)(0x3C + (channelNum * 16));

            List<ushort> data = new List<ushort>();
            // The packed address from GetDevAddr goes into the two-register DEVADDR entry.
            data.AddRange(_device.GetBytes(Transmitters[channelNum].GetDevAddr()));

            WriteRegs(startId, data.ToArray());

            data = new List<ushort>();
            data.Add((ushort)Transmitters[channelNum].MeasureTime);
            data.Add((ushort)Transmitters[channelNum].LoraSendTime);
            data.Add((ushort)Transmitters[channelNum].TimeoutTime);

            // DEVADDR + 10 is MEASURE_PERIOD (0x46 for slot 0). The three single-register entries
            // from there are measure, send and timeout, in that order.
            WriteRegs((DeviceRegsId)((ushort)startId + 10), data.ToArray());
        }

        /// <summary>
        /// Entry 13 is REG_AO0_RANGE at 0x0012. Forty registers cover four output blocks of 10
        /// (range, error, channel, min ×2, max ×2, current ×2, status).
        /// </summary>
        public void ReadAOParams()
        {
            _device.C3_ReadHoldingRegister(_regInfo[13].StartAddress, 40);
        }

        /// <summary>
        /// Writes error, channel, min and max (six words) and leaves range, current and status
        /// untouched. It then rereads all outputs. An output whose last read range was 0 is not
        /// written.
        /// </summary>
        public void WriteAOParams(int channel)
        {
            if (AnalogOutputs[channel].IsEnabled)
            {
                // The 7-ID stride from the ERROR entry: output 1 gives 0x0E + 7 = 0x15,
                // REG_AO1_ERROR.
                DeviceRegsId startID = (DeviceRegsId)(0x0E + (channel * 7));

                List<ushort> data = new List<ushort>();

                data.Add((ushort)AnalogOutputs[channel].Error);
                data.Add((ushort)AnalogOutputs[channel].Channel);
                data.AddRange(_device.GetBytes(AnalogOutputs[channel].Min));
                data.AddRange(_device.GetBytes(AnalogOutputs[channel].Max));

                WriteRegs(startID, data.ToArray());
                ReadAOParams();
            }
        }

        /// <summary>
        /// Codes written into REG_ACTION_TYPE. Several methods below write the same numbers as
        /// literals: 1 saves, 2 resets, 3 reboots, 4 sets time, 5 toggles verify mode, 6 and 7
        /// switch relays.
        /// </summary>
        private enum ActionType
        {
            MA_NOTHING = 0,
            MA_WRITE_CONFIG = 1,
            MA_RESET_FACTORY = 2,
            MA_REBOOT = 3,
            MA_SET_TIME = 4,
            MA_VERIFY_MODE = 5,
            MA_SET_RELAY0 = 6,
            MA_SET_RELAY1 = 7,
            MA_SET_AO0 = 8,
            MA_SET_AO1 = 9,
            MA_SET_AO2 = 10,
            MA_SET_AO3 = 11,
            MA_WRITE_FACTORY = 0x40,
            MA_SET_AO_POINT = 0x41,
            MA_CALIB_AO0 = 0x42,
            MA_CALIB_AO1 = 0x43,
            MA_CALIB_AO2 = 0x44,
            MA_CALIB_AO3 = 0x45,
            MA_ERASE_ARCHIVE = 0x46,
            MA_UPDATE_FW = 0xFE,
            MA_END = 0xFF,
        }

        /// <summary>
        /// Asks the device to set one output to a percentage. The float goes in the two value
        /// words, followed by MA_SET_AOn. Nothing is read back.
        /// </summary>
        public void SetAOPercent(int index, float percent)
        {
            ActionType actionType = ActionType.MA_SET_AO0;

            // Only indices 0 to 3 map to an action. Any other index returns without sending.
            switch (index)
            {
                case 0:
                    actionType = ActionType.MA_SET_AO0;
                    break;
                case 1:
                    actionType = ActionType.MA_SET_AO1;
                    break;
                case 2:
                    actionType = ActionType.MA_SET_AO2;
                    break;
                case 3:
                    actionType = ActionType.MA_SET_AO3;
                    break;
                default:
                    return;
            }

            List<ushort> data = new List<ushort>();

            // Two value words plus the code make three words. From 0x1D4 they fill
            // REG_ACTION_VALUE and then REG_ACTION_TYPE at 0x1D6.
            data.AddRange(_device.GetBytes(percent));
            data.Add((ushort)actionType);
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, data.ToArray());

        }

        /// <summary>
        /// Converts a signal value to a percentage of the output's span and sends it with the same
        /// action as SetAOPercent. It uses the Range held from the last read, not a fresh one.
        /// </summary>
        public void SetAOSource(int index, float current)
        {
            ActionType actionType = ActionType.MA_SET_AO0;

            switch (index)
            {
                case 0:
                    actionType = ActionType.MA_SET_AO0;
                    break;
                case 1:
                    actionType = ActionType.MA_SET_AO1;
                    break;
                case 2:
                    actionType = ActionType.MA_SET_AO2;
                    break;
                case 3:
                    actionType = ActionType.MA_SET_AO3;
                    break;
                default:
                    return;
            }

            float percent = 0;

            // Spans by range: 1 is 4–20, 2 and 4 are 0–5, 3 is 0–20, 5 is 0–10. For example, on
            // range 1, 12 gives (12 − 4) / 16 × 100 = 50. A range above 5 leaves percent at 0, and
            // 0 is sent.
            switch (AnalogOutputs[index].Range)
            {
                // Range 0 returns without sending anything.
                case 0:
                    return;
                case 1:
                    percent = (current - 4) / (20 - 4) * 100;
                    break;
                case 2:
                    percent = (current - 0) / (5 - 0) * 100;
                    break;
                case 3:
                    percent = (current - 0) / (20 - 0) * 100;
                    break;
                case 4:
                    percent = (current - 0) / (5 - 0) * 100;
                    break;
                case 5:
                    percent = (current - 0) / (10 - 0) * 100;
                    break;
            }

            List<ushort> data = new List<ushort>();

            data.AddRange(_device.GetBytes(percent));
            data.Add((ushort)actionType);
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, data.ToArray());

        }

        /// <summary>
        /// Uses the same MA_SET_AOn action as SetAOPercent, but fills both value words with 0xFFFF
        /// in place of a percentage.
        /// </summary>
        public void ClearAOSource(int index)
        {
            ActionType actionType = ActionType.MA_SET_AO0;

            switch (index)
            {
                case 0:
                    actionType = ActionType.MA_SET_AO0;
                    break;
                case 1:
                    actionType = ActionType.MA_SET_AO1;
                    break;
                case 2:
                    actionType = ActionType.MA_SET_AO2;
                    break;
                case 3:
                    actionType = ActionType.MA_SET_AO3;
                    break;
                default:
                    return;
            }


            List<ushort> data = new List<ushort>();

            data.Add(0xffff);
            data.Add(0xffff);
            data.Add((ushort)actionType);
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, data.ToArray());

        }

        public void SetAOCalibratePoint(int aoIndex, int point)
        {
        }

        public void CalibrateAOPoint(int oaIndex, float etalon)
        {
        }

        /// <summary>
        /// One register, decoded into DeviceStatus when the reply arrives.
        /// </summary>
        public void ReadDeviceStatus()
        {
            ReadReg(DeviceRegsId.REG_ERROR);
        }

        /// <summary>
        /// Refreshes every decoded property in six requests. Command_C3 dispatches each reply by
        /// its start address, so the order of the replies does not matter.
        /// </summary>
        public void ReadAllRegs()
        {
            // 0x53 = 83 registers span addresses 0x00 to 0x52, IDs 0 to 59, and stop just before
            // transmitter 0's block at 0x53.
            _device.C3_ReadHoldingRegister(0x00, 0x53);
            _device.C3_ReadHoldingRegister(_regInfo[60].StartAddress, 96);
            _device.C3_ReadHoldingRegister(_regInfo[124].StartAddress, 96);
            _device.C3_ReadHoldingRegister(_regInfo[188].StartAddress, 96);
            _device.C3_ReadHoldingRegister(_regInfo[252].StartAddress, 96);
            // The verify-mode flag sits at 0x1D3, past the transmitter blocks, so it takes a
            // request of its own.
            ReadReg(DeviceRegsId.REG_IS_VERIFY_MODE);
        }

        #region Write device

        public void UnlockModbus()
        {
        }

        /// <summary>
        /// The flag goes in the first value word, the position that carries the low half of the
        /// seconds in WriteTime. Action code 5 follows, then a read of the flag.
        /// </summary>
        public void SetVerifyMode(bool value)
        {
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[3] { (ushort)(value ? 1 : 0), 0, 5 });
            ReadReg(DeviceRegsId.REG_IS_VERIFY_MODE);
        }

        /// <summary>
        /// Action code 1 with zero value words. No read follows.
        /// </summary>
        public void SaveSettings()
        {
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[3] { 0, 0, 1 });
        }

        public void SaveSettingsFactory()
        {
        }

        /// <summary>
        /// Action code 3 with zero value words.
        /// </summary>
        public void RebootDevice()
        {
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[3] { 0, 0, 3 });
        }

        /// <summary>
        /// Action code 2 with zero value words.
        /// </summary>
        public void ResetToFactoryDevice()
        {
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[3] { 0, 0, 2 });
        }

        /// <summary>
        /// Three requests: four Modbus words from 0x0C, five LoRa words from 0x4E, and the verify
        /// flag.
        /// </summary>
        public void ReadMainParams()
        {
            ReadRegs(DeviceRegsId.REG_MODBUS_ID, 4);
            ReadRegs(DeviceRegsId.REG_LORA_BAND, 5);
            ReadReg(DeviceRegsId.REG_IS_VERIFY_MODE);
        }
        /// <summary>
        /// Takes two writes, since the output and relay blocks lie between the Modbus and LoRa
        /// settings. The LoRa write covers band through confirm, the same five entries
        /// ReadMainParams reads. Everything is read back afterwards.
        /// </summary>
        public void WriteMainParams()
        {
            List<ushort> data = new List<ushort>();

            data.Add((ushort)ModbusId);
            data.Add((ushort)ModbusBaud);
            data.Add((ushort)ModbusParity);
            data.Add((ushort)ModbusStop);
            // The four words land on IDs 8 to 11 at 0x0C to 0x0F, the range ReadMainParams reads
            // back.
            WriteRegs(DeviceRegsId.REG_MODBUS_ID, data.ToArray());

            data = new List<ushort>();
            data.Add((ushort)LoraBand);
            data.Add((ushort)LoraDR);
            data.Add((ushort)LoraTxPower);
            data.Add((ushort)LoraP2PFreq);
            // The confirm flag goes to the device as 1 or 0.
            data.Add((ushort)(LoraConfirm ? 1 : 0));
            WriteRegs(DeviceRegsId.REG_LORA_BAND, data.ToArray());
            ReadMainParams();
        }

        /// <summary>
        /// REG_RTC is two registers. Command_C3 turns them into Rtc as local time.
        /// </summary>
        public void ReadTime()
        {
            ReadReg(DeviceRegsId.REG_RTC);
        }

        /// <summary>
        /// Converts to UTC Unix seconds truncated to int and sends them as the two value words,
        /// followed by action code 4. A DateTime of unspecified kind is treated as local by
        /// ToUniversalTime.
        /// </summary>
        public void WriteTime(DateTime time)
        {
            byte[] seconds = BitConverter.GetBytes((int)((DateTimeOffset)time.ToUniversalTime()).ToUnixTimeSeconds());
            // On a little-endian host, the first word is the low 16 bits. For example, 0x12345678
            // goes as 0x5678, 0x1234, the low-first order Command_C3 uses to decode REG_RTC.
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, new ushort[3] { (ushort)(seconds[0] + (seconds[1] << 8)), (ushort)(seconds[2] + (seconds[3] << 8)), 4 });
        }

        /// <summary>
        /// Writes the state as the first value word with action code 6 or 7, then reads back that
        /// relay's current-state register.
        /// </summary>
        public void SetRelay(int number, bool state)
        {
            ushort[] data = new ushort[3];
            data[0] = (ushort)(state ? 1 : 0);
            data[1] = 0;
            // Only 0 selects relay 0. Any other number selects relay 1.
            if (number == 0) { data[2] = 6; } else { data[2] = 7; }
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, data);
            if (number == 0)
                ReadReg(DeviceRegsId.REG_RELAY0_CURRENT_STATE);
            else
                ReadReg(DeviceRegsId.REG_RELAY1_CURRENT_STATE);
        }

        public void WriteSerialNumber()
        {
        }

        public void EnterBootloader()
        {
        }

        public void EraseArchive()
        {
        }

        /// <summary>
        /// Starts the block chain from block 0. Each reply triggers the next request in Command_C66
        /// until the end of the archive or StopReadingArchive.
        /// </summary>
        public void StartReadingArchive()
        {
            ArchiveRecords.Clear();
            // Zeroing the whole buffer keeps bytes from an earlier read out of this parse.
            System.Array.Clear(_archive, 0, _archive.Length);
            IsArchiveReading = true;
            ReadRecordsBlock(0);
        }

        /// <summary>
        /// Parses the blocks stored so far. Blocks that arrive later are ignored by Command_C66
        /// because IsArchiveReading is false.
        /// </summary>
        public void StopReadingArchive()
        {
            ArchiveParse();
            IsArchiveReading = false;
            isParsingArchiveBlock = false;
        }

        /// <summary>
        /// Rebuilds ArchiveRecords from the first TotalReadedArchiveBlocks × 256 bytes of the
        /// buffer. It keeps only records whose checksum matches and whose current is between 0 and
        /// 23.
        /// </summary>
        private void ArchiveParse()
        {
            // The reply handler is detached while parsing and attached again at the end, so
            // replies raised in between reach no handler here. Removal with a new delegate works
            // because delegates compare by target and method.
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent -= new BusCallbacks.MessageRecieved(CommandRecieve);
            //разбираем архив

            byte[] tmp = new byte[32];
            ObservableCollection<ArchiveRecord> records = new ObservableCollection<ArchiveRecord>();
            // Eight 32-byte records per block. For example, 3 stored blocks give 768 bytes and 24
            // candidate records.
            for (int i = 0; i < TotalReadedArchiveBlocks * 256; i += tmp.Length)
            {
                System.Array.Copy(_archive, i, tmp, 0, tmp.Length);
                // The stored checksum in the last four bytes must equal Crc32.Get over bytes 0 to
                // 27.
                uint crc = BitConverter.ToUInt32(tmp, tmp.Length - 4);
                uint calculatedCrc = Crc32.Get(tmp, 0, tmp.Length - 4);

                ArchiveRecord rec = new ArchiveRecord(tmp, 0);


                // A NaN current fails both comparisons, so such records are dropped as well.
                if (crc == calculatedCrc && rec.Current <= 23 && rec.Current >= 0)
                {
                    records.Add(rec);
                }
            }



            // OrderBy is stable, so records with equal times keep their order from the buffer.
            ArchiveRecords = new ObservableCollection<ArchiveRecord>(records.OrderBy(i => i.Time));
            // Resetting the count means a later Stop or parse without new blocks yields an empty
            // list.
            TotalReadedArchiveBlocks = 0;
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent += new BusCallbacks.MessageRecieved(CommandRecieve);
        }

        /// <summary>
        /// Sends command 66 for one block index. The reply comes back through CommandRecieve.
        /// </summary>
        public void ReadRecordsBlock(int numRecordsBlock)
        {
            _device.C66_ReadRecordsBlock(numRecordsBlock);
        }
        /// <summary>
        /// True while Command_C66 handles a block. CommandRecieve drops command-66 replies while it
        /// is set.
        /// </summary>
        private bool isParsingArchiveBlock = false;
        #endregion


        #region Commands
        /// <summary>
        /// Stores one block at index × 256 and either ends the read or requests the next block.
        /// Every exit path clears isParsingArchiveBlock.
        /// </summary>
        private void Command_C66(int numRecordsBlock, byte[] data)
        {

            isParsingArchiveBlock = true;

            // A block that arrives after the read was stopped is discarded.
            if (!IsArchiveReading)
            {
                isParsingArchiveBlock = false;
                return;
            }
            // A block that would run past the buffer is dropped. The last legal block, 16383 × 256
            // + 256, ends exactly at 0x400000.
            if (numRecordsBlock * 256 + data.Length > _archive.Length)
            {
                isParsingArchiveBlock = false;
                return;
            }

            System.Array.Copy(data, 0, _archive, numRecordsBlock * 256, data.Length);
            // The count assumes blocks arrive in ascending order, as the chain requests them.
            TotalReadedArchiveBlocks = numRecordsBlock + 1;




            // A block of all 0x00 or all 0xFF bytes marks the end of the archive, and so does an
            // empty block, since All is true on an empty sequence. The end block itself is inside
            // the parsed range.
            bool isEndOfArchive1 = data.All(x => x == 0);
            bool isEndOfArchive2 = data.All(x => x == 0xff);

            if (isEndOfArchive1 || isEndOfArchive2)
            {
                ArchiveParse();
                IsArchiveReading = false;
                isParsingArchiveBlock = false;
            }
            else
            {
                // 0x4000 − 1 = 16383 is the last block the buffer holds, so the chain stops there.
                if (numRecordsBlock < 0x4000 - 1)
                {
                    // The flag is cleared before the request, so the reply to it is not dropped by
                    // the guard in CommandRecieve.
                    isParsingArchiveBlock = false;
                    ReadRecordsBlock(numRecordsBlock + 1);
                }
                else
                {
                    ArchiveParse();
                    IsArchiveReading = false;
                    isParsingArchiveBlock = false;
                }
            }

        }
        /// <summary>
        /// Turns reply bytes into words and assigns each recognised map entry to its property.
        /// Entries without a case, such as REG_DEVICE_ID and the calibration IDs, are stepped over
        /// by size.
        /// </summary>
        private void Command_C3(ushort startAddress, int regCount, byte[] data)
        {
            ushort[] regData = new ushort[regCount];
            for (int i = 0, j = 0; i < regCount; i++, j += 2)
            {
                // Modbus registers are big-endian, so the bytes 0x01, 0x02 give the word 0x0102.
                regData[i] = (ushort)((data[j] << 8) | (data[j + 1]));

            }
            // The walk steps from register to register by size, and a reply has to end on a
            // register boundary. A register that starts no entry is skipped, so a two-register
            // value is decoded only when it arrives whole in val.
            for (int i = 0, start = startAddress; i < regData.Length;)
            {
                // The reply is matched to the map by address, not by ID. The walk therefore works
                // whatever request produced it.
                RegInfo reg = _regInfo.Find(item => item.StartAddress == start);
                if (reg != null)
                {
                    ushort[] val = new ushort[reg.Size];
                    Array.Copy(regData, i, val, 0, reg.Size);
                    switch ((DeviceRegsId)reg.Id)
                    {
                        case DeviceRegsId.REG_VERSION_FW:
                            // The word goes out as decimal text and the SwVersion setter parses it
                            // back. For example, 258 becomes "258" and then displays as "1.2".
                            SwVersion = Convert.ToString(val[0]);
                            break;
                        case DeviceRegsId.REG_VERSION_HW:
                            HwVersion = Convert.ToString(val[0]);
                            break;
                        case DeviceRegsId.REG_FW_CRC:
                            // Reversing the words puts the second word first, the one treated as
                            // the high half elsewhere, before the hex string is built.
                            Array.Reverse(val);
                            FWCRC = "0x" + _device.ByteArrayToHexString(val);
                            break;
                        case DeviceRegsId.REG_METROLOG_CRC:
                            Array.Reverse(val);
                            FW_MetrologCRC = "0x" + _device.ByteArrayToHexString(val);
                            break;
                        case DeviceRegsId.REG_ERROR:
                            DeviceStatus = val[0];
                            break;
                        case DeviceRegsId.REG_SERIAL_NUMBER:
                            // The low word comes first. For example, { 0x86A0, 0x0001 } gives
                            // 0x186A0 = 100000.
                            SerialNumber = val[0] | (val[1] << 16);
                            break;
                        case DeviceRegsId.REG_IS_HAVE_ARCHIVE:
                            IsHaveArchive = val[0] != 0;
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
                        case DeviceRegsId.REG_RTC:
                            // The RTC is Unix seconds with the low word first, the order WriteTime
                            // sends.
                            DateTimeOffset x = DateTimeOffset.FromUnixTimeSeconds(val[0] | (val[1] << 16));
                            DateTime dt = x.LocalDateTime;
                            Rtc = dt;
                            break;
                        case DeviceRegsId.REG_AO0_RANGE:
                            // Decoding the range also re-derives IsEnabled, which WriteAOParams
                            // checks.
                            AnalogOutputs[0].Range = val[0];
                            AnalogOutputs[0].IsEnabled = AnalogOutputs[0].Range != 0 ? true : false;
                            break;
                        case DeviceRegsId.REG_AO0_ERROR:
                            AnalogOutputs[0].Error = val[0];
                            break;
                        case DeviceRegsId.REG_AO0_TRANSMITTER_CH:
                            AnalogOutputs[0].Channel = val[0];
                            break;
                        case DeviceRegsId.REG_AO0_MIN:
                            // Floats pass the second word to GetSingle first, the same argument
                            // order for every two-register float in this switch.
                            AnalogOutputs[0].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO0_MAX:
                            AnalogOutputs[0].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO0_CURRENT:
                            AnalogOutputs[0].CurrentValue = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO0_STATUS:
                            AnalogOutputs[0].Status = val[0];
                            break;
                        case DeviceRegsId.REG_AO1_RANGE:
                            AnalogOutputs[1].Range = val[0];
                            AnalogOutputs[1].IsEnabled = AnalogOutputs[1].Range != 0 ? true : false;
                            break;
                        case DeviceRegsId.REG_AO1_ERROR:
                            AnalogOutputs[1].Error = val[0];
                            break;
                        case DeviceRegsId.REG_AO1_TRANSMITTER_CH:
                            AnalogOutputs[1].Channel = val[0];
                            break;
                        case DeviceRegsId.REG_AO1_MIN:
                            AnalogOutputs[1].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO1_MAX:
                            AnalogOutputs[1].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO1_CURRENT:
                            AnalogOutputs[1].CurrentValue = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO1_STATUS:
                            AnalogOutputs[1].Status = val[0];
                            break;
                        case DeviceRegsId.REG_AO2_RANGE:
                            AnalogOutputs[2].Range = val[0];
                            AnalogOutputs[2].IsEnabled = AnalogOutputs[2].Range != 0 ? true : false;
                            break;
                        case DeviceRegsId.REG_AO2_ERROR:
                            AnalogOutputs[2].Error = val[0];
                            break;
                        case DeviceRegsId.REG_AO2_TRANSMITTER_CH:
                            AnalogOutputs[2].Channel = val[0];
                            break;
                        case DeviceRegsId.REG_AO2_MIN:
                            AnalogOutputs[2].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO2_MAX:
                            AnalogOutputs[2].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO2_CURRENT:
                            AnalogOutputs[2].CurrentValue = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO2_STATUS:
                            AnalogOutputs[2].Status = val[0];
                            break;
                        case DeviceRegsId.REG_AO3_RANGE:
                            AnalogOutputs[3].Range = val[0];
                            AnalogOutputs[3].IsEnabled = AnalogOutputs[3].Range != 0 ? true : false;
                            break;
                        case DeviceRegsId.REG_AO3_ERROR:
                            AnalogOutputs[3].Error = val[0];
                            break;
                        case DeviceRegsId.REG_AO3_TRANSMITTER_CH:
                            AnalogOutputs[3].Channel = val[0];
                            break;
                        case DeviceRegsId.REG_AO3_MIN:
                            AnalogOutputs[3].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO3_MAX:
                            AnalogOutputs[3].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO3_CURRENT:
                            AnalogOutputs[3].CurrentValue = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_AO3_STATUS:
                            AnalogOutputs[3].Status = val[0];
                            break;
                        // Decoding the type also re-derives Relay0Enabled, which WriteRelayParams
                        // checks.
                        case DeviceRegsId.REG_RELAY0_TYPE:
                            Relay0Type = val[0];
                            Relay0Enabled = Relay0Type != 0 ? true : false;
                            break;

                        case DeviceRegsId.REG_RELAY0_TRIGGER:
                            Relay0Trigger = val[0];
                            break;
                        case DeviceRegsId.REG_RELAY0_THRESHOLD_INITIAL:
                            Relay0ThresholdInitial = val[0];
                            break;
                        case DeviceRegsId.REG_RELAY0_THRESHOLD_MIN:
                            Relay0Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_RELAY0_THRESHOLD_MAX:
                            Relay0Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_RELAY0_THRESHOLD_HYST:
                            Relay0Hyst = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_RELAY0_CURRENT_STATE:
                            // Any non-zero state word counts as on.
                            Relay0State = val[0] != 0 ? true : false;
                            break;
                        case DeviceRegsId.REG_RELAY1_TYPE:
                            Relay1Type = val[0];
                            Relay1Enabled = Relay1Type != 0 ? true : false;
                            break;
                        case DeviceRegsId.REG_RELAY1_TRIGGER:
                            Relay1Trigger = val[0];
                            break;
                        case DeviceRegsId.REG_RELAY1_THRESHOLD_INITIAL:
                            Relay1ThresholdInitial = val[0];
                            break;
                        case DeviceRegsId.REG_RELAY1_THRESHOLD_MIN:
                            Relay1Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_RELAY1_THRESHOLD_MAX:
                            Relay1Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_RELAY1_THRESHOLD_HYST:
                            Relay1Hyst = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_RELAY1_CURRENT_STATE:
                            Relay1State = val[0] != 0 ? true : false;
                            break;
                        case DeviceRegsId.REG_LORA_BAND:
                            LoraBand = val[0];
                            break;
                        case DeviceRegsId.REG_LORA_DR:
                            LoraDR = val[0];
                            break;
                        case DeviceRegsId.REG_LORA_TXPOWER:
                            LoraTxPower = val[0];
                            break;
                        case DeviceRegsId.REG_LORA_P2P_FREQ:
                            LoraP2PFreq = val[0];
                            break;
                        case DeviceRegsId.REG_LORA_CONFIRM:
                            // Any non-zero word counts as confirmed.
                            LoraConfirm = val[0] != 0 ? true : false;
                            break;

                        // The address is combined with the low word first. For example, { 0x345A,
                        // 0x0012 } gives 0x12345A, which SetDevAddr splits into Type 2 and UID
                        // 0x1234.
                        case DeviceRegsId.REG_TRANSMITTER0_DEVADDR:
                            Transmitters[0].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_TIMESTAMP:
                            // Unix seconds with the low word first, turned into local time by
                            // SetTimestamp.
                            Transmitters[0].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_BATTERY:
                            Transmitters[0].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_STATUS:
                            Transmitters[0].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER0_CURRENT:
                            Transmitters[0].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_PERCENT:
                            Transmitters[0].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_VALUE_TYPE:
                            // Only the low byte of the word becomes the unit code.
                            Transmitters[0].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_VALUE:
                            Transmitters[0].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_MIN:
                            Transmitters[0].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_MAX:
                            Transmitters[0].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_MEASURE_PERIOD:
                            Transmitters[0].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_SEND_PERIOD:
                            Transmitters[0].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_TIME_OUT_MINS:
                            Transmitters[0].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_RSSI:
                            // The cast makes the word signed. For example, 0xFFB0 becomes −80.
                            Transmitters[0].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_SNR:
                            Transmitters[0].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER0_SELF_STATE:
                            Transmitters[0].SelfState = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER1_DEVADDR:
                            Transmitters[1].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_TIMESTAMP:
                            Transmitters[1].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_BATTERY:
                            Transmitters[1].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_STATUS:
                            Transmitters[1].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER1_CURRENT:
                            Transmitters[1].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_PERCENT:
                            Transmitters[1].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_VALUE_TYPE:
                            Transmitters[1].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_VALUE:
                            Transmitters[1].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_MIN:
                            Transmitters[1].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_MAX:
                            Transmitters[1].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_MEASURE_PERIOD:
                            Transmitters[1].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_SEND_PERIOD:
                            Transmitters[1].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_TIME_OUT_MINS:
                            Transmitters[1].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_RSSI:
                            Transmitters[1].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_SNR:
                            Transmitters[1].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER1_SELF_STATE:
                            Transmitters[1].SelfState = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER2_DEVADDR:
                            Transmitters[2].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_TIMESTAMP:
                            Transmitters[2].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_BATTERY:
                            Transmitters[2].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_STATUS:
                            Transmitters[2].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER2_CURRENT:
                            Transmitters[2].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_PERCENT:
                            Transmitters[2].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_VALUE_TYPE:
                            Transmitters[2].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_VALUE:
                            Transmitters[2].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_MIN:
                            Transmitters[2].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_MAX:
                            Transmitters[2].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_MEASURE_PERIOD:
                            Transmitters[2].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_SEND_PERIOD:
                            Transmitters[2].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_TIME_OUT_MINS:
                            Transmitters[2].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_RSSI:
                            Transmitters[2].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_SNR:
                            Transmitters[2].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER2_SELF_STATE:
                            Transmitters[2].SelfState = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER3_DEVADDR:
                            Transmitters[3].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_TIMESTAMP:
                            Transmitters[3].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_BATTERY:
                            Transmitters[3].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_STATUS:
                            Transmitters[3].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER3_CURRENT:
                            Transmitters[3].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_PERCENT:
                            Transmitters[3].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_VALUE_TYPE:
                            Transmitters[3].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_VALUE:
                            Transmitters[3].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_MIN:
                            Transmitters[3].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_MAX:
                            Transmitters[3].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_MEASURE_PERIOD:
                            Transmitters[3].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_SEND_PERIOD:
                            Transmitters[3].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_TIME_OUT_MINS:
                            Transmitters[3].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_RSSI:
                            Transmitters[3].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_SNR:
                            Transmitters[3].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER3_SELF_STATE:
                            Transmitters[3].SelfState = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER4_DEVADDR:
                            Transmitters[4].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_TIMESTAMP:
                            Transmitters[4].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_BATTERY:
                            Transmitters[4].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_STATUS:
                            Transmitters[4].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER4_CURRENT:
                            Transmitters[4].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_PERCENT:
                            Transmitters[4].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_VALUE_TYPE:
                            Transmitters[4].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_VALUE:
                            Transmitters[4].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_MIN:
                            Transmitters[4].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_MAX:
                            Transmitters[4].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_MEASURE_PERIOD:
                            Transmitters[4].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_SEND_PERIOD:
                            Transmitters[4].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_TIME_OUT_MINS:
                            Transmitters[4].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_RSSI:
                            Transmitters[4].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_SNR:
                            Transmitters[4].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER4_SELF_STATE:
                            Transmitters[4].SelfState = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER5_DEVADDR:
                            Transmitters[5].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_TIMESTAMP:
                            Transmitters[5].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_BATTERY:
                            Transmitters[5].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_STATUS:
                            Transmitters[5].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER5_CURRENT:
                            Transmitters[5].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_PERCENT:
                            Transmitters[5].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_VALUE_TYPE:
                            Transmitters[5].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_VALUE:
                            Transmitters[5].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_MIN:
                            Transmitters[5].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_MAX:
                            Transmitters[5].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_MEASURE_PERIOD:
                            Transmitters[5].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_SEND_PERIOD:
                            Transmitters[5].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_TIME_OUT_MINS:
                            Transmitters[5].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_RSSI:
                            Transmitters[5].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_SNR:
                            Transmitters[5].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER5_SELF_STATE:
                            Transmitters[5].SelfState = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER6_DEVADDR:
                            Transmitters[6].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_TIMESTAMP:
                            Transmitters[6].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_BATTERY:
                            Transmitters[6].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_STATUS:
                            Transmitters[6].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER6_CURRENT:
                            Transmitters[6].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_PERCENT:
                            Transmitters[6].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_VALUE_TYPE:
                            Transmitters[6].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_VALUE:
                            Transmitters[6].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_MIN:
                            Transmitters[6].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_MAX:
                            Transmitters[6].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_MEASURE_PERIOD:
                            Transmitters[6].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_SEND_PERIOD:
                            Transmitters[6].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_TIME_OUT_MINS:
                            Transmitters[6].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_RSSI:
                            Transmitters[6].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_SNR:
                            Transmitters[6].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER6_SELF_STATE:
                            Transmitters[6].SelfState = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER7_DEVADDR:
                            Transmitters[7].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_TIMESTAMP:
                            Transmitters[7].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_BATTERY:
                            Transmitters[7].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_STATUS:
                            Transmitters[7].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER7_CURRENT:
                            Transmitters[7].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_PERCENT:
                            Transmitters[7].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_VALUE_TYPE:
                            Transmitters[7].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_VALUE:
                            Transmitters[7].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_MIN:
                            Transmitters[7].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_MAX:
                            Transmitters[7].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_MEASURE_PERIOD:
                            Transmitters[7].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_SEND_PERIOD:
                            Transmitters[7].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_TIME_OUT_MINS:
                            Transmitters[7].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_RSSI:
                            Transmitters[7].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_SNR:
                            Transmitters[7].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER7_SELF_STATE:
                            Transmitters[7].SelfState = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER8_DEVADDR:
                            Transmitters[8].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_TIMESTAMP:
                            Transmitters[8].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_BATTERY:
                            Transmitters[8].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_STATUS:
                            Transmitters[8].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER8_CURRENT:
                            Transmitters[8].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_PERCENT:
                            Transmitters[8].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_VALUE_TYPE:
                            Transmitters[8].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_VALUE:
                            Transmitters[8].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_MIN:
                            Transmitters[8].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_MAX:
                            Transmitters[8].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_MEASURE_PERIOD:
                            Transmitters[8].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_SEND_PERIOD:
                            Transmitters[8].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_TIME_OUT_MINS:
                            Transmitters[8].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_RSSI:
                            Transmitters[8].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_SNR:
                            Transmitters[8].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER8_SELF_STATE:
                            Transmitters[8].SelfState = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER9_DEVADDR:
                            Transmitters[9].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_TIMESTAMP:
                            Transmitters[9].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_BATTERY:
                            Transmitters[9].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_STATUS:
                            Transmitters[9].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER9_CURRENT:
                            Transmitters[9].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_PERCENT:
                            Transmitters[9].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_VALUE_TYPE:
                            Transmitters[9].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_VALUE:
                            Transmitters[9].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_MIN:
                            Transmitters[9].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_MAX:
                            Transmitters[9].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_MEASURE_PERIOD:
                            Transmitters[9].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_SEND_PERIOD:
                            Transmitters[9].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_TIME_OUT_MINS:
                            Transmitters[9].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_RSSI:
                            Transmitters[9].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_SNR:
                            Transmitters[9].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER9_SELF_STATE:
                            Transmitters[9].SelfState = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_DEVADDR:
                            Transmitters[10].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_TIMESTAMP:
                            Transmitters[10].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_BATTERY:
                            Transmitters[10].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_STATUS:
                            Transmitters[10].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER10_CURRENT:
                            Transmitters[10].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_PERCENT:
                            Transmitters[10].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_VALUE_TYPE:
                            Transmitters[10].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_VALUE:
                            Transmitters[10].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_MIN:
                            Transmitters[10].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_MAX:
                            Transmitters[10].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_MEASURE_PERIOD:
                            Transmitters[10].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_SEND_PERIOD:
                            Transmitters[10].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_TIME_OUT_MINS:
                            Transmitters[10].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_RSSI:
                            Transmitters[10].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_SNR:
                            Transmitters[10].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER10_SELF_STATE:
                            Transmitters[10].SelfState = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_DEVADDR:
                            Transmitters[11].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_TIMESTAMP:
                            Transmitters[11].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_BATTERY:
                            Transmitters[11].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_STATUS:
                            Transmitters[11].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER11_CURRENT:
                            Transmitters[11].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_PERCENT:
                            Transmitters[11].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_VALUE_TYPE:
                            Transmitters[11].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_VALUE:
                            Transmitters[11].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_MIN:
                            Transmitters[11].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_MAX:
                            Transmitters[11].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_MEASURE_PERIOD:
                            Transmitters[11].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_SEND_PERIOD:
                            Transmitters[11].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_TIME_OUT_MINS:
                            Transmitters[11].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_RSSI:
                            Transmitters[11].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_SNR:
                            Transmitters[11].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER11_SELF_STATE:
                            Transmitters[11].SelfState = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_DEVADDR:
                            Transmitters[12].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_TIMESTAMP:
                            Transmitters[12].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_BATTERY:
                            Transmitters[12].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_STATUS:
                            Transmitters[12].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER12_CURRENT:
                            Transmitters[12].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_PERCENT:
                            Transmitters[12].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_VALUE_TYPE:
                            Transmitters[12].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_VALUE:
                            Transmitters[12].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_MIN:
                            Transmitters[12].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_MAX:
                            Transmitters[12].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_MEASURE_PERIOD:
                            Transmitters[12].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_SEND_PERIOD:
                            Transmitters[12].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_TIME_OUT_MINS:
                            Transmitters[12].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_RSSI:
                            Transmitters[12].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_SNR:
                            Transmitters[12].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER12_SELF_STATE:
                            Transmitters[12].SelfState = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_DEVADDR:
                            Transmitters[13].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_TIMESTAMP:
                            Transmitters[13].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_BATTERY:
                            Transmitters[13].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_STATUS:
                            Transmitters[13].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER13_CURRENT:
                            Transmitters[13].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_PERCENT:
                            Transmitters[13].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_VALUE_TYPE:
                            Transmitters[13].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_VALUE:
                            Transmitters[13].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_MIN:
                            Transmitters[13].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_MAX:
                            Transmitters[13].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_MEASURE_PERIOD:
                            Transmitters[13].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_SEND_PERIOD:
                            Transmitters[13].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_TIME_OUT_MINS:
                            Transmitters[13].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_RSSI:
                            Transmitters[13].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_SNR:
                            Transmitters[13].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER13_SELF_STATE:
                            Transmitters[13].SelfState = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_DEVADDR:
                            Transmitters[14].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_TIMESTAMP:
                            Transmitters[14].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_BATTERY:
                            Transmitters[14].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_STATUS:
                            Transmitters[14].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER14_CURRENT:
                            Transmitters[14].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_PERCENT:
                            Transmitters[14].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_VALUE_TYPE:
                            Transmitters[14].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_VALUE:
                            Transmitters[14].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_MIN:
                            Transmitters[14].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_MAX:
                            Transmitters[14].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_MEASURE_PERIOD:
                            Transmitters[14].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_SEND_PERIOD:
                            Transmitters[14].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_TIME_OUT_MINS:
                            Transmitters[14].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_RSSI:
                            Transmitters[14].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_SNR:
                            Transmitters[14].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER14_SELF_STATE:
                            Transmitters[14].SelfState = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_DEVADDR:
                            Transmitters[15].SetDevAddr(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_TIMESTAMP:
                            Transmitters[15].SetTimestamp(val[0] + (val[1] << 16));
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_BATTERY:
                            Transmitters[15].Battery = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_STATUS:
                            Transmitters[15].Status = val[0];
                            break;

                        case DeviceRegsId.REG_TRANSMITTER15_CURRENT:
                            Transmitters[15].Current = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_PERCENT:
                            Transmitters[15].Percent = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_VALUE_TYPE:
                            Transmitters[15].PvSi = (UnitsCodes)(byte)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_VALUE:
                            Transmitters[15].Pv = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_MIN:
                            Transmitters[15].Min = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_MAX:
                            Transmitters[15].Max = _device.GetSingle(val[1], val[0]);
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_MEASURE_PERIOD:
                            Transmitters[15].MeasureTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_SEND_PERIOD:
                            Transmitters[15].LoraSendTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_TIME_OUT_MINS:
                            Transmitters[15].TimeoutTime = val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_RSSI:
                            Transmitters[15].RSSI = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_SNR:
                            Transmitters[15].SNR = (short)val[0];
                            break;
                        case DeviceRegsId.REG_TRANSMITTER15_SELF_STATE:
                            Transmitters[15].SelfState = val[0];
                            break;
                        // Any non-zero word means verify mode is on.
                        case DeviceRegsId.REG_IS_VERIFY_MODE:
                            IsVerifyMode = val[0] != 0 ? true : false;
                            break;
                    }
                    // Advancing by the entry's size keeps i and start on the same register, and
                    // lands start on the next entry.
                    start += reg.Size;
                    i += reg.Size;

                }
                else
                {
                    // A register that starts no entry (a reply begun inside a two-register value)
                    // is stepped over on its own.
                    start++;
                    i++;
                }
            }
        }

        #endregion
        /// <summary>
        /// Dispatches a reply by function code. The original request is passed as well, because
        /// read replies do not repeat their start address.
        /// </summary>
        private void CommandRecieve(Message msg, Message initial)
        {
            byte com = msg.Command;

            switch (com)
            {
                case 3:
                case 4:
                    // The start address comes from the first two bytes of the request, high byte
                    // first.
                    int startAddress = (initial.Data[1] | (initial.Data[0] << 8));
                    // Drops the leading byte of the reply data, the Modbus byte count, and keeps
                    // the register bytes.
                    byte[] data = new byte[msg.Data.Count() - 1];
                    Array.Copy(msg.Data, 1, data, 0, data.Length);
                    // Half the byte count gives the register count. An odd trailing byte is left
                    // unread.
                    Command_C3((ushort)startAddress, data.Length / 2, data);
                    break;
                case 6:
                    // A function 6 reply echoes the address and the written word, which are
                    // decoded as a one-register read so the matching property follows the write.
                    startAddress = (msg.Data[1] | (msg.Data[0] << 8));
                    data = new byte[2];
                    data[0] = msg.Data[2];
                    data[1] = msg.Data[3];

                    Command_C3((ushort)startAddress, 1, data);
                    break;
                // Command 66 replies carry a block index in bytes 1 to 4 and the block data from
                // byte 5. Byte 0 is not used here. Replies shorter than 5 bytes are ignored.
                case 66:
                    if (msg.Data.Length >= 5)
                    {
                        // The index is big-endian. For example, 00 00 01 02 gives 258.
                        int numRecordsBlock = msg.Data[1] << (8 * 3);
                        numRecordsBlock |= msg.Data[2] << (8 * 2);
                        numRecordsBlock |= msg.Data[3] << (8);
                        numRecordsBlock |= msg.Data[4] << (8 * 0);
                        // Everything after the five leading bytes is block data, normally 256
                        // bytes.
                        byte[] recordsData = new byte[msg.Data.Count() - 4 - 1];
                        Array.Copy(msg.Data, 5, recordsData, 0, recordsData.Length);

                        // Drops a block that arrives while another one is still being handled.
                        if (!isParsingArchiveBlock)
                        {
                            Command_C66(numRecordsBlock, recordsData);
                        }
                    }
                    break;
                // Function 16 replies carry no register values, so writes made with WriteRegs show
                // up only through the reads that follow them.
                case 16:
                    break;

            }

        }
    }
}
