/*
 * A second instrument variant built on Device, with its own vendor and device codes, ten body
 * variants and a different list of sensors. It follows the same pattern: the display lists are
 * built on first read, and the command 210 reply is unpacked into the firmware checksums, the
 * output type, the sensor-change flag and the body, which in turn selects the name text and the
 * picture. The calibration and input-type handlers come only from the base class here, and the
 * polling address limit is 64.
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
    /// All command handling except the 210 reply parser comes from Device.
    /// </summary>
    public class PI001_PS : Device
    {
        /// <summary>
        /// Ten body codes, 0 to 9, without gaps. This lets TypeList map each index to its value by
        /// casting.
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
            [Description("Исполнение W")]
            WIKA = 8,
            [Description("Исполнение Н3")]
            N3 = 9,
        }

        /// <summary>
        /// Static, one entry per list, and the codes differ from those of the sibling variant.
        /// </summary>
        public static readonly List<ManufactorID> ClassVendor = new List<ManufactorID>() { ManufactorID.PointLLC_H7 };
        public static readonly List<DeviceID> ClassDeviceID = new List<DeviceID>() { DeviceID.PI001_PS_H7 };
        public static readonly string ClassDeviceName = "ПИ-001/ПC (УПC)";

        private static readonly string _classModuleVersion = "0.9.0.0";


        #region -- Fields/props --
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
            protected set
            {
                _bodyType = value;
                OnPropertyChanged("BodyType");
            }
        }

        /// <summary>
        /// Unlike the sibling variant, this starts on the K picture, so that picture shows until a
        /// 210 reply arrives, instead of the fallback.
        /// </summary>
        private string _devicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_K.png";
        public string DevicePicture
        {
            get => _devicePicture;
            set
            {
                _devicePicture = value;
                OnPropertyChanged("DevicePicture");
            }
        }
        internal string _deviceTypeText = "ПИ-001";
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
        /// Ten entries; position i is the description of body code i, so WIKA sits at index 8.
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
        /// The sensor choices offered for this model, in this array's order rather than by enum
        /// value.
        /// </summary>
        public ObservableCollection<string> SensorTypeList
        {
            get
            {
                if (_sensorTypeList == null)
                {
                    var typeArray = new string[]
                        {
                            SensorType.Rosemount3051.GetDescription(),
                            SensorType.Rosemount2051.GetDescription(),
                            SensorType.Metran100.GetDescription(),
                            SensorType.OBEH200.GetDescription(),
                            SensorType.Altair.GetDescription(),
                            SensorType.Akatherm.GetDescription(),
                            SensorType.Yokogawa3051.GetDescription(),
                            SensorType.DatumO3151.GetDescription(),
                            SensorType.DatumO2151.GetDescription(),
                            SensorType.Ametek.GetDescription(),
                            SensorType.Sapphire22DP.GetDescription(),
                            SensorType.Metran27DD.GetDescription(),
                            SensorType.YokogawaEJA930.GetDescription(),
                            SensorType.Another.GetDescription()
                        };
                    _sensorTypeList = new ObservableCollection<string>(typeArray);
                }
                return _sensorTypeList;
            }
        }


        /// <summary>
        /// The single scheme offered here is Subtraction.
        /// </summary>
        public ObservableCollection<string> SensorConnectionSchemeList
        {
            get
            {
                if (_sensorConnectionSchemeList == null)
                {
                    var typeArray = new string[]
                    {
                        SensorConnectionScheme.Subtraction.GetDescription()
                    };
                    _sensorConnectionSchemeList = new ObservableCollection<string>(typeArray);
                }
                return _sensorConnectionSchemeList;
            }
        }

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

        /// <summary>
        /// Two calculation modes, with Default first.
        /// </summary>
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

        public PI001_PS() : base()
        {
            // Sets the polling address limit for this model to 64.
            MaxPollingAddr = 64;
        }


        /// <summary>
        /// Uses the same 7-byte layout as the sibling variant; a shorter reply returns false and
        /// changes nothing.
        /// </summary>
        public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
        {
            if (data.Count >= 7)
            {
                FWCRC = Converter.GetUint16(data.ToArray(), 0);
                FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
                OutputType = (OutputType)data[4];
                // Only a flag byte of exactly 1 marks the sensor as changeable and selects the
                // alternative name.
                IsCanChangeSensor = data[5] == 1;
                DeviceTypeText = IsCanChangeSensor ? "ПИ-001/УПС" : "ПИ-001/ПС";
                BodyType = (TYPE)data[6];
                // WIKA (8) gets its own picture, while AIR (7), N3 (9) and undefined codes all
                // take the default. For example, a body byte of 9 shows the fallback picture.
                switch (BodyType)
                {
                    case TYPE.Dn: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_UP_Dn.png"; break;
                    case TYPE.Kn: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_UP_Kn.png"; break;
                    case TYPE.E: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_E.png"; break;
                    case TYPE.K: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_K.png"; break;
                    case TYPE.D: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_D.png"; break;
                    case TYPE.P_Pi: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_P_PI.png"; break;
                    case TYPE.T_Ti: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_T_TI.png"; break;
                    case TYPE.WIKA: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_W.png"; break;
                    default: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png"; break;
                }
                return true;
            }
            return false;
        }
    }
}
