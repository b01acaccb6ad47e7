/*
 * Drives one LoRa transmitter device over a Modbus-style link: register reads and writes go out
 * through BasicDevice, and the answers come back asynchronously through CommandRecieve, which
 * writes the decoded values into notifying properties. The register map comes from one of several
 * version tables, chosen when ReportServerID is assigned, so that setter must run before any
 * register call. Each high-level method only sends requests; the properties change later, when the
 * matching reply arrives and is dispatched by its command code. The archive readout and the
 * channel scan are chains: each reply handler sends the next request until an end condition is
 * met. Both the archive buffer and the RSSI list are shared by the requesting and the
 * reply-handling methods.
 */
using Hart;
using static Hart.UniversalCommands.Enums;
using HIDDevice;
using Modbus;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace MainApp.ModbusDevices
{
    public class Lora_T_Ti : INotifyPropertyChanged
    {
        public static readonly uint ClassModbusDeviceType = 2757800675;
        public static readonly string ClassDeviceName = "LoRa корпус Т, Ти";
        private static readonly string _classModuleVersion = "1.0.0.0";

        //**************** НАБОРЫ РЕГИСТРОВ В ЗАВИСИМОСТИ ОТ ВЕРСИИ ПРОШИВКИ ****************
        private static readonly string _sSw1_1 = "1.10";
        /// <summary>
        /// Firmware versions are packed with the major number in the high byte and the minor number
        /// in the low byte, so 0x010A prints through SwVersion as "1.10". ReportServerID compares
        /// the reported version against these thresholds.
        /// </summary>
        private static readonly int _iSw1_1 = 0x010A;
        /// <summary>
        /// Each entry is a register id from DeviceRegsId, its start address and its size in 16-bit
        /// registers. Every start address equals the previous start plus the previous size, e.g.
        /// (0,0,2) then (1,2,1) then (2,3,1). Command_C3 walks replies by exactly this chain, so a
        /// gap or an overlap would misalign every later register.
        /// </summary>
        private List<RegInfo> _regInfo1_1 = new List<RegInfo>
        { new RegInfo(0, 0, 2),    new RegInfo(1, 2, 1),   new RegInfo(2, 3, 1),   new RegInfo(3, 4, 2),
            new RegInfo(4, 6, 2),    new RegInfo(5, 8, 1),   new RegInfo(6, 9, 1),   new RegInfo(7, 10, 2),
            new RegInfo(8, 12, 1),   new RegInfo(9, 13, 1),  new RegInfo(10, 14, 2), new RegInfo(11, 16, 2),
            new RegInfo(12, 18, 1),  new RegInfo(13, 19, 2), new RegInfo(14, 21, 2), new RegInfo(15, 23, 2),
            new RegInfo(16, 25, 1),  new RegInfo(17, 26, 1), new RegInfo(18, 27, 2), new RegInfo(19, 29, 2),
            new RegInfo(20, 31, 2), new RegInfo(21, 33, 1), new RegInfo(22, 34, 1), new RegInfo(23, 35, 1),
            new RegInfo(24, 36, 1), new RegInfo(25, 37, 1), new RegInfo(26, 38, 1), new RegInfo(27, 39, 1),
            new RegInfo(28, 40, 2), new RegInfo(29, 42, 1), new RegInfo(30, 43, 1), new RegInfo(31, 44, 4),
            new RegInfo(32, 48, 4), new RegInfo(33, 52, 8), new RegInfo(34, 60, 2), new RegInfo(35, 62, 8),
            new RegInfo(36, 70, 8), new RegInfo(37, 78, 1), new RegInfo(38, 79, 1), new RegInfo(39, 80, 1),
            new RegInfo(40, 81, 1), new RegInfo(41, 82, 1), new RegInfo(42, 83, 1), new RegInfo(43, 84, 1),
            new RegInfo(44, 85, 1), new RegInfo(45, 86, 2), new RegInfo(46, 88, 1), new RegInfo(47, 89, 2),
            new RegInfo(48, 91, 1), new RegInfo(49, 92, 2), new RegInfo(50, 94, 2), new RegInfo(51, 96, 2),
            new RegInfo(52, 98, 2), new RegInfo(53, 100, 2) };

        private static readonly string _sSw1_2 = "1.20";
        /// <summary>
        /// 0x0114 is 1.20: high byte 1, low byte 0x14 = 20. It is also the lowest version for which
        /// the LoRa power, P2P frequency and battery registers are read or written.
        /// </summary>
        private static readonly int _iSw1_2 = 0x0114; //+REG_TRANSMITTER_BATTERY
        /// <summary>
        /// Extends the 1.10 table with ids 54 and 55 (one register each at 102 and 103) and id 56
        /// (two registers at 104), so the map now ends at address 106.
        /// </summary>
        private List<RegInfo> _regInfo1_2 = new List<RegInfo>
        { new RegInfo(0, 0, 2),    new RegInfo(1, 2, 1),   new RegInfo(2, 3, 1),   new RegInfo(3, 4, 2),
            new RegInfo(4, 6, 2),    new RegInfo(5, 8, 1),   new RegInfo(6, 9, 1),   new RegInfo(7, 10, 2),
            new RegInfo(8, 12, 1),   new RegInfo(9, 13, 1),  new RegInfo(10, 14, 2), new RegInfo(11, 16, 2),
            new RegInfo(12, 18, 1),  new RegInfo(13, 19, 2), new RegInfo(14, 21, 2), new RegInfo(15, 23, 2),
            new RegInfo(16, 25, 1),  new RegInfo(17, 26, 1), new RegInfo(18, 27, 2), new RegInfo(19, 29, 2),
            new RegInfo(20, 31, 2), new RegInfo(21, 33, 1), new RegInfo(22, 34, 1), new RegInfo(23, 35, 1),
            new RegInfo(24, 36, 1), new RegInfo(25, 37, 1), new RegInfo(26, 38, 1), new RegInfo(27, 39, 1),
            new RegInfo(28, 40, 2), new RegInfo(29, 42, 1), new RegInfo(30, 43, 1), new RegInfo(31, 44, 4),
            new RegInfo(32, 48, 4), new RegInfo(33, 52, 8), new RegInfo(34, 60, 2), new RegInfo(35, 62, 8),
            new RegInfo(36, 70, 8), new RegInfo(37, 78, 1),  new RegInfo(38, 79, 1), new RegInfo(39, 80, 1),
            new RegInfo(40, 81, 1),  new RegInfo(41, 82, 1),  new RegInfo(42, 83, 1),  new RegInfo(43, 84, 1),
            new RegInfo(44, 85, 1), new RegInfo(45, 86, 2), new RegInfo(46, 88, 1), new RegInfo(47, 89, 2),
            new RegInfo(48, 91, 1), new RegInfo(49, 92, 2), new RegInfo(50, 94, 2), new RegInfo(51, 96, 2),
            new RegInfo(52, 98, 2), new RegInfo(53, 100, 2), new RegInfo(54, 102, 1), new RegInfo(55, 103, 1),
            new RegInfo(56, 104, 2)    //+REG_TRANSMITTER_BATTERY
        };

        private static readonly string _sSw1_8 = "1.80";
        /// <summary>
        /// 0x0150 is 1.80 (0x50 = 80). From this version on, the reed warm-up and LBT registers are
        /// read and written.
        /// </summary>
        private static readonly int _iSw1_8 = 0x0150;  //+REG_REED_WARM_UP_DELAY +REG_LORA_LBT_CAD_ENABLE +REG_LORA_LBT_RSSI +REG_LORA_LBT_SCANTIME
        /// <summary>
        /// Adds ids 57 to 60 as one register each at addresses 106 to 109. WriteMainParams and
        /// WriteLoraParams write these ids as separate blocks.
        /// </summary>
        private List<RegInfo> _regInfo1_8 = new List<RegInfo>
        { new RegInfo(0, 0, 2),    new RegInfo(1, 2, 1),   new RegInfo(2, 3, 1),   new RegInfo(3, 4, 2),
            new RegInfo(4, 6, 2),    new RegInfo(5, 8, 1),   new RegInfo(6, 9, 1),   new RegInfo(7, 10, 2),
            new RegInfo(8, 12, 1),   new RegInfo(9, 13, 1),  new RegInfo(10, 14, 2), new RegInfo(11, 16, 2),
            new RegInfo(12, 18, 1),  new RegInfo(13, 19, 2), new RegInfo(14, 21, 2), new RegInfo(15, 23, 2),
            new RegInfo(16, 25, 1),  new RegInfo(17, 26, 1), new RegInfo(18, 27, 2), new RegInfo(19, 29, 2),
            new RegInfo(20, 31, 2), new RegInfo(21, 33, 1), new RegInfo(22, 34, 1), new RegInfo(23, 35, 1),
            new RegInfo(24, 36, 1), new RegInfo(25, 37, 1), new RegInfo(26, 38, 1), new RegInfo(27, 39, 1),
            new RegInfo(28, 40, 2), new RegInfo(29, 42, 1), new RegInfo(30, 43, 1), new RegInfo(31, 44, 4),
            new RegInfo(32, 48, 4), new RegInfo(33, 52, 8), new RegInfo(34, 60, 2), new RegInfo(35, 62, 8),
            new RegInfo(36, 70, 8), new RegInfo(37, 78, 1),  new RegInfo(38, 79, 1), new RegInfo(39, 80, 1),
            new RegInfo(40, 81, 1),  new RegInfo(41, 82, 1),  new RegInfo(42, 83, 1),  new RegInfo(43, 84, 1),
            new RegInfo(44, 85, 1), new RegInfo(45, 86, 2), new RegInfo(46, 88, 1), new RegInfo(47, 89, 2),
            new RegInfo(48, 91, 1), new RegInfo(49, 92, 2), new RegInfo(50, 94, 2), new RegInfo(51, 96, 2),
            new RegInfo(52, 98, 2), new RegInfo(53, 100, 2), new RegInfo(54, 102, 1), new RegInfo(55, 103, 1),
            new RegInfo(56, 104, 2),    //+REG_TRANSMITTER_BATTERY
            new RegInfo(57, 106, 1), new RegInfo(58, 107, 1), new RegInfo(59, 108, 1), new RegInfo(60, 109, 1)    //+REG_REED_WARM_UP_DELAY +REG_LORA_LBT_CAD_ENABLE +REG_LORA_LBT_RSSI +REG_LORA_LBT_SCANTIME
        };

        private static readonly string _sSw1_9 = "1.90";
        /// <summary>
        /// 0x015A is 1.90 (0x5A = 90).
        /// </summary>
        private static readonly int _iSw1_9 = 0x015A;  //+REG_TRANSMITTER_FW_REVISION +REG_TRANSMITTER_HW_REVISION
        /// <summary>
        /// Adds ids 61 and 62 at 110 and 111. Command_C3 parses them, but none of the read methods
        /// here requests them by id; they arrive through ReadAllRegs.
        /// </summary>
        private List<RegInfo> _regInfo1_9 = new List<RegInfo>
        { new RegInfo(0, 0, 2),    new RegInfo(1, 2, 1),   new RegInfo(2, 3, 1),   new RegInfo(3, 4, 2),
            new RegInfo(4, 6, 2),    new RegInfo(5, 8, 1),   new RegInfo(6, 9, 1),   new RegInfo(7, 10, 2),
            new RegInfo(8, 12, 1),   new RegInfo(9, 13, 1),  new RegInfo(10, 14, 2), new RegInfo(11, 16, 2),
            new RegInfo(12, 18, 1),  new RegInfo(13, 19, 2), new RegInfo(14, 21, 2), new RegInfo(15, 23, 2),
            new RegInfo(16, 25, 1),  new RegInfo(17, 26, 1), new RegInfo(18, 27, 2), new RegInfo(19, 29, 2),
            new RegInfo(20, 31, 2), new RegInfo(21, 33, 1), new RegInfo(22, 34, 1), new RegInfo(23, 35, 1),
            new RegInfo(24, 36, 1), new RegInfo(25, 37, 1), new RegInfo(26, 38, 1), new RegInfo(27, 39, 1),
            new RegInfo(28, 40, 2), new RegInfo(29, 42, 1), new RegInfo(30, 43, 1), new RegInfo(31, 44, 4),
            new RegInfo(32, 48, 4), new RegInfo(33, 52, 8), new RegInfo(34, 60, 2), new RegInfo(35, 62, 8),
            new RegInfo(36, 70, 8), new RegInfo(37, 78, 1),  new RegInfo(38, 79, 1), new RegInfo(39, 80, 1),
            new RegInfo(40, 81, 1),  new RegInfo(41, 82, 1),  new RegInfo(42, 83, 1),  new RegInfo(43, 84, 1),
            new RegInfo(44, 85, 1), new RegInfo(45, 86, 2), new RegInfo(46, 88, 1), new RegInfo(47, 89, 2),
            new RegInfo(48, 91, 1), new RegInfo(49, 92, 2), new RegInfo(50, 94, 2), new RegInfo(51, 96, 2),
            new RegInfo(52, 98, 2), new RegInfo(53, 100, 2), new RegInfo(54, 102, 1), new RegInfo(55, 103, 1),
            new RegInfo(56, 104, 2),    //+REG_TRANSMITTER_BATTERY
            new RegInfo(57, 106, 1), new RegInfo(58, 107, 1), new RegInfo(59, 108, 1), new RegInfo(60, 109, 1), //+REG_REED_WARM_UP_DELAY +REG_LORA_LBT_CAD_ENABLE +REG_LORA_LBT_RSSI +REG_LORA_LBT_SCANTIME
            new RegInfo(61, 110, 1),    //+REG_TRANSMITTER_FW_REVISION
            new RegInfo(62, 111, 1)    //+REG_TRANSMITTER_HW_REVISION
        };

        private static readonly string _sSw1_97 = "1.97";
        /// <summary>
        /// 0x0161 is 1.97 (0x61 = 97). This table adds ids 63 to 73, ending with eight two-register
        /// counters from address 115, and is the first table that ReadStats can use.
        /// </summary>
        private static readonly int _iSw1_97 = 0x0161;  //REG_IS_HAVE_ARCHIVE + REG_TRANSMITTER_MANUFACTURER + REG_TRANSMITTER_DEVICE_TYPE
                                                        //                + REG_COUNT_MEASURE + REG_COUNT_MEASURE_REED + REG_COUNT_RADIO_SEND + REG_FACTORY_COUNT_MEASURE + REG_FACTORY_COUNT_MEASURE_REED + REG_FACTORY_COUNT_RADIO_SEND
                                                        //                + REG_TIME_MEASURE + REG_FACTORY_TIME_MEASURE
        private List<RegInfo> _regInfo1_97 = new List<RegInfo>
        { new RegInfo(0, 0, 2),    new RegInfo(1, 2, 1),   new RegInfo(2, 3, 1),   new RegInfo(3, 4, 2),
            new RegInfo(4, 6, 2),    new RegInfo(5, 8, 1),   new RegInfo(6, 9, 1),   new RegInfo(7, 10, 2),
            new RegInfo(8, 12, 1),   new RegInfo(9, 13, 1),  new RegInfo(10, 14, 2), new RegInfo(11, 16, 2),
            new RegInfo(12, 18, 1),  new RegInfo(13, 19, 2), new RegInfo(14, 21, 2), new RegInfo(15, 23, 2),
            new RegInfo(16, 25, 1),  new RegInfo(17, 26, 1), new RegInfo(18, 27, 2), new RegInfo(19, 29, 2),
            new RegInfo(20, 31, 2), new RegInfo(21, 33, 1), new RegInfo(22, 34, 1), new RegInfo(23, 35, 1),
            new RegInfo(24, 36, 1), new RegInfo(25, 37, 1), new RegInfo(26, 38, 1), new RegInfo(27, 39, 1),
            new RegInfo(28, 40, 2), new RegInfo(29, 42, 1), new RegInfo(30, 43, 1), new RegInfo(31, 44, 4),
            new RegInfo(32, 48, 4), new RegInfo(33, 52, 8), new RegInfo(34, 60, 2), new RegInfo(35, 62, 8),
            new RegInfo(36, 70, 8), new RegInfo(37, 78, 1),  new RegInfo(38, 79, 1), new RegInfo(39, 80, 1),
            new RegInfo(40, 81, 1),  new RegInfo(41, 82, 1),  new RegInfo(42, 83, 1),  new RegInfo(43, 84, 1),
            new RegInfo(44, 85, 1), new RegInfo(45, 86, 2), new RegInfo(46, 88, 1), new RegInfo(47, 89, 2),
            new RegInfo(48, 91, 1), new RegInfo(49, 92, 2), new RegInfo(50, 94, 2), new RegInfo(51, 96, 2),
            new RegInfo(52, 98, 2), new RegInfo(53, 100, 2), new RegInfo(54, 102, 1), new RegInfo(55, 103, 1),
            new RegInfo(56, 104, 2),    //+REG_TRANSMITTER_BATTERY
            new RegInfo(57, 106, 1), new RegInfo(58, 107, 1), new RegInfo(59, 108, 1), new RegInfo(60, 109, 1), //+REG_REED_WARM_UP_DELAY +REG_LORA_LBT_CAD_ENABLE +REG_LORA_LBT_RSSI +REG_LORA_LBT_SCANTIME
            new RegInfo(61, 110, 1),    //+REG_TRANSMITTER_FW_REVISION
            new RegInfo(62, 111, 1),    //+REG_TRANSMITTER_HW_REVISION
            new RegInfo(63, 112, 1),    //REG_IS_HAVE_ARCHIVE
            new RegInfo(64, 113, 1), new RegInfo(65, 114, 1),    //+REG_TRANSMITTER_MANUFACTURER/DEVICE_TYPE
            new RegInfo(66, 115, 2), new RegInfo(67, 117, 2), new RegInfo(68, 119, 2),  //+REG_COUNT_MEASURE/REED + REG_COUNT_RADIO_SEND
            new RegInfo(69, 121, 2), new RegInfo(70, 123, 2), new RegInfo(71, 125, 2),  //+REG_FACTORY_COUNT_MEASURE/REED + REG_FACTORY_COUNT_RADIO_SEND
            new RegInfo(72, 127, 2), new RegInfo(73, 129, 2)   //+REG_TIME_MEASURE + REG_FACTORY_TIME_MEASURE
        };



        /// <summary>
        /// 0x0200 prints as "2.0" because the low byte is 0.
        /// </summary>
        private static readonly string _sSw2_0 = "2.0";
        private static readonly int _iSw2_0 = 0x0200;
        /// <summary>
        /// Holds the same entries as the 1.97 table. A 2.x device therefore uses the same map, only
        /// under its own threshold.
        /// </summary>
        private List<RegInfo> _regInfo2_0 = new List<RegInfo>
        { new RegInfo(0, 0, 2),    new RegInfo(1, 2, 1),   new RegInfo(2, 3, 1),   new RegInfo(3, 4, 2),
            new RegInfo(4, 6, 2),    new RegInfo(5, 8, 1),   new RegInfo(6, 9, 1),   new RegInfo(7, 10, 2),
            new RegInfo(8, 12, 1),   new RegInfo(9, 13, 1),  new RegInfo(10, 14, 2), new RegInfo(11, 16, 2),
            new RegInfo(12, 18, 1),  new RegInfo(13, 19, 2), new RegInfo(14, 21, 2), new RegInfo(15, 23, 2),
            new RegInfo(16, 25, 1),  new RegInfo(17, 26, 1), new RegInfo(18, 27, 2), new RegInfo(19, 29, 2),
            new RegInfo(20, 31, 2), new RegInfo(21, 33, 1), new RegInfo(22, 34, 1), new RegInfo(23, 35, 1),
            new RegInfo(24, 36, 1), new RegInfo(25, 37, 1), new RegInfo(26, 38, 1), new RegInfo(27, 39, 1),
            new RegInfo(28, 40, 2), new RegInfo(29, 42, 1), new RegInfo(30, 43, 1), new RegInfo(31, 44, 4),
            new RegInfo(32, 48, 4), new RegInfo(33, 52, 8), new RegInfo(34, 60, 2), new RegInfo(35, 62, 8),
            new RegInfo(36, 70, 8), new RegInfo(37, 78, 1),  new RegInfo(38, 79, 1), new RegInfo(39, 80, 1),
            new RegInfo(40, 81, 1),  new RegInfo(41, 82, 1),  new RegInfo(42, 83, 1),  new RegInfo(43, 84, 1),
            new RegInfo(44, 85, 1), new RegInfo(45, 86, 2), new RegInfo(46, 88, 1), new RegInfo(47, 89, 2),
            new RegInfo(48, 91, 1), new RegInfo(49, 92, 2), new RegInfo(50, 94, 2), new RegInfo(51, 96, 2),
            new RegInfo(52, 98, 2), new RegInfo(53, 100, 2), new RegInfo(54, 102, 1), new RegInfo(55, 103, 1),
            new RegInfo(56, 104, 2),    //+REG_TRANSMITTER_BATTERY
            new RegInfo(57, 106, 1), new RegInfo(58, 107, 1), new RegInfo(59, 108, 1), new RegInfo(60, 109, 1), //+REG_REED_WARM_UP_DELAY +REG_LORA_LBT_CAD_ENABLE +REG_LORA_LBT_RSSI +REG_LORA_LBT_SCANTIME
            new RegInfo(61, 110, 1),    //+REG_TRANSMITTER_FW_REVISION
            new RegInfo(62, 111, 1),    //+REG_TRANSMITTER_HW_REVISION
            new RegInfo(63, 112, 1),    //REG_IS_HAVE_ARCHIVE
            new RegInfo(64, 113, 1), new RegInfo(65, 114, 1),    //+REG_TRANSMITTER_MANUFACTURER/DEVICE_TYPE
            new RegInfo(66, 115, 2), new RegInfo(67, 117, 2), new RegInfo(68, 119, 2),  //+REG_COUNT_MEASURE/REED + REG_COUNT_RADIO_SEND
            new RegInfo(69, 121, 2), new RegInfo(70, 123, 2), new RegInfo(71, 125, 2),  //+REG_FACTORY_COUNT_MEASURE/REED + REG_FACTORY_COUNT_RADIO_SEND
            new RegInfo(72, 127, 2), new RegInfo(73, 129, 2)   //+REG_TIME_MEASURE + REG_FACTORY_TIME_MEASURE
        };
        //***********************************************************************************

        private BasicDevice _device;
        /// <summary>
        /// Holds the server report; its setter copies the firmware and hardware versions from it
        /// and picks _regInfo.
        /// </summary>
        private ReportServerID _reportServerID;

        /// <summary>
        /// The active register map. It is null until ReportServerID is assigned, and every ReadReg,
        /// ReadRegs, WriteReg, WriteRegs, ReadAllRegs and Command_C3 call looks ids or addresses up
        /// in it.
        /// </summary>
        private List<RegInfo> _regInfo;

        /// <summary>
        /// Packed version (major &lt;&lt; 8 | minor). It is compared against the _iSw thresholds to
        /// decide which optional registers a method touches.
        /// </summary>
        protected int _swVersion;
        protected int _hwVersion;
        protected int _swMetrologVersion;
        protected string _fwCrc = "";
        protected int _fwMetrologCrc;

        protected int _countMeasure;
        protected int _countMeasureReed;
        protected int _countRadioSend;
        protected int _factoryCountMeasure;
        protected int _factoryCountMeasureReed;
        protected int _factoryCountRadioSend;
        protected int _timeMeasure;
        protected int _factoryTimeMeasure;
        private DateTime _time = new DateTime(2000, 1, 1);
        protected int _transmitterMeasureMethod;
        protected int _transmitterUID = 1;
        protected int _transmitterStatus;
        protected int _deviceStatus;

        protected float _transmitterMin;
        protected float _transmitterMax;
        protected float _transmitterBattery = 100;
        protected float _transmitterCurrent;
        protected float _transmitterPercent;
        protected UnitsCodes _transmitterPvSi = (UnitsCodes)252;
        protected float _transmitterPv;
        protected DeviceID _transmitterType = (DeviceID)58203;
        protected float _transmitterLineCurrent;
        protected int _transmitterFwRevision;
        protected int _transmitterHwRevision;
        protected int _transmitterManufacturer;
        protected int _transmitterDeviceType;

        protected bool _isVerifyMode;
        protected bool _isReedActive = true;
        protected int _reedWarmUpTime = 6;
        protected int _thresholdVariable = 2;
        protected bool _isThresholdActiveMin;
        protected bool _isThresholdActiveMax;
        protected float _thresholdMin = 20.0f;
        protected float _thresholdMax = 80.0f;
        protected float _thresholdHyst = 5.0f;
        protected int _transmitterSendType = 1;
        protected int _transmitterWarmUpTime = 14;
        protected int _transmitterMeasureTime = 5;

        protected int _loraSendTime = 5;
        protected string _loraDevEUI = "################";
        protected string _loraAppEUI = "0000000000000000";
        protected string _loraAppKey = "################################";
        protected string _loraDevAddr = "########";
        protected string _loraDevAddrGw = "########";
        protected string _loraNwkSKey = "################################";
        protected string _loraAppSKey = "################################";
        protected int _loraBand = 4;
        protected int _loraJoinType;
        protected int _loraRetransmissionCount = 3;
        protected bool _loraConfirm = true;
        protected bool _loraAdr = true;
        protected int _loraDR;
        protected int _loraFPort = 2;
        protected int _loraJoinDelay = 30;
        protected int _loraJoinCount = 5;
        protected int _loraSendCount = 2;
        protected bool _loraLbtCadEnable;
        protected int _loraLbtRSSI = -80;
        protected int _loraLbtScanTime = 1;

        private bool isAdc4maReaded;
        private float _device4mA;
        private float _device20mA;
        private float _etalon4mA;
        private float _etalon20mA;

        /// <summary>
        /// Filled by Command_C65 from a 0x41 reply and exposed through the RadioStatus properties.
        /// </summary>
        DateTime _radioStatusSendTime = DateTime.Now;
        bool _radioStatusIsLBTCADSuccess;
        bool _radioStatusisSendConfirmed;
        int _radioStatusCount;
        int _radioStatusRSSI;
        int _radioStatusSNR;
        int _loraP2PFreq;

        protected bool _isHaveArchive;
        protected bool _isArchiveReading;

        /// <summary>
        /// Raw archive image: 16384 blocks of 256 bytes each. Command_C69 copies block n to offset
        /// n*256 and refuses any block that would run past the end.
        /// </summary>
        protected byte[] _archive = new byte[256 * 16384];
        /// <summary>
        /// Replaced in full by ArchiveParse with a time-sorted collection, and cleared by
        /// StartReadingArchive.
        /// </summary>
        protected ObservableCollection<ArchiveRecord> _archiveRecords = new ObservableCollection<ArchiveRecord>();
        /// <summary>
        /// One past the highest block number stored so far. ArchiveParse reads exactly this many
        /// 256-byte blocks from _archive and then resets it to 0.
        /// </summary>
        protected int _totalReadedArchiveBlocks;
        /// <summary>
        /// True while Command_C69 is working on a block. CommandRecieve drops 0x45 replies that
        /// arrive during that window.
        /// </summary>
        bool isParsingArchiveBlock;

        public delegate void FreqOfChannelsRcvd();
        /// <summary>
        /// Raised by Command_C67 once the channel frequencies from a 0x43 reply have been merged
        /// into rssiInfo.
        /// </summary>
        public FreqOfChannelsRcvd FreqOfChannelsRcvdEvent;

        /// <summary>
        /// Rebuilt from each 0x42 reply. ReadFreqOfChannels turns its channel numbers into a
        /// bitmap, and Command_C67 later fills in the frequencies of matching channels.
        /// </summary>
        public List<RSSIInfo> rssiInfo = new List<RSSIInfo>();

        int _loraTxPower = 12;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        /// <summary>
        /// Assigning a device hooks CommandRecieve to its connection callbacks. Without that hook,
        /// replies from that connection never reach the parsers, so the parameterless constructor
        /// needs this setter.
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
        /// Must be assigned before any register-level method, because this setter is the only place
        /// _regInfo is chosen. Reading REG_VERSION_FW later updates _swVersion but leaves the
        /// chosen table unchanged.
        /// </summary>
        public ReportServerID ReportServerID
        {
            get { return _reportServerID; }
            set
            {
                _reportServerID = value;
                _swVersion = _reportServerID.FwVersion;
                _hwVersion = _reportServerID.HwVersion;
                // The tests run from oldest to newest and each later match overwrites the earlier
                // one, so the table kept is the newest whose threshold the firmware reaches. E.g.
                // 0x0160 (1.96) passes the 1.20, 1.80 and 1.90 tests and ends on _regInfo1_9. The
                // tests must stay in ascending order. Every version below 0x0114 takes the 1.10
                // table.
                if (_swVersion < _iSw1_2) _regInfo = _regInfo1_1;
                if (_swVersion >= _iSw1_2) _regInfo = _regInfo1_2;
                if (_swVersion >= _iSw1_8) _regInfo = _regInfo1_8;
                if (_swVersion >= _iSw1_9) _regInfo = _regInfo1_9;
                if (_swVersion >= _iSw1_97) _regInfo = _regInfo1_97;
                if (_swVersion >= _iSw2_0) _regInfo = _regInfo2_0;
            }
        }
        public ObservableCollection<ArchiveRecord> ArchiveRecords { get => _archiveRecords; protected set => _archiveRecords = value; }


        public string ClassModuleVersion => _classModuleVersion;

        /// <summary>
        /// Formats the packed version as major.minor, e.g. 0x0161 gives "1.97".
        /// </summary>
        public string SwVersion
        {
            get { return string.Format("{0}.{1}", (_swVersion >> 8), (_swVersion & 0xFF)); }
            set
            {
                // Takes the raw packed number as a decimal string, e.g. "276" for 0x0114, which is
                // how Command_C3 supplies it. A dotted string such as "1.20" cannot be parsed by
                // Convert.ToInt32.
                _swVersion = Convert.ToInt32(value);
                OnPropertyChanged();
            }
        }
        public string HwVersion
        {
            get { return string.Format("{0}.{1}", (_hwVersion >> 8), (_hwVersion & 0xFF)); }
            set
            {
                _hwVersion = Convert.ToInt32(value);
                OnPropertyChanged();
            }
        }
        public string FWCRC
        {
            get { return _fwCrc; }
            set
            {
                _fwCrc = value;
                OnPropertyChanged();
            }
        }
        public string SwMetrologVersion
        {
            get { return string.Format("{0}.{1}", (_swMetrologVersion >> 8), (_swMetrologVersion & 0xFF)); }
            set
            {
                _swMetrologVersion = Convert.ToInt32(value);
                OnPropertyChanged();
            }
        }
        public int FW_MetrologCRC
        {
            get { return _fwMetrologCrc; }
            set
            {
                _fwMetrologCrc = value;
                OnPropertyChanged();
            }
        }

        public int CountMeasure
        {
            get { return _countMeasure; }
            set
            {
                _countMeasure = value;
                OnPropertyChanged();
            }
        }
        public int CountMeasureReed
        {
            get { return _countMeasureReed; }
            set
            {
                _countMeasureReed = value;
                OnPropertyChanged();
            }
        }
        public int CountRadioSend
        {
            get { return _countRadioSend; }
            set
            {
                _countRadioSend = value;
                OnPropertyChanged();
            }
        }
        public int FactoryCountMeasure
        {
            get { return _factoryCountMeasure; }
            set
            {
                _factoryCountMeasure = value;
                OnPropertyChanged();
            }
        }
        public int FactoryCountMeasureReed
        {
            get { return _factoryCountMeasureReed; }
            set
            {
                _factoryCountMeasureReed = value;
                OnPropertyChanged();
            }
        }
        public int FactoryCountRadioSend
        {
            get { return _factoryCountRadioSend; }
            set
            {
                _factoryCountRadioSend = value;
                OnPropertyChanged();
            }
        }
        public int TimeMeasure
        {
            get { return _timeMeasure; }
            set
            {
                _timeMeasure = value;
                OnPropertyChanged();
            }
        }
        public int FactoryTimeMeasure
        {
            get { return _factoryTimeMeasure; }
            set
            {
                _factoryTimeMeasure = value;
                OnPropertyChanged();
            }
        }

        public DateTime Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged();
            }
        }

        public int TransmitterMeasureMethod
        {
            get { return _transmitterMeasureMethod; }
            set
            {
                _transmitterMeasureMethod = value;
                OnPropertyChanged();
            }
        }

        public int TransmitterUID
        {
            get { return _transmitterUID; }
            set
            {
                _transmitterUID = value;
                OnPropertyChanged();
            }
        }
        public int TransmitterStatus
        {
            get { return _transmitterStatus; }
            set
            {
                _transmitterStatus = value;
                OnPropertyChanged();
            }
        }
        public int DeviceStatus
        {
            get { return _deviceStatus; }
            set
            {
                _deviceStatus = value;
                OnPropertyChanged();
            }
        }

        public float TransmitterMin
        {
            get { return _transmitterMin; }
            set
            {
                _transmitterMin = value;
                OnPropertyChanged();
            }
        }
        public float TransmitterMax
        {
            get { return _transmitterMax; }
            set
            {
                _transmitterMax = value;
                OnPropertyChanged();
            }
        }
        public float TransmitterBattery
        {
            get { return _transmitterBattery; }
            set
            {
                _transmitterBattery = value;
                OnPropertyChanged();
            }
        }
        public float TransmitterCurrent
        {
            get { return _transmitterCurrent; }
            set
            {
                _transmitterCurrent = value;
                OnPropertyChanged();
            }
        }
        public float TransmitterPercent
        {
            get { return _transmitterPercent; }
            set
            {
                _transmitterPercent = value;
                OnPropertyChanged();
            }
        }
        public float TransmitterPv
        {
            get { return _transmitterPv; }
            set
            {
                _transmitterPv = value;
                OnPropertyChanged();
            }
        }
        public UnitsCodes TransmitterPvSi
        {
            get { return _transmitterPvSi; }
            set
            {
                _transmitterPvSi = value;
                OnPropertyChanged();
            }
        }
        public DeviceID TransmitterType
        {
            get { return _transmitterType; }
            set
            {
                _transmitterType = value;
                OnPropertyChanged();
            }
        }
        public float TransmitterLineCurrent
        {
            get { return _transmitterLineCurrent; }
            set
            {
                _transmitterLineCurrent = value;
                OnPropertyChanged();
            }
        }
        public int TransmitterFWRevision
        {
            get { return _transmitterFwRevision; }
            set
            {
                _transmitterFwRevision = value;
                OnPropertyChanged();
            }
        }
        public int TransmitterHWRevision
        {
            get { return _transmitterHwRevision; }
            set
            {
                _transmitterHwRevision = value;
                OnPropertyChanged();
            }
        }
        public int TransmitterManufacturer
        {
            get { return _transmitterManufacturer; }
            set
            {
                _transmitterManufacturer = value;
                OnPropertyChanged();
            }
        }
        public int TransmitterDeviceType
        {
            get { return _transmitterDeviceType; }
            set
            {
                _transmitterDeviceType = value;
                OnPropertyChanged();
            }
        }

        public bool IsVerifyMode
        {
            get { return _isVerifyMode; }
            set
            {
                _isVerifyMode = value;
                OnPropertyChanged();
            }
        }
        public bool IsReedActive
        {
            get { return _isReedActive; }
            set
            {
                _isReedActive = value;
                OnPropertyChanged();
            }
        }
        public int ReedWarmUpTime
        {
            get { return _reedWarmUpTime; }
            set
            {
                _reedWarmUpTime = value;
                OnPropertyChanged();
            }
        }
        public int ThresholdVariable
        {
            get { return _thresholdVariable; }
            set
            {
                _thresholdVariable = value;
                OnPropertyChanged();
            }
        }
        public bool IsThresholdActiveMin
        {
            get { return _isThresholdActiveMin; }
            set
            {
                _isThresholdActiveMin = value;
                OnPropertyChanged();
            }
        }
        public bool IsThresholdActiveMax
        {
            get { return _isThresholdActiveMax; }
            set
            {
                _isThresholdActiveMax = value;
                OnPropertyChanged();
            }
        }
        public float ThresholdMin
        {
            get { return _thresholdMin; }
            set
            {
                _thresholdMin = value;
                OnPropertyChanged();
            }
        }
        public float ThresholdMax
        {
            get { return _thresholdMax; }
            set
            {
                _thresholdMax = value;
                OnPropertyChanged();
            }
        }
        public float ThresholdHyst
        {
            get { return _thresholdHyst; }
            set
            {
                _thresholdHyst = value;
                OnPropertyChanged();
            }
        }
        public int TransmitterSendType
        {
            get { return _transmitterSendType; }
            set
            {
                _transmitterSendType = value;
                OnPropertyChanged();
            }
        }
        public int TransmitterWarmUpTime
        {
            get { return _transmitterWarmUpTime; }
            set
            {
                _transmitterWarmUpTime = value;
                OnPropertyChanged();
            }
        }
        public int TransmitterMeasureTime
        {
            get { return _transmitterMeasureTime; }
            set
            {
                _transmitterMeasureTime = value;
                OnPropertyChanged();
            }
        }

        public int LoraSendTime
        {
            get { return _loraSendTime; }
            set
            {
                _loraSendTime = value;
                OnPropertyChanged();
            }
        }
        public string LoraDevEUI
        {
            get { return _loraDevEUI; }
            set
            {
                _loraDevEUI = value;
                OnPropertyChanged();
            }
        }
        public string LoraAppEUI
        {
            get { return _loraAppEUI; }
            set
            {
                _loraAppEUI = value;
                OnPropertyChanged();
            }
        }
        public string LoraAppKey
        {
            get { return _loraAppKey; }
            set
            {
                _loraAppKey = value;
                OnPropertyChanged();
            }
        }
        public string LoraDevAddr
        {
            get { return _loraDevAddr; }
            set
            {
                _loraDevAddr = value;
                OnPropertyChanged();
            }
        }
        public string LoraDevAddrGw
        {
            get { return _loraDevAddrGw; }
            set
            {
                _loraDevAddrGw = value;
                OnPropertyChanged();
            }
        }
        public string LoraNwkSKey
        {
            get { return _loraNwkSKey; }
            set
            {
                _loraNwkSKey = value;
                OnPropertyChanged();
            }
        }
        public string LoraAppSKey
        {
            get { return _loraAppSKey; }
            set
            {
                _loraAppSKey = value;
                OnPropertyChanged();
            }
        }
        public int LoraBand
        {
            get { return _loraBand; }
            set
            {
                _loraBand = value;
                OnPropertyChanged();
            }
        }
        public int LoraJoinType
        {
            get { return _loraJoinType; }
            set
            {
                _loraJoinType = value;
                OnPropertyChanged();
            }
        }
        public int LoraRetransmissionCount
        {
            get { return _loraRetransmissionCount; }
            set
            {
                _loraRetransmissionCount = value;
                OnPropertyChanged();
            }
        }
        public bool LoraConfirm
        {
            get { return _loraConfirm; }
            set
            {
                _loraConfirm = value;
                OnPropertyChanged();
            }
        }
        public bool LoraAdr
        {
            get { return _loraAdr; }
            set
            {
                _loraAdr = value;
                OnPropertyChanged();
            }
        }
        public int LoraDR
        {
            get { return _loraDR; }
            set
            {
                _loraDR = value;
                OnPropertyChanged();
            }
        }
        public int LoraFPort
        {
            get { return _loraFPort; }
            set
            {
                _loraFPort = value;
                OnPropertyChanged();
            }
        }
        public int LoraJoinDelay
        {
            get { return _loraJoinDelay; }
            set
            {
                _loraJoinDelay = value;
                OnPropertyChanged();
            }
        }
        public int LoraJoinCount
        {
            get { return _loraJoinCount; }
            set
            {
                _loraJoinCount = value;
                OnPropertyChanged();
            }
        }
        public int LoraSendCount
        {
            get { return _loraSendCount; }
            set
            {
                _loraSendCount = value;
                OnPropertyChanged();
            }
        }
        public bool LoraLbtCadEnable
        {
            get { return _loraLbtCadEnable; }
            set
            {
                _loraLbtCadEnable = value;
                OnPropertyChanged();
            }
        }
        public int LoraLbtRSSI
        {
            get { return _loraLbtRSSI; }
            set
            {
                _loraLbtRSSI = value;
                OnPropertyChanged();
            }
        }
        public int LoraLbtScanTime
        {
            get { return _loraLbtScanTime; }
            set
            {
                _loraLbtScanTime = value;
                OnPropertyChanged();
            }
        }

        public float Device4mA
        {
            get { return _device4mA; }
            set
            {
                _device4mA = value;
                OnPropertyChanged();
            }
        }
        public float Device20mA
        {
            get { return _device20mA; }
            set
            {
                _device20mA = value;
                OnPropertyChanged();
            }
        }
        public float Etalon4mA
        {
            get { return _etalon4mA; }
            set
            {
                _etalon4mA = value;
                OnPropertyChanged();
            }
        }
        public float Etalon20mA
        {
            get { return _etalon20mA; }
            set
            {
                _etalon20mA = value;
                OnPropertyChanged();
            }
        }

        public DateTime RadioStatusSendTime
        {
            get { return _radioStatusSendTime; }
            set
            {
                _radioStatusSendTime = value;
                OnPropertyChanged();
            }
        }
        public bool RadioStatusIsLBTCADSuccess
        {
            get { return _radioStatusIsLBTCADSuccess; }
            set
            {
                _radioStatusIsLBTCADSuccess = value;
                OnPropertyChanged();
            }
        }
        public bool RadioStatusisSendConfirmed
        {
            get { return _radioStatusisSendConfirmed; }
            set
            {
                _radioStatusisSendConfirmed = value;
                OnPropertyChanged();
            }
        }
        public int RadioStatusisCount
        {
            get { return _radioStatusCount; }
            set
            {
                _radioStatusCount = value;
                OnPropertyChanged();
            }
        }
        public int RadioStatusRSSI
        {
            get { return _radioStatusRSSI; }
            set
            {
                _radioStatusRSSI = value;
                OnPropertyChanged();
            }
        }
        public int RadioStatusSNR
        {
            get { return _radioStatusSNR; }
            set
            {
                _radioStatusSNR = value;
                OnPropertyChanged();
            }
        }
        public int LoraTxPower
        {
            get { return _loraTxPower; }
            set
            {
                _loraTxPower = value;
                OnPropertyChanged();
            }
        }
        public int LoraP2PFreq
        {
            get { return _loraP2PFreq; }
            set
            {
                _loraP2PFreq = value;
                OnPropertyChanged();
            }
        }

        public bool IsHaveArchive
        {
            get { return _isHaveArchive; }
            set
            {
                _isHaveArchive = value;
                OnPropertyChanged();
            }
        }
        public bool IsArchiveReading
        {
            get { return _isArchiveReading; }
            protected set
            {
                _isArchiveReading = value;
                OnPropertyChanged();
            }
        }
        public int TotalReadedArchiveBlocks { get => _totalReadedArchiveBlocks; protected set { _totalReadedArchiveBlocks = value; OnPropertyChanged(); } }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so every setter raises its change
        /// event just by calling this with no argument.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Subscribes to the device's reply callbacks straight away. ReportServerID still has to be
        /// set before registers can be addressed.
        /// </summary>
        public Lora_T_Ti(ref BasicDevice Device)
        {
            _device = Device;
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent += CommandRecieve;
        }

        /// <summary>
        /// Leaves the device unset, so BasicDevice must be assigned before any request is sent or
        /// any reply can be received.
        /// </summary>
        public Lora_T_Ti()
        {
        }
        #endregion

        #region Low Level Functions

        /// <summary>
        /// Each value is the id stored in the first field of the RegInfo tables. The numbering is
        /// positional, so inserting a member would shift every later id away from its table entry.
        /// </summary>
        private enum DeviceRegsId : byte
        {
            REG_DEVICE_ID = 0,
            REG_VERSION_FW,
            REG_VERSION_HW,
            REG_FW_CRC,
            REG_METROLOG_CRC,
            REG_ERROR,
            REG_TRANSMITTER_CHANEL,
            REG_TRANSMITTER_UID,
            REG_TRANSMITTER_TYPE,
            REG_TRANSMITTER_STATUS,
            REG_TRANSMITTER_CURRENT,
            REG_TRANSMITTER_PERCENT,
            REG_TRANSMITTER_VALUE_TYPE,
            REG_TRANSMITTER_VALUE,
            REG_TRANSMITTER_MIN,
            REG_TRANSMITTER_MAX,
            REG_TRANSMITTER_MEASURE_METHOD,
            REG_TRESHOLD_INITIAL_VALUE,
            REG_TRESHOLD_MIN,
            REG_TRESHOLD_MAX,
            REG_TRESHOLD_HYST,
            REG_TRESHOLD_EN_MIN,
            REG_TRESHOLD_EN_MAX,
            REG_TRANSMITTER_SEND_TYPE,
            REG_TRANSMITTER_WARM_UP,
            REG_LORA_SEND_PERIOD,
            REG_TRANSMITTER_MEASURE_PERIOD,
            REG_IS_REED_ACTIVE,
            REG_DETECT_CURRENT,
            REG_LORA_BAND,
            REG_LORA_FPORT,
            REG_LORA_DEVEUI,
            REG_LORA_OTAA_APPEUI,
            REG_LORA_OTAA_APPKEY,
            REG_LORA_ABP_DEVADDR,
            REG_LORA_ABP_NWKSKYE,
            REG_LORA_ABP_APPSKEY,
            REG_LORA_JOIN_MODE,
            REG_LORA_RETRANSMISSION_COUNT,
            REG_LORA_CONFIRM,
            REG_LORA_ADR,
            REG_LORA_DR,
            REG_LORA_JOIN_DELAY,
            REG_LORA_JOIN_RETRY,
            REG_LORA_SEND_BEFORE_REBOOT,
            REG_ACTION_VALUE,
            REG_ACTION_TYPE,
            REG_FACTORY,
            REG_IS_VERIFY_MODE,
            REG_ADC_CURRENT,
            REG_CALIB_DEVICE_4MA,
            REG_CALIB_DEVICE_20MA,
            REG_CALIB_ETALON_4MA,
            REG_CALIB_ETALON_20MA,
            REG_LORA_TXPOWER,
            REG_LORA_P2P_FREQ,
            REG_TRANSMITTER_BATTERY,
            REG_REED_WARM_UP_DELAY,   //57
            REG_LORA_LBT_CAD_ENABLE,  //58
            REG_LORA_LBT_RSSI,        //59
            REG_LORA_LBT_SCANTIME,    //60
            REG_TRANSMITTER_FW_REVISION,    //0x3D 61
            REG_TRANSMITTER_HW_REVISION,    //0x3E 62
            REG_IS_HAVE_ARCHIVE,            //0x3F 63
            REG_TRANSMITTER_MANUFACTURER,   //0x40 64
            REG_TRANSMITTER_DEVICE_TYPE,    //0x41 65
            REG_COUNT_MEASURE,              //0x42 66
            REG_COUNT_MEASURE_REED,         //0x43 67
            REG_COUNT_RADIO_SEND,           //0x44 68
            REG_FACTORY_COUNT_MEASURE,      //0x45 69
            REG_FACTORY_COUNT_MEASURE_REED, //0x46 70
            REG_FACTORY_COUNT_RADIO_SEND,   //0x47 71
            REG_TIME_MEASURE,               //0x48 72
            REG_FACTORY_TIME_MEASURE        //0x49 73
        }

        /// <summary>
        /// Written as the third word of the three-word block that starts at REG_ACTION_VALUE. The
        /// two-register action value occupies the first two words and REG_ACTION_TYPE the third.
        /// </summary>
        enum ActionType : int
        {
            MA_NOTHING = 0x0000,
            MA_WRITE_CONFIG = 0x0001,
            MA_WRITE_FACTORY = 0x0002,
            MA_RESET_FACTORY = 0x0003,
            MA_REBOOT = 0x0004,
            MA_VERIFY_MODE = 0x0005,
            MA_MAKE_MEASURE_AND_TRANSMIT = 0x0006, 
            MA_CALC_CALIBRATION = 0x0007,
            MA_UPDATE_FW = 0x0008,
            MA_RESET_BATTERY = 0x0009,
            MA_ERASE_ARCHIVE = 0x000A,
            MA_SET_TIME = 0x000B,
            MA_END
        }

        /// <summary>
        /// Reads one table entry, using its full size, so a two-register value such as a float
        /// comes back in one request. The reply is decoded by Command_C3 once it arrives.
        /// </summary>
        void ReadReg(DeviceRegsId RegID)
        {
            RegInfo regInfo = _regInfo.Find(item => item.Id == (byte)RegID);

            _device.C3_ReadHoldingRegister(regInfo.StartAddress, regInfo.Size);
        }

        /// <summary>
        /// Requests count consecutive table entries in one read, summing their sizes to get the
        /// register count. Example: starting at REG_LORA_JOIN_MODE (address 78) with count 8 covers
        /// ids 37 to 44, all of size 1, which gives 8 registers from 78. The start id must exist in
        /// the active table, and start plus count must stay inside it.
        /// </summary>
        void ReadRegs(DeviceRegsId startID, ushort count)
        {
            RegInfo startRegInfo = _regInfo.Find(item => item.Id == (byte)startID);
            int startIndex = _regInfo.IndexOf(startRegInfo), endIndex = startIndex + count;
            int regCount = 0;

            for (; startIndex < endIndex; startIndex++)
            {
                regCount += _regInfo[startIndex].Size;
            }

            _device.C3_ReadHoldingRegister(startRegInfo.StartAddress, (ushort)regCount);
        }

        /// <summary>
        /// Uses the single-register write, so only the entry's first register receives value.
        /// </summary>
        void WriteReg(DeviceRegsId RegID, ushort value)
        {
            RegInfo regInfo = _regInfo.Find(item => item.Id == (byte)RegID);

            _device.C6_WriteRegister(regInfo.StartAddress, value);
        }

        /// <summary>
        /// Writes values as one block starting at the entry's address. The array length, not the
        /// table, decides how many registers are overwritten, so the array must line up with the
        /// entry sizes that follow.
        /// </summary>
        void WriteRegs(DeviceRegsId RegID, ushort[] values)
        {
            RegInfo regInfo = _regInfo.Find(item => item.Id == (byte)RegID);

            _device.C16_WriteRegisters(regInfo.StartAddress, values);
        }
        #endregion
        #region High Level Functions

        /// <summary>
        /// Issues six separate reads. Each reply is decoded independently into the matching key
        /// property.
        /// </summary>
        public void ReadLoraKeys()
        {
            ReadReg(DeviceRegsId.REG_LORA_DEVEUI);
            ReadReg(DeviceRegsId.REG_LORA_OTAA_APPEUI);
            ReadReg(DeviceRegsId.REG_LORA_OTAA_APPKEY);

            ReadReg(DeviceRegsId.REG_LORA_ABP_DEVADDR);
            ReadReg(DeviceRegsId.REG_LORA_ABP_NWKSKYE);
            ReadReg(DeviceRegsId.REG_LORA_ABP_APPSKEY);
        }
        /// <summary>
        /// The optional registers are read only when the reported version reaches the table that
        /// defines them; otherwise ReadReg would look up an id that the active map lacks.
        /// </summary>
        public void ReadLoraParams()
        {
            ReadReg(DeviceRegsId.REG_LORA_BAND);
            ReadReg(DeviceRegsId.REG_LORA_JOIN_MODE);
            ReadReg(DeviceRegsId.REG_LORA_RETRANSMISSION_COUNT);
            ReadReg(DeviceRegsId.REG_LORA_CONFIRM);
            ReadReg(DeviceRegsId.REG_LORA_ADR);
            ReadReg(DeviceRegsId.REG_LORA_DR);
            ReadReg(DeviceRegsId.REG_LORA_FPORT);
            ReadReg(DeviceRegsId.REG_LORA_JOIN_DELAY);
            ReadReg(DeviceRegsId.REG_LORA_JOIN_RETRY);
            ReadReg(DeviceRegsId.REG_LORA_SEND_BEFORE_REBOOT);
            if (_swVersion >= _iSw1_2)
            {
                ReadReg(DeviceRegsId.REG_LORA_TXPOWER);
                ReadReg(DeviceRegsId.REG_LORA_P2P_FREQ);
            }
            if (_swVersion >= _iSw1_8)
            {
                ReadReg(DeviceRegsId.REG_LORA_LBT_CAD_ENABLE);
                ReadReg(DeviceRegsId.REG_LORA_LBT_RSSI);
                ReadReg(DeviceRegsId.REG_LORA_LBT_SCANTIME);
            }
        }
        public void ReadDeviceStatus()
        {
            ReadReg(DeviceRegsId.REG_ERROR);
        }
        public void ReadTransmitterStatus()
        {
            ReadReg(DeviceRegsId.REG_TRANSMITTER_STATUS);
        }
        /// <summary>
        /// REG_TRANSMITTER_BATTERY exists only from the 1.20 table and the manufacturer and
        /// device-type ids only from the 1.97 table, hence the two version gates.
        /// </summary>
        public void ReadTransmitterInfo()
        {
            ReadReg(DeviceRegsId.REG_TRANSMITTER_MEASURE_METHOD);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_TYPE);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_UID);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_STATUS);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_VALUE_TYPE);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_MIN);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_MAX);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_CURRENT);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_PERCENT);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_VALUE);
            ReadReg(DeviceRegsId.REG_DETECT_CURRENT);
            if (_swVersion >= _iSw1_2)
            {
                ReadReg(DeviceRegsId.REG_TRANSMITTER_BATTERY);
            }
            if (_swVersion >= _iSw1_97)
            {
                ReadReg(DeviceRegsId.REG_TRANSMITTER_MANUFACTURER);
                ReadReg(DeviceRegsId.REG_TRANSMITTER_DEVICE_TYPE);
            }
        }
        /// <summary>
        /// The reed warm-up register exists from the 1.80 table on, so it is read only for firmware
        /// at or above 0x0150.
        /// </summary>
        public void ReadDeviceParams()
        {
            ReadReg(DeviceRegsId.REG_IS_VERIFY_MODE);
            ReadReg(DeviceRegsId.REG_IS_REED_ACTIVE);
            ReadReg(DeviceRegsId.REG_TRESHOLD_INITIAL_VALUE);
            ReadReg(DeviceRegsId.REG_TRESHOLD_EN_MIN);
            ReadReg(DeviceRegsId.REG_TRESHOLD_EN_MAX);
            ReadReg(DeviceRegsId.REG_TRESHOLD_MIN);
            ReadReg(DeviceRegsId.REG_TRESHOLD_MAX);
            ReadReg(DeviceRegsId.REG_TRESHOLD_HYST);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_SEND_TYPE);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_WARM_UP);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_MEASURE_PERIOD);
            ReadReg(DeviceRegsId.REG_LORA_SEND_PERIOD);
            if (_swVersion >= _iSw1_8)
            {
                ReadReg(DeviceRegsId.REG_REED_WARM_UP_DELAY);
            }
        }
        /// <summary>
        /// Reads the whole map in one request, from address 0 to the end of the last entry. With
        /// the 2.0 table the last entry is (73,129,2), giving 131 registers; with the 1.10 table it
        /// is (53,100,2), giving 102.
        /// </summary>
        public void ReadAllRegs()
        {
            RegInfo endRegInfo = _regInfo.Last<RegInfo>();

            _device.C3_ReadHoldingRegister(0, (ushort)(endRegInfo.StartAddress + endRegInfo.Size));
        }
        /// <summary>
        /// Id 56 is present only in tables from 1.20 on. ReadTransmitterInfo checks the version
        /// before reading it, but this method does not.
        /// </summary>
        public void GetBatteryStatus()
        {
            ReadReg(DeviceRegsId.REG_TRANSMITTER_BATTERY);
        }
        /// <summary>
        /// Eight entries from REG_COUNT_MEASURE: ids 66 to 73, each two registers, so 16 registers
        /// are read from address 115. Only the 1.97 and 2.0 tables contain these ids.
        /// </summary>
        public void ReadStats()
        {
            ReadRegs(DeviceRegsId.REG_COUNT_MEASURE, 8);
        }
        /// <summary>
        /// The two action-value words carry 1 and 0, and the third word is the reset action. The
        /// battery register is then requested again, so the property refreshes when that reply
        /// arrives.
        /// </summary>
        public void ResetBatteryStatus()
        {
            ushort[] writeValues = new ushort[3];
            writeValues[0] = 1;
            writeValues[1] = 0;
            writeValues[2] = (ushort)ActionType.MA_RESET_BATTERY;
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, writeValues);
            ReadReg(DeviceRegsId.REG_TRANSMITTER_BATTERY);
        }
        /// <summary>
        /// Custom command 0x41 with no payload. CommandRecieve hands the reply to Command_C65.
        /// </summary>
        public void ReadRadioStatus()
        {
            _device.C_Custom(0x41, new byte[0]);
        }
        /// <summary>
        /// Custom command 0x42. Its reply rebuilds rssiInfo and then triggers ReadFreqOfChannels,
        /// so one call yields both RSSI values and frequencies.
        /// </summary>
        public void ReadAllRSSI()
        {
            _device.C_Custom(0x42, new byte[0]);
        }
        /// <summary>
        /// Builds a 96-bit channel mask: bit j of byte i marks channel 8*i + j as present in
        /// rssiInfo. With channels 0 and 9 present, d[0] = 0x01 and d[1] = 0x02. Channels above 95
        /// cannot be represented. The mask goes out as command 0x43.
        /// </summary>
        public void ReadFreqOfChannels()
        {
            byte[] d = new byte[12];
            int ch = 0;
            for (int i = 0; i < d.Length; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    ch = j+8*i;
                    if (rssiInfo.Find(x => x.channel == ch) != null)
                        d[i] |= (byte)(1 << j);
                }
            }
            _device.C_Custom(0x43, d);
        }
        /// <summary>
        /// Custom command 0x47. The reply's four bytes after the first are taken as little-endian
        /// Unix seconds and passed to Command_C71.
        /// </summary>
        public void ReadTime()
        {
            _device.C_Custom(0x47, new byte[0]);
        }
        /// <summary>
        /// Converts the time to UTC Unix seconds and truncates them to 32 bits. BitConverter yields
        /// the bytes in machine order, which is little-endian on usual hosts.
        /// </summary>
        public void SetTime(DateTime time)
        {
            byte[] timeBytes = System.BitConverter.GetBytes((Int32)((DateTimeOffset)time.ToUniversalTime()).ToUnixTimeSeconds());

            // Packs the low 16 bits into the first word and the high 16 bits into the second, then
            // adds the set-time action. Example: 1700000000 = 0x6553F100 gives words 0xF100,
            // 0x6553, 0x000B.
            ushort[] writeValues = new ushort[3] { (ushort)(timeBytes[0] + (timeBytes[1] << 8)), (ushort)(timeBytes[2] + (timeBytes[3] << 8)), (ushort)ActionType.MA_SET_TIME };
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, writeValues);
        }

        public void UnlockModbus()
        {

        }
        public void ReadAdcStored()
        {
        }
        /// <summary>
        /// The flag goes in the low action-value word. The verify-mode register (id 48) is read
        /// back afterwards so the property reflects the device's answer rather than the requested
        /// value.
        /// </summary>
        public void SetVerifyMode(bool value)
        {
            ushort[] writeValues = new ushort[3] {(ushort)((value == true) ? 1 : 0), 0, (ushort)(ActionType.MA_VERIFY_MODE)};
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, writeValues);
            ReadReg(DeviceRegsId.REG_IS_VERIFY_MODE);
        }

        /// <summary>
        /// Action with a zero value. Nothing is read back, so no property changes as a result of
        /// this call.
        /// </summary>
        public void MakeMeasureAndSend()
        {
            ushort[] writeValues = new ushort[3] { 0, 0, (ushort)ActionType.MA_MAKE_MEASURE_AND_TRANSMIT };
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, writeValues);
        }

        /// <summary>
        /// Sends the write-config action. This is separate from the register writes, which only
        /// change the live register values.
        /// </summary>
        public void SaveSettings()
        {
            ushort[] writeValues = new ushort[3] { 0, 0, (ushort)ActionType.MA_WRITE_CONFIG };
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, writeValues);
        }
        public void SaveSettingsFactory()
        {

        }
        public void RebootDevice()
        {
            ushort[] writeValues = new ushort[3] { 0, 0, (ushort)ActionType.MA_REBOOT };
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, writeValues);
        }
        public void ResetToFactoryDevice()
        {
            ushort[] writeValues = new ushort[3] { 0, 0, (ushort)ActionType.MA_RESET_FACTORY };
            WriteRegs(DeviceRegsId.REG_ACTION_VALUE, writeValues);
        }

        /// <summary>
        /// Writes the threshold and timing block as one run starting at REG_TRESHOLD_INITIAL_VALUE
        /// (address 26). The values are added in the table's order for ids 17 to 27: variable, min,
        /// max, hysteresis, the two enable flags, send type, warm-up, LoRa send period, measure
        /// period and reed flag. Reordering the Add calls would write values into the wrong
        /// registers. The threshold arguments are written, but the ThresholdMin, ThresholdMax and
        /// ThresholdHyst properties are not.
        /// </summary>
        public void WriteMainParams(float thresholdMin, float thresholdMax, float thresholdHyst)
        {
            List<ushort> writeValues = new List<ushort>();

            writeValues.Add((ushort)ThresholdVariable);
            writeValues.AddRange(_device.GetBytes(thresholdMin));
            writeValues.AddRange(_device.GetBytes(thresholdMax));
            writeValues.AddRange(_device.GetBytes(thresholdHyst));
            writeValues.Add((ushort)((IsThresholdActiveMin == true) ? 1 : 0));
            writeValues.Add((ushort)((IsThresholdActiveMax == true) ? 1 : 0));
            writeValues.Add((ushort)TransmitterSendType);
            writeValues.Add((ushort)TransmitterWarmUpTime);
            writeValues.Add((ushort)LoraSendTime);
            writeValues.Add((ushort)TransmitterMeasureTime);
            writeValues.Add((ushort)((IsReedActive == true) ? 1 : 0));
            // The readback of 11 entries covers 14 registers (the min, max and hysteresis floats
            // take two each), which refreshes all the properties from the device's own values.
            WriteRegs(DeviceRegsId.REG_TRESHOLD_INITIAL_VALUE, writeValues.ToArray());
            ReadRegs(DeviceRegsId.REG_TRESHOLD_INITIAL_VALUE, 11);

            // Id 57 sits at address 106, away from the main block, so the reed warm-up needs its
            // own write and read, and only on 1.80 or later.
            if (_swVersion >= _iSw1_8)
            {
                writeValues = new List<ushort>();
                writeValues.Add((ushort)ReedWarmUpTime);
                WriteRegs(DeviceRegsId.REG_REED_WARM_UP_DELAY, writeValues.ToArray());
                ReadRegs(DeviceRegsId.REG_REED_WARM_UP_DELAY, 1);
            }
        }
        public void WriteLoraBand()
        {
            List<ushort> writeValues = new List<ushort>();

            writeValues.Add((ushort)LoraBand);
            WriteRegs(DeviceRegsId.REG_LORA_BAND, writeValues.ToArray());
            ReadRegs(DeviceRegsId.REG_LORA_BAND, 1);
        }
        /// <summary>
        /// Writes three blocks, each gated by the version that introduced it. Each block is read
        /// back so the properties show what the device accepted.
        /// </summary>
        public void WriteLoraParams()
        {
            List<ushort> writeValues = new List<ushort>();

            writeValues.Add((ushort)LoraJoinType);
            writeValues.Add((ushort)LoraRetransmissionCount);
            writeValues.Add((ushort)((LoraConfirm == true) ? 1 : 0));
            writeValues.Add((ushort)((LoraAdr == true) ? 1 : 0));
            writeValues.Add((ushort)LoraDR);
            writeValues.Add((ushort)LoraJoinDelay);
            writeValues.Add((ushort)LoraJoinCount);
            writeValues.Add((ushort)LoraSendCount);
            // Eight single-register values for ids 37 to 44, from address 78: join mode,
            // retransmission count, confirm, ADR, data rate, join delay, join retry and
            // send-before-reboot. The Add order above must match this sequence.
            WriteRegs(DeviceRegsId.REG_LORA_JOIN_MODE, writeValues.ToArray());
            ReadRegs(DeviceRegsId.REG_LORA_JOIN_MODE, 8);

            // Ids 54 and 55 at addresses 102 and 103 are adjacent, so TX power and the P2P
            // frequency go out as one two-word write.
            if (_swVersion >= _iSw1_2)
            {
                writeValues = new List<ushort>();
                writeValues.Add((ushort)LoraTxPower);
                writeValues.Add((ushort)LoraP2PFreq);
                WriteRegs(DeviceRegsId.REG_LORA_TXPOWER, writeValues.ToArray());
                ReadRegs(DeviceRegsId.REG_LORA_TXPOWER, 2);
            }

            // Ids 58 to 60 at 107 to 109. The RSSI threshold is cast to ushort, so -80 is sent as
            // 0xFFB0; Command_C3 turns it back into a signed value on readback.
            if (_swVersion >= _iSw1_8)
            {
                writeValues = new List<ushort>();
                writeValues.Add((ushort)((LoraLbtCadEnable == true) ? 1 : 0));
                writeValues.Add((ushort)LoraLbtRSSI);
                writeValues.Add((ushort)LoraLbtScanTime);
                WriteRegs(DeviceRegsId.REG_LORA_LBT_CAD_ENABLE, writeValues.ToArray());
                ReadRegs(DeviceRegsId.REG_LORA_LBT_CAD_ENABLE, 3);
            }

        }
        public void WriteAdcCalibration(float etalon4mA, float etalon20mA, float device4mA, float device20mA)
        {
        }
        public void WriteLoopParams(int uid, int deviceType, int si, float min, float max)
        {

        }
        public void CalcAdcCoeffs()
        {
        }
        public void ReadAdcCurrent4mA()
        {
        }
        public void ReadAdcCurrent20mA()
        {
        }
        public void EnterBootloader()
        {

        }
        public void EraseArchive()
        {
        }
        /// <summary>
        /// Clears the previous records and the whole buffer, then requests block 0. Every later
        /// block is requested by Command_C69 as each reply is stored. The flag has to be set before
        /// the request, because Command_C69 discards blocks while it is false.
        /// </summary>
        public void StartReadingArchive()
        {
            ArchiveRecords.Clear();
            Array.Clear(_archive, 0, _archive.Length);
            IsArchiveReading = true;
            ReadRecordsBlock(0);
        }
        /// <summary>
        /// Parses whatever blocks have been stored so far, then clears both flags. Any block reply
        /// arriving afterwards is ignored by Command_C69.
        /// </summary>
        public void StopReadingArchive()
        {
            ArchiveParse();
            IsArchiveReading = false;
            isParsingArchiveBlock = false;
        }

        /// <summary>
        /// Splits the stored blocks into 32-byte records, eight per block, and keeps only the
        /// records whose stored CRC matches.
        /// </summary>
        private void ArchiveParse()
        {
            // Detaching the handler means no reply is dispatched, and so no block is written into
            // _archive, while the buffer is being walked. It is attached again at the end.
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent -= CommandRecieve;

            byte[] recordsBuffer = new byte[32];
            ObservableCollection<ArchiveRecord> ar = new ObservableCollection<ArchiveRecord>();

            for (int i = 0; i < (TotalReadedArchiveBlocks * 256); i += recordsBuffer.Length)
            {
                Array.Copy(_archive, i, recordsBuffer, 0, recordsBuffer.Length);

                // The last four bytes of a record are its stored checksum, read little-endian by
                // BitConverter. Crc32 is computed over the preceding 28 bytes.
                UInt32 CRCGeted = BitConverter.ToUInt32(recordsBuffer, recordsBuffer.Length - 4);
                UInt32 CRCCalc = Crc32.Get(recordsBuffer, 0, recordsBuffer.Length - 4);
                // The record is built before the check but added only when the checksums agree, so
                // a blank or damaged slot is skipped.
                var Test = new ArchiveRecord(recordsBuffer, 0);
                if (CRCGeted == CRCCalc)
                    ar.Add(Test);
            }

            // Records are sorted by Time, because block order need not be chronological. The new
            // collection replaces the old one through a setter that raises no change notification.
            ArchiveRecords = new ObservableCollection<ArchiveRecord>(ar.OrderBy(i => i.Time));

            TotalReadedArchiveBlocks = 0;
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent += CommandRecieve;
        }
        /// <summary>
        /// Sends the block number big-endian under command 0x45. Example: 258 becomes 00 00 01 02.
        /// The reply echoes the number, and CommandRecieve decodes it the same way.
        /// </summary>
        public void ReadRecordsBlock(int numRecordsBlock)
        {
            var data = new byte[4];
            data[0] = (byte)((numRecordsBlock >> 24) & 0xFF);
            data[1] = (byte)((numRecordsBlock >> 16) & 0xFF);
            data[2] = (byte)((numRecordsBlock >> 8) & 0xFF);
            data[3] = (byte)(numRecordsBlock & 0xFF);
            _device.C_Custom(0x45, data);
        }

        /// <summary>
        /// Layout after framing: bytes 0-3 are little-endian Unix seconds, 4-5 milliseconds, 6 the
        /// LBT/CAD result flag, 7 the confirmed-send flag, 8 a count, 9-10 RSSI and 11-12 SNR.
        /// CommandRecieve guarantees at least 13 bytes.
        /// </summary>
        private void Command_C65(byte[] data)
        {
            int unixTime = data[0];
            unixTime |= data[1] << 8;
            unixTime |= data[2] << 16;
            unixTime |= data[3] << 24;

            // The low byte is taken first, then the high byte is ORed in, giving a 16-bit
            // millisecond value.
            short unixTimeMs = (short)(data[4]);
            unixTimeMs |= (short)(data[5] << 8);
            DateTime time;

            DateTime dt = new DateTime(1970, 1, 1, 0,0, 00, DateTimeKind.Utc);
            dt = dt.AddSeconds(unixTime);
            dt = dt.AddMilliseconds(unixTimeMs);
            // Seconds and milliseconds are added to the UTC epoch and then converted to local time
            // for display.
            time = dt.ToLocalTime();
            RadioStatusSendTime = time;

            RadioStatusIsLBTCADSuccess = data[6] == 0x01 ? true : false;
            RadioStatusisSendConfirmed = data[7] == 0x01 ? true : false;

            RadioStatusisCount = data[8];

            // The high byte is cast to short before the OR, so its sign carries into the int. For
            // bytes B0 FF the first line gives 0xB0, the second ORs in -256 (0xFFFFFF00), and the
            // result is -80. SNR is decoded the same way.
            RadioStatusRSSI = (short)data[9];
            RadioStatusRSSI |= (short)(data[10] << 8);
            RadioStatusSNR = (short)data[11];
            RadioStatusSNR |= (short)(data[12] << 8);
        }

        /// <summary>
        /// Five-byte entries: a channel byte, then a little-endian Int32 frequency in hertz. Only
        /// channels already in rssiInfo are updated; unknown channels are dropped.
        /// </summary>
        private void Command_C67(byte[] data)
        {
            for(int i=0; i < data.Length; i += 5)
            {
                int ch = data[i + 0] * 1;
                int freq = BitConverter.ToInt32(data, i+1);

                for(int j=0; j<rssiInfo.Count; j++)
                {
                    if(rssiInfo[j].channel == ch)
                    {
                        rssiInfo[j].freq = freq;
                        // Splits the frequency into whole megahertz and a remainder. For
                        // 868100000, f1 = 868 and f2 = 100000, and f2/1000 = 100, giving
                        // "868.100".
                        int f1 = freq / 1000000;
                        int f2 = freq - f1 * 1000000;
                        rssiInfo[j].freqString = $"{f1}.{f2/1000}";
                        break;
                    }
                }

            }
            FreqOfChannelsRcvdEvent?.Invoke();
        }
        /// <summary>
        /// Three-byte entries: a channel byte, then a little-endian Int16 RSSI. The list is cleared
        /// first, so it always reflects only the latest scan.
        /// </summary>
        private void Command_C66(byte[] data)
        {
            rssiInfo.Clear();
            for (int i = 0; i < data.Length; i += 3)
            {
                rssiInfo.Add(new RSSIInfo()
                {
                    channel = data[i + 0],
                    rssi = BitConverter.ToInt16(data, i + 1)
                });
            }
            // Immediately asks for the frequencies of the channels just listed; Command_C67
            // handles that reply.
            ReadFreqOfChannels(); 
        }
        /// <summary>
        /// Stores one archive block and decides whether to continue. Reading stops on an all-0x00
        /// or all-0xFF block, or after block 16383. Otherwise the next block is requested, so the
        /// whole readout runs one request and one reply at a time.
        /// </summary>
        private void Command_C69(int numRecordsBlock, byte[] data)
        {
            // Set first so that CommandRecieve drops any 0x45 reply that overlaps this call. Every
            // exit path clears it again.
            isParsingArchiveBlock = true;
            if (!IsArchiveReading)
            {
                isParsingArchiveBlock = false;
                return;
            }
            // Refuses a block that would overflow the 4 MiB buffer. Example: block 16383 with 257
            // bytes ends at 16383*256 + 257, which is past 16384*256.
            if ((numRecordsBlock * 256 + data.Length) > _archive.Length)
            {
                isParsingArchiveBlock = false;
                return;
            }

            Array.Copy(data, 0, _archive, (numRecordsBlock * 256), data.Length);
            // Marks how far ArchiveParse must read. Block 4 gives 5, i.e. 1280 bytes.
            TotalReadedArchiveBlocks = numRecordsBlock + 1;

            // An all-0x00 or all-0xFF block is treated as the end of the archive. An empty payload
            // also passes All, so it ends the readout too. The end block itself is still counted
            // and parsed, but its records are kept only if their CRC matches.
            bool check1 = data.All(x => x == 0x00);
            bool check2 = data.All(x => x == 0xFF);

            if (check1 || check2)
            {
                ArchiveParse();
                IsArchiveReading = false;
                isParsingArchiveBlock = false;
                return;
            }
            else
            {
                // 16383 is the last block index that fits the buffer, so the chain stops and
                // parses after storing it.
                if (numRecordsBlock < (16384 - 1))
                {
                    isParsingArchiveBlock = false;
                    ReadRecordsBlock(numRecordsBlock + 1);
                }
                else
                {
                    ArchiveParse();
                    IsArchiveReading = false;
                    isParsingArchiveBlock = false;
                    return;
                }
            }
        }
        /// <summary>
        /// Turns 32-bit Unix seconds into local time and publishes it through Time, which raises
        /// PropertyChanged.
        /// </summary>
        private void Command_C71(int unixTime)
        {
            TimeSpan output = DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime.ToLocalTime()
                               - 
                              DateTimeOffset.FromUnixTimeSeconds(unixTime).UtcDateTime;

            DateTime time;
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dt = dt.AddSeconds(unixTime);
            time = dt.ToLocalTime();

            Time = time;
        }

        /// <summary>
        /// Decodes a register reply starting at startAddress. The reply must begin exactly at a
        /// table entry's start address and cover whole entries, because the walk jumps by each
        /// entry's size. Entries without a case (device id, channel, action, factory, ADC and
        /// calibration ids) are stepped over but still use up their registers.
        /// </summary>
        private void Command_C3(ushort startAddress, int regCount, byte[] data)
        {
            ushort[] registers = new ushort[regCount];
            // Register bytes arrive big-endian: bytes 0x01 0x14 become 0x0114.
            for (int i = 0, j = 0; i < regCount; i++, j += 2)
                registers[i] = (ushort)((data[j] << 8) | data[j + 1]);
            RegInfo regInfo;
            // start follows the absolute address and i the index into the reply. Both advance by
            // the size of the entry just found, so a reply from address 78 with 8 registers hits
            // ids 37 to 44 in turn.
            for (int i = 0, start = startAddress; i < registers.Length; i += regInfo.Size, start += regInfo.Size)
            {
                regInfo = _regInfo.Find(item => item.StartAddress == start);
                ushort[] regs = new ushort[regInfo.Size];
                Array.Copy(registers, i, regs, 0, regInfo.Size);

                switch (regInfo.Id)
                {
                    case (byte)DeviceRegsId.REG_VERSION_FW:
                        // Passed as a decimal string because the SwVersion setter parses with
                        // Convert.ToInt32; 0x0114 becomes "276".
                        SwVersion = Convert.ToString(regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_VERSION_HW:
                        HwVersion = Convert.ToString(regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_FW_CRC:
                        // The two words are reversed so the second register leads the hex string,
                        // which then gets a "0x" prefix.
                        Array.Reverse(regs);
                        FWCRC = "0x" + _device.ByteArrayToHexString(regs);
                        break;
                    case (byte)DeviceRegsId.REG_METROLOG_CRC:
                        // The low word comes first: {0x0001, 0x0002} gives 0x00020001 = 131073.
                        FW_MetrologCRC = (regs[0] | (regs[1] << 16));
                        break;
                    case (byte)DeviceRegsId.REG_ERROR:
                        DeviceStatus = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_MEASURE_METHOD:
                        TransmitterMeasureMethod = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_STATUS:
                        TransmitterStatus = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_TYPE:
                        // The register value is ORed with a fixed high mask before the cast, so
                        // 0x0001 becomes 0xE301.
                        TransmitterType = (DeviceID)(regs[0] | 0xE300);
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_UID:
                        TransmitterUID = (regs[0] | (regs[1] << 16));
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_VALUE_TYPE:
                        TransmitterPvSi = (UnitsCodes)(regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_MIN:
                        // Passes the second register first to GetSingle. The same word order is
                        // used for every float register below.
                        TransmitterMin = _device.GetSingle(regs[1], regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_MAX:
                        TransmitterMax = _device.GetSingle(regs[1], regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_CURRENT:
                        TransmitterCurrent = _device.GetSingle(regs[1], regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_PERCENT:
                        TransmitterPercent = _device.GetSingle(regs[1], regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_VALUE:
                        TransmitterPv = _device.GetSingle(regs[1], regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_DETECT_CURRENT:
                        TransmitterLineCurrent = _device.GetSingle(regs[1], regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_IS_VERIFY_MODE:
                        IsVerifyMode = regs[0] != 0;
                        break;
                    case (byte)DeviceRegsId.REG_IS_REED_ACTIVE:
                        IsReedActive = regs[0] != 0;
                        break;
                    case (byte)DeviceRegsId.REG_TRESHOLD_INITIAL_VALUE:
                        ThresholdVariable = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_TRESHOLD_EN_MIN:
                        IsThresholdActiveMin = regs[0] != 0;
                        break;
                    case (byte)DeviceRegsId.REG_TRESHOLD_EN_MAX:
                        IsThresholdActiveMax = regs[0] != 0;
                        break;
                    case (byte)DeviceRegsId.REG_TRESHOLD_MIN:
                        ThresholdMin = _device.GetSingle(regs[1], regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_TRESHOLD_MAX:
                        ThresholdMax = _device.GetSingle(regs[1], regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_TRESHOLD_HYST:
                        ThresholdHyst = _device.GetSingle(regs[1], regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_SEND_TYPE:
                        TransmitterSendType = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_WARM_UP:
                        TransmitterWarmUpTime = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_MEASURE_PERIOD:
                        TransmitterMeasureTime = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_SEND_PERIOD:
                        LoraSendTime = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_DEVEUI:
                        // Key registers are byte-swapped before being formatted as hex, so the
                        // text matches the device's byte order.
                        regs = _device.SwapBytes(regs);
                        LoraDevEUI = _device.ByteArrayToHexString(regs);
                        break;
                    case (byte)DeviceRegsId.REG_LORA_OTAA_APPEUI:
                        regs = _device.SwapBytes(regs);
                        LoraAppEUI = _device.ByteArrayToHexString(regs);
                        break;
                    case (byte)DeviceRegsId.REG_LORA_OTAA_APPKEY:
                        regs = _device.SwapBytes(regs);
                        LoraAppKey = _device.ByteArrayToHexString(regs);
                        break;
                    case (byte)DeviceRegsId.REG_LORA_ABP_DEVADDR:
                        // LoraDevAddrGw gets the decimal text of the 32-bit value, taking the low
                        // word first, before swapping. LoraDevAddr gets the hex of the swapped
                        // words.
                        LoraDevAddrGw = (((uint)(regs[0]) | (uint)(regs[1]) << 16)).ToString();
                        regs = _device.SwapBytes(regs);
                        LoraDevAddr = _device.ByteArrayToHexString(regs);
                        break;
                    case (byte)DeviceRegsId.REG_LORA_ABP_NWKSKYE:
                        regs = _device.SwapBytes(regs);
                        LoraNwkSKey = _device.ByteArrayToHexString(regs);
                        break;
                    case (byte)DeviceRegsId.REG_LORA_ABP_APPSKEY:
                        regs = _device.SwapBytes(regs);
                        LoraAppSKey = _device.ByteArrayToHexString(regs);
                        break;
                    case (byte)DeviceRegsId.REG_LORA_BAND:
                        LoraBand = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_JOIN_MODE:
                        LoraJoinType = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_RETRANSMISSION_COUNT:
                        LoraRetransmissionCount = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_CONFIRM:
                        LoraConfirm = regs[0] != 0;
                        break;
                    case (byte)DeviceRegsId.REG_LORA_ADR:
                        LoraAdr = regs[0] != 0;
                        break;
                    case (byte)DeviceRegsId.REG_LORA_DR:
                        LoraDR = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_FPORT:
                        LoraFPort = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_JOIN_DELAY:
                        LoraJoinDelay = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_JOIN_RETRY:
                        LoraJoinCount = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_SEND_BEFORE_REBOOT:
                        LoraSendCount = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_TXPOWER:
                        LoraTxPower = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_P2P_FREQ:
                        LoraP2PFreq = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_BATTERY:
                        TransmitterBattery = _device.GetSingle(regs[1], regs[0]);
                        break;
                    case (byte)DeviceRegsId.REG_REED_WARM_UP_DELAY:
                        ReedWarmUpTime = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_LBT_CAD_ENABLE:
                        LoraLbtCadEnable = regs[0] != 0;
                        break;
                    case (byte)DeviceRegsId.REG_LORA_LBT_RSSI:
                        // The cast through Int16 sign-extends the raw register: 0xFFB0 becomes
                        // -80, which matches how WriteLoraParams sends it.
                        LoraLbtRSSI = (int)(Int16)regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_LORA_LBT_SCANTIME:
                        LoraLbtScanTime = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_FW_REVISION:
                        TransmitterFWRevision = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_HW_REVISION:
                        TransmitterHWRevision = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_IS_HAVE_ARCHIVE:
                        IsHaveArchive = regs[0] != 0;
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_MANUFACTURER:
                        TransmitterManufacturer = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_TRANSMITTER_DEVICE_TYPE:
                        TransmitterDeviceType = regs[0];
                        break;
                    case (byte)DeviceRegsId.REG_COUNT_MEASURE:
                        // Each counter is two registers with the low word first: {0x86A0, 0x0001}
                        // gives 100000.
                        CountMeasure = (int)(regs[0] | (regs[1] << 16));
                        break;
                    case (byte)DeviceRegsId.REG_COUNT_MEASURE_REED:
                        CountMeasureReed = (int)(regs[0] | (regs[1] << 16));
                        break;
                    case (byte)DeviceRegsId.REG_COUNT_RADIO_SEND:
                        CountRadioSend = (int)(regs[0] | (regs[1] << 16));
                        break;
                    case (byte)DeviceRegsId.REG_FACTORY_COUNT_MEASURE:
                        FactoryCountMeasure = (int)(regs[0] | (regs[1] << 16));
                        break;
                    case (byte)DeviceRegsId.REG_FACTORY_COUNT_MEASURE_REED:
                        FactoryCountMeasureReed = (int)(regs[0] | (regs[1] << 16));
                        break;
                    case (byte)DeviceRegsId.REG_FACTORY_COUNT_RADIO_SEND:
                        FactoryCountRadioSend = (int)(regs[0] | (regs[1] << 16));
                        break;
                    case (byte)DeviceRegsId.REG_TIME_MEASURE:
                        // The raw count is divided by 10 using integer division, so 1234 becomes
                        // 123.
                        TimeMeasure = (int)(regs[0] | (regs[1] << 16))/10;
                        break;
                    case (byte)DeviceRegsId.REG_FACTORY_TIME_MEASURE:
                        FactoryTimeMeasure = (int)(regs[0] | (regs[1] << 16))/10;
                        break;
                }
            }
        }

        /// <summary>
        /// Single entry point for every reply on the connection, dispatched by command code. msg is
        /// the reply and initial the request it answers; the register cases need the request to
        /// recover the start address.
        /// </summary>
        private void CommandRecieve(Message msg, Message initial)
        {
            byte cmd = msg.Command;
            Int32 numRecordsBlock;
            switch (cmd)
            {
                // Byte 0 is skipped; bytes 1 to 4 hold little-endian seconds. A reply of fewer
                // than 5 bytes is ignored.
                case 0x47:
                    if (msg.Data.Length >= 5)
                    {
                        int i = (int)(msg.Data[1]);
                        i |= msg.Data[2] << 8;
                        i |= msg.Data[3] << 16;
                        i |= msg.Data[4] << 24;
                        Command_C71(i);
                    }
                    break;
                // The start address is taken big-endian from the request's first two bytes. The
                // reply's first byte (the Modbus byte count) is dropped, and the remaining bytes,
                // two per register, go to Command_C3.
                case 0x03:
                case 0x04:
                    int startAddress = (initial.Data[1] | (initial.Data[0] << 8));
                    byte[] dataC3 = new byte[msg.Data.Count() - 1];
                    Array.Copy(msg.Data, 1, dataC3, 0, dataC3.Length);
                    Command_C3((ushort)startAddress, dataC3.Length / 2, dataC3);
                    break;
                // A single-register write echoes the address and value, so the echo is decoded
                // like a one-register read. This keeps the property in step with a WriteReg call.
                case 0x06:
                    int register = (msg.Data[1] | (msg.Data[0] << 8));
                    byte[] dataC6 = new byte[2];
                    dataC6[0] = msg.Data[2];
                    dataC6[1] = msg.Data[3];
                    Command_C3((ushort)register, 1, dataC6);
                    break;
                case 0x41:
                    // The first byte and the last two bytes are dropped; Command_C65 needs 13
                    // bytes between them, so shorter replies are ignored.
                    if (msg.Data.Length < 16)
                        break;
                    byte[] dataC65 = new byte[msg.Data.Count() - 1 - 2];
                    Array.Copy(msg.Data, 1, dataC65, 0, dataC65.Length);
                    Command_C65(dataC65);
                    break;
                // Like the 0x41 and 0x43 cases, this drops the first byte and the last two before
                // handing the payload on. Replies shorter than 3 bytes are ignored.
                case 0x42:
                    if (msg.Data.Length < 3)
                        break;
                    byte[] dataC66 = new byte[msg.Data.Count() - 1 - 2];
                    Array.Copy(msg.Data, 1, dataC66, 0, dataC66.Length);
                    Command_C66(dataC66);
                    break;
                case 0x43:
                    if (msg.Data.Length < 3)
                        break;
                    byte[] dataC67 = new byte[msg.Data.Count() - 1 - 2];
                    Array.Copy(msg.Data, 1, dataC67, 0, dataC67.Length);
                    Command_C67(dataC67); 
                    break;
                // Bytes 1 to 4 hold the big-endian block number, and everything from byte 5 to the
                // end is block data.
                case 0x45:
                    if (msg.Data.Length < 5)
                        break;
                    numRecordsBlock = (Int32)(msg.Data[1] << 24);
                    numRecordsBlock |= (Int32)(msg.Data[2] << 16);
                    numRecordsBlock |= (Int32)(msg.Data[3] << 8);
                    numRecordsBlock |= (Int32)(msg.Data[4]);
                    byte[] dataC69 = new byte[msg.Data.Count() - 4 - 1];
                    Array.Copy(msg.Data, 5, dataC69, 0, dataC69.Length);
                    // A block that arrives while the previous one is still being handled is
                    // dropped rather than queued.
                    if (!isParsingArchiveBlock)
                        Command_C69(numRecordsBlock, dataC69);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// One 32-byte archive entry decoded by ArchiveParse. ArchiveParse orders records by their
        /// Time property, and CompareTo compares by the same value.
        /// </summary>
        public class ArchiveRecord : IComparable
        {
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
            private int _errorFlags;
            private int _crc;

            public int ID { get => _id; protected set => _id = value; }
            public DateTime Time { get => _time; protected set => _time = value; }
            public string Type { get => _type; protected set => _type = value; }
            public int SerialNumber { get => _serialNumber; protected set => _serialNumber = value; }
            public int Status { get => _status; protected set => _status = value; }
            public UnitsCodes ValueType { get => _valueType; set => _valueType = value; }
            public float Value { get => _value; protected set => _value = value; }
            public float Percent { get => _percent; protected set => _percent = value; }
            public float Current { get => _current; protected set => _current = value; }
            public byte Battery { get => _battery; protected set => _battery = value; }
            public int ErrorFlags { get => _errorFlags; protected set => _errorFlags = value; }

            public ArchiveRecord()
            {
            }

            /// <summary>
            /// Offsets: 0-3 id, 4 type code, 5-7 serial, 8-11 Unix seconds, 12 status, 13 unit
            /// code, 14-17 value, 18-21 percent, 22-25 current, 26 battery, 27 error flags, 28-31
            /// checksum. The multi-byte fields are read with BitConverter in little-endian order,
            /// so the record needs 32 bytes from offset.
            /// </summary>
            public ArchiveRecord(byte[] data, int offset)
            {
                ID = BitConverter.ToInt32(data, offset);
                // A type byte outside 0x57 to 0x5B leaves Type as the empty string.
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
                }
                // The serial is a 24-bit little-endian value: bytes 01 02 03 give 0x030201 =
                // 197121.
                SerialNumber = data[offset + 5] + (data[offset + 6] << 8) + (data[offset + 7] << 16);
                // The seconds are converted to local time, matching how Command_C71 and
                // Command_C65 show device times.
                Time = DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToInt32(data, offset + 8)).LocalDateTime;
                Status = data[offset + 12];
                ValueType = (UnitsCodes)data[offset + 13];
                Value = BitConverter.ToSingle(data, offset + 14);
                Percent = BitConverter.ToSingle(data, offset + 18);
                Current = BitConverter.ToSingle(data, offset + 22);
                Battery = data[offset + 26];
                ErrorFlags = data[offset + 27];
                _crc = BitConverter.ToInt32(data, offset + 28);
            }

            /// <summary>
            /// Orders records by time alone, so two records with equal times compare as 0. The
            /// argument must be an ArchiveRecord, or the cast throws.
            /// </summary>
            public int CompareTo(object obj)
            {
                DateTime otherTime = ((ArchiveRecord)obj).Time;
                if (Time == otherTime)
                    return 0;
                if (Time < otherTime)
                    return -1;
                if (Time > otherTime)
                    return 1;
                return 0;
            }
        }

        /// <summary>
        /// channel and rssi come from a 0x42 reply. freq and freqString stay unset until a 0x43
        /// reply lists that channel.
        /// </summary>
        public class RSSIInfo
        {
            public int channel;
            public int rssi;
            public int freq;
            public string freqString;
        }

        /// <summary>
        /// Values of the registers behind the form's option lists. Those shown by list position
        /// (measure method, threshold variable, send type) count from 0. The band keeps the
        /// class's default 4 for EU868; no file gives RU864's value, 2 is assumed.
        /// </summary>
        public enum MeasureMethod_e { Current4_20mA, UnifiedDiffHall, MilliVolt }
        public enum ThresholdVariable_e { PV, Current, Percent }
        public enum TransmitterSendType_e { Timer, Event }
        public enum LoraBand_e { LoraRU864 = 2, LoraEU868 = 4 }
        public enum LoraJoinType_e { LORA_JOIN_ABP, LORA_JOIN_OTAA, LORA_JOIN_OTAA_JS, LORA_JOIN_P2P }
    }
}
