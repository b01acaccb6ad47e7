/*
 * Describes one HART device model: static vendor and device-ID lists and a display name identify
 * it, instance properties track the housing type and its picture, and cached string lists feed
 * selection controls. C210_ReadDeviceAdditionalInfo unpacks a byte payload into firmware
 * checksums, output type, a sensor-change flag and the housing byte. It then maps that housing
 * value to an image path. BodyType and DevicePicture notify through the base Device, so bound
 * views pick up both values once a read succeeds.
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
    /// Relies on Device for OnPropertyChanged, MaxPollingAddr, FWCRC, FW_MetrologCRC, OutputType
    /// and IsCanChangeSensor.
    /// </summary>
    public class PI001_UP_OLD : Device
    {
        /// <summary>
        /// Readonly protects only the reference: all instances share this one list, and its
        /// contents remain mutable.
        /// </summary>
        public static readonly List<Enums.ManufactorID> ClassVendor = new List<Enums.ManufactorID>()
        {
            Enums.ManufactorID.PointLLC_H7
        };

        /// <summary>
        /// Shared and mutable in the same way as ClassVendor, with a single device identifier.
        /// </summary>
        public static readonly List<Enums.DeviceID> ClassDeviceID = new List<Enums.DeviceID>()
        {
            Enums.DeviceID.PI001_UP_OLD_H7
        };

        public static readonly string ClassDeviceName = "ПИ-001/УП";

        /// <summary>
        /// Although it is an instance member, it reads a static field, so all instances report one
        /// version.
        /// </summary>
        public string ClassModuleVersion => _classModuleVersion;

        private static readonly string _classModuleVersion = "0.9.0.0";

        /// <summary>
        /// Byte-backed so a payload byte casts directly to it. Values run from 0 (E) through 8
        /// (WIKA) in declaration order, so K is 3 and AIR is 7.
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
        /// Writing this field directly, which the internal access allows within the assembly, skips
        /// the BodyType notification.
        /// </summary>
        internal TYPE _bodyType;

        public TYPE BodyType
        {
            get
            {
                return _bodyType;
            }

            // Setting is limited to this class and its subclasses; C210_ReadDeviceAdditionalInfo
            // assigns it here.
            protected set
            {
                _bodyType = value;
                OnPropertyChanged("BodyType");
            }
        }

        /// <summary>
        /// The K housing image is the starting picture and remains until a C210 read succeeds.
        /// </summary>
        private string _devicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_K.png";

        public string DevicePicture
        {
            get
            {
                return _devicePicture;
            }

            // Notifies on every assignment, changed or not.
            set
            {
                _devicePicture = value;
                OnPropertyChanged("DevicePicture");
            }
        }

        #region Списки выбора

        private ObservableCollection<string> _typeList;
        /// <summary>
        /// Filled once on first read and then cached; every later read returns that same instance.
        /// </summary>
        public ObservableCollection<string> TypeList
        {
            get
            {
                if (_typeList is null)
                {
                    // The array length comes from the enum's name count and each index is cast to
                    // TYPE, so list position matches the housing value: index 3 yields "Корпус К"
                    // and index 7 yields "Исполнение И".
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
                    // The list has four slots, and slots 2 and 3 are null, so they exist but show
                    // no text.
                    _transferFunctionList = new ObservableCollection<string>(new string[]
                    {
                        Enums.GetDescription(Enums.TransferFunction.Linear),
                        Enums.GetDescription(Enums.TransferFunction.Sqrt),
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
                    // Twenty-eight entries written out in a fixed order; that order alone sets
                    // each entry's index, so adding or reordering one moves all later indexes.
                    _sensorTypeList = new ObservableCollection<string>(new string[]
                    {
                        Enums.GetDescription(Enums.SensorType.Pt100),
                        Enums.GetDescription(Enums.SensorType.PT100_a391),
                        Enums.GetDescription(Enums.SensorType.PT200_a385),
                        Enums.GetDescription(Enums.SensorType.Pt500),
                        Enums.GetDescription(Enums.SensorType.Pt1000),
                        Enums.GetDescription(Enums.SensorType.Cu100),
                        Enums.GetDescription(Enums.SensorType.Cu50),
                        Enums.GetDescription(Enums.SensorType.TСМ1000_a428),
                        Enums.GetDescription(Enums.SensorType.M100),
                        Enums.GetDescription(Enums.SensorType.PtCo),
                        Enums.GetDescription(Enums.SensorType.U_01V),
                        Enums.GetDescription(Enums.SensorType.U_025V),
                        Enums.GetDescription(Enums.SensorType.U_05V),
                        Enums.GetDescription(Enums.SensorType.U_02V),
                        Enums.GetDescription(Enums.SensorType.U_Neg_01V_01V),
                        Enums.GetDescription(Enums.SensorType.M50),
                        Enums.GetDescription(Enums.SensorType.P100),
                        Enums.GetDescription(Enums.SensorType.P50),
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
                    // Seven connection schemes whose indexes are fixed by their order in this
                    // array.
                    _sensorConnectionSchemeList = new ObservableCollection<string>(new string[]
                    {
                        Enums.GetDescription(Enums.SensorConnectionScheme.TR2),
                        Enums.GetDescription(Enums.SensorConnectionScheme.TR3),
                        Enums.GetDescription(Enums.SensorConnectionScheme.TR4),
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
                    // Low sits at index 0 and High at index 1.
                    _loopAlarmLevelList = new ObservableCollection<string>(new string[]
                    {
                        Enums.GetDescription(Enums.AlarmLevel.Low),
                        Enums.GetDescription(Enums.AlarmLevel.High)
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
                    // Mirrors TypeList: slot i gets the description of SensorMathType value i,
                    // which keeps list and enum aligned only when the enum's values start at 0 and
                    // have no gaps.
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
                    // InternalPointer is at index 0 and ExternalPointer at index 1.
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
        /// The only construction step sets MaxPollingAddr to 64.
        /// </summary>
        public PI001_UP_OLD()
        {
            MaxPollingAddr = 64;
        }

        /// <summary>
        /// A payload shorter than 7 bytes returns false and leaves every property untouched. A
        /// longer one is read through index 6, with the rest ignored, and returns true.
        /// </summary>
        public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
        {
            if (data.Count >= 7)
            {
                // Converter.GetUint16 reads offsets 0 and 2 to give FWCRC and FW_MetrologCRC; each
                // data.ToArray() call creates a fresh array.
                FWCRC = Converter.GetUint16(data.ToArray(), 0);
                FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
                OutputType = (Enums.OutputType)data[4];
                // The flag is true only when byte 5 equals 1; any other value makes it false.
                IsCanChangeSensor = data[5] == 1;
                // No range check is made on the cast, so bytes 9 to 255 produce unnamed TYPE
                // values that end in the default branch. The notification fires here, before
                // DevicePicture is updated.
                BodyType = (TYPE)data[6];

                // For example, data[6] = 4 selects Kn and the PI001_UP_Kn image, while data[6] = 7
                // (AIR) or 200 both fall to the PI001_NA image.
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
