/*
 * Describes one HART device model for the application. Static vendor and device-ID lists and a
 * display name identify the model, instance properties hold the housing type and the picture shown
 * for it, and lazily built string lists supply choices for selection controls. The override
 * C210_ReadDeviceAdditionalInfo takes a raw payload, stores firmware checksums, the output type, a
 * sensor-change flag and the housing byte, then picks a housing image from that byte. BodyType and
 * DevicePicture raise change notifications through the base Device, so bound views refresh after a
 * successful read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Hart;
using Hart.UniversalCommands;

namespace MainApp.HartDevices
{
    /// <summary>
    /// Derives from Device, which supplies OnPropertyChanged, MaxPollingAddr, FWCRC,
    /// FW_MetrologCRC, OutputType and IsCanChangeSensor used below.
    /// </summary>
    public class PI001_UP_ISO : Device
    {
        /// <summary>
        /// Static and readonly: the reference can't be replaced, but the list contents can still
        /// change, and every instance shares them.
        /// </summary>
        public static readonly List<Enums.ManufactorID> ClassVendor = new List<Enums.ManufactorID>()
        { 
            Enums.ManufactorID.BELVEVIK_PI 
        };

        /// <summary>
        /// Follows the same sharing rule as ClassVendor and holds one device identifier for this
        /// class.
        /// </summary>
        public static readonly List<Enums.DeviceID> ClassDeviceID = new List<Enums.DeviceID>()
        {
            Enums.DeviceID.PI001UP_ISO
        };

        public static readonly string ClassDeviceName = "ПИ-001/УП";

        /// <summary>
        /// An instance property that returns a static value, so every instance reports the same
        /// version string.
        /// </summary>
        public string ClassModuleVersion => _classModuleVersion;

        private static readonly string _classModuleVersion = "0.9.0.0";

        /// <summary>
        /// Backed by byte, so one payload byte can be cast straight to it. Members take the values
        /// 0 to 8 in declaration order: Dn is 2 and WIKA is 8.
        /// </summary>
        public enum TYPE : byte
        {
            [Description("Корпус Е")]
            E,
            [Description("Корпус Д")]
            D,
            [Description("Корпус Дн")]
            Dn,
            [Description("Корпус К")]
            K,
            [Description("Корпус Кн")]
            Kn,
            [Description("Корпус П (Пи)")]
            P_Pi,
            [Description("Корпус Т (Ти)")]
            T_Ti,
            [Description("Исполнение И")]
            AIR,
            [Description("Исполнение W")]
            WIKA
        }

        /// <summary>
        /// Internal field: code in the assembly that writes it directly skips the notification
        /// raised by the BodyType setter.
        /// </summary>
        internal TYPE _bodyType;

        public TYPE BodyType
        {
            get
            {
                return _bodyType;
            }

            // Only this class and its subclasses can set the housing; here that happens in
            // C210_ReadDeviceAdditionalInfo.
            protected set
            {
                _bodyType = value;
                OnPropertyChanged("BodyType");
            }
        }

        /// <summary>
        /// Starts on the K housing image, which stays until a successful C210 read picks another.
        /// </summary>
        private string _devicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_K.png";

        public string DevicePicture
        {
            get
            {
                return _devicePicture;
            }

            // Raises the notification on every assignment, even when the value hasn't changed.
            set
            {
                _devicePicture = value;
                OnPropertyChanged("DevicePicture");
            }
        }
        #region Списки выбора

        private ObservableCollection<string> _typeList;
        /// <summary>
        /// Built on first access and cached, so later reads return the same collection instance.
        /// </summary>
        public ObservableCollection<string> TypeList
        {
            get
            {
                if (_typeList is null)
                {
                    // The array is sized from the enum's name count and each index is cast back to
                    // TYPE, so list position equals the numeric housing value: index 0 gives
                    // "Корпус Е", index 2 gives "Корпус Дн" and index 8 gives "Исполнение W".
                    var val = new string[Enum.GetNames(typeof(TYPE)).Length];
                    for (var i = 0; i < val.Count(); i++)
                    {
                        val[i] = Enums.GetDescription((TYPE)i);
                    }

                    _typeList = new ObservableCollection<string>(val);
                }

                return _typeList;
            }
        }

        private ObservableCollection<string> _transferFunctionList;
        public ObservableCollection<string> TransferFunctionList
        {
            get
            {
                if (_transferFunctionList is null)
                {
                    // Four positions are kept and the last two are null, so indexes 2 and 3 exist
                    // but carry no text.
                    _transferFunctionList = new ObservableCollection<string>(new string[]
                    {
                        Enums.GetDescription(Enums.TransferFunction.LINEAR),
                        Enums.GetDescription(Enums.TransferFunction.EXTR_SQRT),
                        null,
                        null
                    });
                }

                return _transferFunctionList;
            }
        }     

        private ObservableCollection<string> _sensorTypeList;
        public ObservableCollection<string> SensorTypeList
        {
            get
            {
                if (_sensorTypeList is null)
                {
                    // The 28 entries are listed by hand rather than read from the enum, so the
                    // order written here fixes each entry's index; inserting or moving one shifts
                    // every entry after it.
                    _sensorTypeList = new ObservableCollection<string>(new string[]
                    {
                        Enums.GetDescription(Enums.SensorType.PT100_a385),
                        Enums.GetDescription(Enums.SensorType.PT100_a391),
                        Enums.GetDescription(Enums.SensorType.PT200_a385),
                        Enums.GetDescription(Enums.SensorType.PT500_a385),
                        Enums.GetDescription(Enums.SensorType.PT1000_a385),
                        Enums.GetDescription(Enums.SensorType.Cu100),
                        Enums.GetDescription(Enums.SensorType.Cu50),
                        Enums.GetDescription(Enums.SensorType.TСМ1000_a428),
                        Enums.GetDescription(Enums.SensorType.TСМ100_a428),
                        Enums.GetDescription(Enums.SensorType.PtCo),
                        Enums.GetDescription(Enums.SensorType.U_01V),
                        Enums.GetDescription(Enums.SensorType.U_025V),
                        Enums.GetDescription(Enums.SensorType.U_05V),
                        Enums.GetDescription(Enums.SensorType.U_02V),
                        Enums.GetDescription(Enums.SensorType.U_Neg_01V_01V),
                        Enums.GetDescription(Enums.SensorType.TСМ50_a428),
                        Enums.GetDescription(Enums.SensorType.TСП100_a391),
                        Enums.GetDescription(Enums.SensorType.TСП50_a391),
                        Enums.GetDescription(Enums.SensorType.WRP_324),
                        Enums.GetDescription(Enums.SensorType.WRP_324_1),
                        Enums.GetDescription(Enums.SensorType.WRC_334),
                        Enums.GetDescription(Enums.SensorType.WRC_338),
                        Enums.GetDescription(Enums.SensorType.WRC_339),
                        Enums.GetDescription(Enums.SensorType.WRC_319),
                        Enums.GetDescription(Enums.SensorType.I_020mA),
                        Enums.GetDescription(Enums.SensorType.I_420mA),
                        Enums.GetDescription(Enums.SensorType.I_05mA),
                        Enums.GetDescription(Enums.SensorType.I_010mA)
                    });
                }

                return _sensorTypeList;
            }
        }

        private ObservableCollection<string> _sensorConnectionSchemeList;
        public ObservableCollection<string> SensorConnectionSchemeList
        {
            get
            {
                if (_sensorConnectionSchemeList is null)
                {
                    // Ordered by hand like SensorTypeList: seven schemes whose positions are fixed
                    // by this array.
                    _sensorConnectionSchemeList = new ObservableCollection<string>(new string[]
                    {
                        Enums.GetDescription(Enums.SensorConnectionScheme._2Wire),
                        Enums.GetDescription(Enums.SensorConnectionScheme._3Wire),
                        Enums.GetDescription(Enums.SensorConnectionScheme._4Wire),
                        Enums.GetDescription(Enums.SensorConnectionScheme._3P4W),
                        Enums.GetDescription(Enums.SensorConnectionScheme.TC),
                        Enums.GetDescription(Enums.SensorConnectionScheme._2Wire_EX),
                        Enums.GetDescription(Enums.SensorConnectionScheme._4Wire_EX)
                    });
                }

                return _sensorConnectionSchemeList;
            }
        }

        private ObservableCollection<string> _loopAlarmLevelList;
        public ObservableCollection<string> LoopAlarmLevelList
        {
            get
            {
                if (_loopAlarmLevelList is null)
                {
                    // Two entries, with DOWN at index 0 and UP at index 1.
                    _loopAlarmLevelList = new ObservableCollection<string>(new string[]
                    {
                        Enums.GetDescription(Enums.AlarmLevel.DOWN),
                        Enums.GetDescription(Enums.AlarmLevel.UP)
                    });
                }

                return _loopAlarmLevelList;
            }
        }

        private ObservableCollection<string> _sensorMathTypeList;
        public ObservableCollection<string> SensorMathTypeList
        {
            get
            {
                if (_sensorMathTypeList is null)
                {
                    // Uses the same index-to-enum pattern as TypeList: position i holds the
                    // description of SensorMathType value i, so the list lines up with the enum
                    // only while its values run from 0 without gaps.
                    var val = new string[Enum.GetNames(typeof(Enums.SensorMathType)).Length];
                    for (var i = 0; i < val.Count(); i++)
                    {
                        val[i] = Enums.GetDescription((Enums.SensorMathType)i);
                    }

                    _sensorMathTypeList = new ObservableCollection<string>(val);
                }

                return _sensorMathTypeList;
            }
        }

        private ObservableCollection<string> _sensorCalcTypeList;
        public ObservableCollection<string> SensorCalcTypeList
        {
            get
            {
                if (_sensorCalcTypeList is null)
                {
                    _sensorCalcTypeList = new ObservableCollection<string>(new string[]
                    {
                        Enums.GetDescription(Enums.SensorCalcType.InternalPointer),
                        Enums.GetDescription(Enums.SensorCalcType.ExternalPointer)
                    });
                }

                return _sensorCalcTypeList;
            }
        }

        #endregion  

        /// <summary>
        /// Sets this device class's polling-address limit to 64 at construction.
        /// </summary>
        public PI001_UP_ISO()
        {
            MaxPollingAddr = 64;
        }

        /// <summary>
        /// Returns false and changes nothing when the payload holds fewer than 7 bytes. Otherwise
        /// it fills the properties below and returns true, and bytes after index 6 are ignored.
        /// </summary>
        public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
        {
            if (data.Count >= 7)
            {
                // Bytes 0–1 become FWCRC and bytes 2–3 become FW_MetrologCRC, each read by
                // Converter.GetUint16 at its offset; data.ToArray() builds a new array for each
                // call.
                FWCRC = Converter.GetUint16(data.ToArray(), 0);
                FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
                OutputType = (Enums.OutputType)data[4];
                // Only the exact value 1 sets the flag; 0, 2 or any other byte clears it.
                IsCanChangeSensor = data[5] == 1;
                // The byte is cast with no range check, so a value above 8 yields a TYPE with no
                // named member and reaches the default case below. The setter raises its
                // notification before the picture changes.
                BodyType = (TYPE)data[6];

                // For example, data[6] = 2 gives Dn and the PI001_UP_Dn image. data[6] = 7 gives
                // AIR, which has no case of its own and, like any unnamed value, gets the PI001_NA
                // image.
                switch (BodyType)
                {
                    case TYPE.Dn:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_UP_Dn.png";
                        break;
                    case TYPE.Kn:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_UP_Kn.png";
                        break;
                    case TYPE.E:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_E.png";
                        break;
                    case TYPE.K:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_K.png";
                        break;
                    case TYPE.D:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_D.png";
                        break;
                    case TYPE.P_Pi:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_P_PI.png";
                        break;
                    case TYPE.T_Ti:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_T_TI.png";
                        break;
                    case TYPE.WIKA:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_W.png";
                        break;
                    default:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
                        break;
                }
                return true;
            }
            return false;
        }
    }
}
