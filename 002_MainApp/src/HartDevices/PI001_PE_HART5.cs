/*
 * Models one HART instrument variant on top of the shared Device base. Static lists let callers
 * read its vendor and device codes without creating an object. Instance properties raise change
 * notifications when replies from the device arrive. The lists of display strings are built on
 * first read and then kept. Handler overrides take the payload of a device reply and unpack it
 * into base-class properties, returning false when it is too short. The input-type commands come
 * in pairs: one overload puts a request frame on the shared send queue and updates the pending
 * count, and the other parses the reply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Hart;
using static Hart.UniversalCommands.Enums;

namespace MainApp.HartDevices
{
    /// <summary>
    /// Inherits the send queue, the long address and the measurement and calibration properties
    /// that the handlers below write to.
    /// </summary>
    public class PI001_PE_HART5 : Device
    {
        /// <summary>
        /// Body variants, keyed by byte 6 of the command 210 reply. The values run 0 to 7 without
        /// gaps, and TypeList relies on that when it casts each index back to TYPE.
        /// </summary>
        public enum TYPE : byte
        {
            [Description("Корпус Е")]
            E = 0,
            [Description("Корпус Д")]
            D = 1,
            [Description("Корпус Дн")]
            Dn = 2,
            [Description("Корпус К")]
            K = 3,
            [Description("Корпус Кн")]
            Kn = 4,
            [Description("Корпус П (Пи)")]
            P_Pi = 5,
            [Description("Корпус Т (Ти)")]
            T_Ti = 6,
            [Description("Исполнение И")]
            AIR = 7,
        }

        /// <summary>
        /// Static, so they can be read without an instance; each list holds exactly one entry.
        /// </summary>
        public static readonly List<ManufactorID> ClassVendor = new List<ManufactorID>() { ManufactorID.PointLLC_H5 };
        public static readonly List<DeviceID> ClassDeviceID = new List<DeviceID>() { DeviceID.PI001_PE_H5 };
        public static readonly string ClassDeviceName = "ПИ-001/ПЕ (УПЕ)";

        private static readonly string _classModuleVersion = "0.9.0.0";


        #region -- Fields/props --
        /// <summary>
        /// Stays E until a command 210 reply sets it through BodyType.
        /// </summary>
        internal TYPE _bodyType = TYPE.E;

        private ObservableCollection<string> _typeList;
        private ObservableCollection<string> _transferFunctionList;
        private ObservableCollection<string> _sensorTypeList;
        private ObservableCollection<string> _sensorConnectionSchemeList;
        private ObservableCollection<string> _loopAlarmLevelList;
        private ObservableCollection<string> _sensorMathTypeList;
        private ObservableCollection<string> _sensorCalcTypeList;

        public string ClassModuleVersion => _classModuleVersion;

        public TYPE BodyType
        {
            get => _bodyType;
            // Only this class and its subclasses can change the body. It is set from the reply
            // parser, and the notification lets bound views refresh.
            protected set
            {
                _bodyType = value;
                OnPropertyChanged("BodyType");
            }
        }

        internal string _deviceTypeText = "ПИ-001";
        /// <summary>
        /// Starts as the generic name; the command 210 handler replaces it based on the
        /// sensor-change flag.
        /// </summary>
        public string DeviceTypeText
        {
            get => _deviceTypeText;
            set
            {
                _deviceTypeText = value;
                OnPropertyChanged("DeviceTypeText");
            }
        }


        /// <summary>
        /// Starts on the same fallback picture that the 210 handler uses for bodies it has no
        /// picture for.
        /// </summary>
        private string _devicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
        public string DevicePicture
        {
            get => _devicePicture;
            set
            {
                _devicePicture = value;
                OnPropertyChanged("DevicePicture");
            }
        }



        /// <summary>
        /// Built once and then cached. Its length is the count of TYPE names, which is 8, and slot
        /// i holds the description of (TYPE)i. Because the values are contiguous, a description's
        /// position equals its wire byte: index 2 is Dn, which is also byte 2 at offset 6.
        /// </summary>
        public ObservableCollection<string> TypeList
        {
            get
            {
                if (_typeList == null)
                {
                    var typeArray = new string[Enum.GetNames(typeof(TYPE)).Length];
                    for (int i = 0; i < typeArray.Count(); i++)
                    {
                        typeArray[i] = ((TYPE)i).GetDescription();
                    }
                    _typeList = new ObservableCollection<string>(typeArray);
                }
                return _typeList;
            }
        }

        public ObservableCollection<string> TransferFunctionList
        {
            get
            {
                if (_transferFunctionList == null)
                {
                    var typeArray = new string[4];
                    typeArray[0] = TransferFunction.Linear.GetDescription();
                    typeArray[1] = TransferFunction.Sqrt.GetDescription();
                    _transferFunctionList = new ObservableCollection<string>(typeArray);
                }
                return _transferFunctionList;
            }
        }


        /// <summary>
        /// A fixed subset of sensor types offered for this model. The order comes from this array,
        /// not from the enum's numeric values.
        /// </summary>
        public ObservableCollection<string> SensorTypeList
        {
            get
            {
                if (_sensorTypeList == null)
                {
                    var typeArray = new string[]
                        {
                            SensorType.DatumO2151.GetDescription(),
                            SensorType.XP2553GX.GetDescription(),
                            SensorType.EJX430A.GetDescription(),
                            SensorType.LD301.GetDescription(),
                            SensorType.NMG3051.GetDescription(),
                            SensorType.NMG4101.GetDescription(),
                            SensorType.NIR288.GetDescription(),
                            SensorType.Metran150.GetDescription(),
                            SensorType.Sapphire22.GetDescription(),
                            SensorType.Elemer.GetDescription(),
                            SensorType.Metran55.GetDescription(),
                            SensorType.Honeywell.GetDescription(),
                            SensorType.Yokogawa.GetDescription(),
                            SensorType.Ehcom.GetDescription(),
                            SensorType.Toray.GetDescription()
                        };
                    _sensorTypeList = new ObservableCollection<string>(typeArray);
                }
                return _sensorTypeList;
            }
        }


        /// <summary>
        /// Only one connection scheme is offered for this variant.
        /// </summary>
        public ObservableCollection<string> SensorConnectionSchemeList
        {
            get
            {
                if (_sensorConnectionSchemeList == null)
                {
                    var typeArray = new string[]
                    {
                        SensorConnectionScheme.Normal.GetDescription()
                    };
                    _sensorConnectionSchemeList = new ObservableCollection<string>(typeArray);
                }
                return _sensorConnectionSchemeList;
            }
        }

        /// <summary>
        /// Two alarm levels, with High first.
        /// </summary>
        public ObservableCollection<string> LoopAlarmLevelList
        {
            get
            {
                if (_loopAlarmLevelList == null)
                {
                    var typeArray = new string[]
                    {
                        AlarmLevel.High.GetDescription(),
                        AlarmLevel.Low.GetDescription(),
                    };
                    _loopAlarmLevelList = new ObservableCollection<string>(typeArray);
                }
                return _loopAlarmLevelList;
            }
        }

        /// <summary>
        /// Sized from the enum name count, with slot i filled from the value i cast to
        /// SensorMathType, the same way TypeList is built.
        /// </summary>
        public ObservableCollection<string> SensorMathTypeList
        {
            get
            {
                if (_sensorMathTypeList == null)
                {
                    var typeArray = new string[Enum.GetNames(typeof(SensorMathType)).Length];
                    for (int i = 0; i < typeArray.Count(); i++)
                    {
                        typeArray[i] = ((SensorMathType)i).GetDescription();
                    }
                    _sensorMathTypeList = new ObservableCollection<string>(typeArray);
                }
                return _sensorMathTypeList;
            }
        }

        public ObservableCollection<string> SensorCalcTypeList
        {
            get
            {
                if (_sensorCalcTypeList == null)
                {
                    var typeArray = new string[]
                    {
                        SensorCalcType.Default.GetDescription(),
                        SensorCalcType.Calibration.GetDescription()
                    };
                    _sensorCalcTypeList = new ObservableCollection<string>(typeArray);
                }
                return _sensorCalcTypeList;
            }
        }
        #endregion



        public PI001_PE_HART5() : base()
        {
            // Sets the polling address limit for this model to 0x10, which is 16.
            MaxPollingAddr = 0x10;
        }




        /// <summary>
        /// Reply layout: bytes 0–1 hold the firmware CRC, bytes 2–3 the metrology CRC, byte 4 the
        /// output type, byte 5 the sensor-change flag and byte 6 the body code. Bytes after index 6
        /// are ignored.
        /// </summary>
        public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
        {
            // A reply shorter than 7 bytes returns false and leaves every property unchanged.
            if (data.Count >= 7)
            {
                FWCRC = Converter.GetUint16(data.ToArray(), 0);
                FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
                OutputType = (OutputType) data[4];
                // Only the byte value 1 counts as true, so 0 and 2 both give false and select the
                // plain name.
                IsCanChangeSensor = data[5] == 1;
                DeviceTypeText = IsCanChangeSensor ? "ПИ-001/УПЕ" : "ПИ-001/ПЕ";
                BodyType = (TYPE)data[6];
                // For example, a body byte of 3 becomes K and selects the K picture. AIR (7), or
                // an undefined byte such as 12, falls to the default picture.
                switch (BodyType)
                {
                    case TYPE.Dn: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_UP_Dn.png"; break;
                    case TYPE.Kn: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_UP_Kn.png"; break;
                    case TYPE.E: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_E.png"; break;
                    case TYPE.K: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_K.png"; break;
                    case TYPE.D: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_D.png"; break;
                    case TYPE.P_Pi: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_P_PI.png"; break;
                    case TYPE.T_Ti: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_T_TI.png"; break;
                    default: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png"; break;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first four bytes are read as a float and stored as the zero coefficient; any further
        /// bytes are ignored.
        /// </summary>
        public override bool C202_AdjustSensorZero(List<byte> data)
        {
            if (data.Count >= 4)
            {
                CoefficientZero1 = Converter.GetFloat(data.ToArray(), 0);
                return true;
            }
            return false;
        }

        public override bool C203_AdjustSensorSpan(List<byte> data)
        {
            if (data.Count >= 4)
            {
                CoefficientSpan1 = Converter.GetFloat(data.ToArray(), 0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the raw sensor reading taken from the first four payload bytes.
        /// </summary>
        public override bool C204_GetRawSensor(List<byte> data)
        {
            if (data.Count >= 4)
            {
                RawPV = Converter.GetFloat(data.ToArray(), 0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The reply's content is not inspected. Any non-empty reply resets the local coefficients
        /// to the neutral pair (zero 0, span 1) without reading them back.
        /// </summary>
        public override bool C205_ResetSensorAdjust(List<byte> data)
        {
            if (data.Count >= 1)
            {
                CoefficientZero1 = 0f;
                CoefficientSpan1 = 1f;
                return true;
            }
            return false;
        }


        // C219_ReadInputType
        public bool C219_ReadInputType()
        {
            // The request carries no data bytes and goes to the device's long address.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 219, new List<byte>()));
            // The count covers every frame still queued, not just this one.
            ProcessingCommandCount = _sendMessages.Count;
            return true;

        }
        /// <summary>
        /// The reply overload, told apart from the request only by its parameter. The first byte is
        /// cast straight to SensorType with no range check.
        /// </summary>
        public bool C219_ReadInputType(List<byte> data)
        {
            if (data.Count >= 1)
            {
                SensorType = (SensorType)data[0];
                return true;
            }
            return false;
        }

        // C220_WriteInputType
        public bool C220_WriteInputType(SensorType sensorType)
        {
            // The chosen type is sent as a single byte. The reply overload stores the byte the
            // device returns, so the property reflects what the device reports.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 220, new List<byte>() { ((byte)sensorType) }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        public bool C220_WriteInputType(List<byte> data)
        {
            if (data.Count >= 1)
            {
                SensorType = (SensorType)data[0];
                return true;
            }
            return false;
        }
    }
}
