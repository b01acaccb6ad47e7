/*
 * Describes one HART device model for the application: static vendor ID, device ID and display
 * name identify it, and instance properties feed the user interface. Each list property builds a
 * collection of enum description strings on first read and keeps it for later reads, so bindings
 * get the same instance. C210_ReadDeviceAdditionalInfo decodes the reply of command 210 into
 * firmware checksums, output type, body type and a trims flag, and then picks the picture path
 * from the body type. Property setters raise change notifications through the inherited
 * OnPropertyChanged, so bound views refresh when a reply is parsed.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Hart;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;
using System.Collections.ObjectModel;

namespace MainApp.HartDevices
{
    /// <summary>
    /// Extends Device with model-specific lists and parsing, while polling, calibration and the
    /// remaining command handling come from the base class.
    /// </summary>
    public class ID_F_ISO : Device
    {
        /// <summary>
        /// Byte-backed body codes as sent in byte 5 of the command 210 reply; codes 9 and 10 have
        /// no member, yet any byte still casts to this type and is then handled by the default
        /// branch of the picture switch.
        /// </summary>
        public enum TYPE : byte
        {
            [Description("Корпус DIN")]D = 0,
            [Description("Корпус Т")]T = 1,
            [Description("Корпус Ти")]Ti = 2,
            [Description("Корпус Н")]N = 3,
            [Description("Корпус Ни")]Ni = 4,
            [Description("Корпус Тр (Н1)")]TR_N1 = 5,
            [Description("Корпус Тр (Н2)")]TR_N2 = 6,
            [Description("Корпус Тр (DIN C | DIN A)")]TR_K = 7,
            [Description("Корпус Тр (Кв)")]TR_G = 8,

            [Description("Корпус Тр (Н3)")]TR_N3 = 11
        }

        /// <summary>
        /// Each of these lists holds exactly one entry, and together with the name they are static,
        /// so they can be read without creating an instance.
        /// </summary>
        public static readonly List<ManufactorID> ClassVendor = new List<ManufactorID> { (ManufactorID)0x60B2 };
        public static readonly List<DeviceID> ClassDeviceID = new List<DeviceID> { (DeviceID)0xE35E };
        public static readonly string ClassDeviceName = "ИД-F (ISO)";
        private static readonly string _classModuleVersion = "1.0.0.0";

        public string ClassModuleVersion { get { return _classModuleVersion; } }

        /// <summary>
        /// Internal, so code in the same assembly can set it without raising a change notification,
        /// unlike the BodyType setter.
        /// </summary>
        internal TYPE _bodyType;
        public TYPE BodyType { get { return _bodyType; } protected set { _bodyType = value; OnPropertyChanged("BodyType"); } }

        /// <summary>
        /// Picture shown until a command 210 reply has been parsed; it is also the picture used for
        /// most body codes in the switch below.
        /// </summary>
        private string _devicePicture = @"/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
        public string DevicePicture { get { return _devicePicture; } set { _devicePicture = value; OnPropertyChanged("DevicePicture"); } }

        /// <summary>
        /// Sets base-class defaults for this model: polling addresses up to 63 are searched, and
        /// pressure is the calibration type selected at start.
        /// </summary>
        public ID_F_ISO()
        {
            MaxPollingAddr = 63;
            SelectedCalibrationADC = CalibrationType.C_PRESSURE;
        }

        private ObservableCollection<string> _transferFunctionList;
        public ObservableCollection<string> TransferFunctionList
        {
            get
            {
                // Built only on the first read; later reads return the same collection, so items
                // added or removed by a binding persist.
                if (_transferFunctionList == null)
                {
                    // The order of these four strings fixes each entry's index in any bound list,
                    // so reordering them changes what an index selects.
                    _transferFunctionList = new ObservableCollection<string>(new string[]{
                        Enums.GetDescription(TransferFunction.Linear),
                        Enums.GetDescription(TransferFunction.SQUARE_LOW_FLOW_CUTOFF),
                        Enums.GetDescription(TransferFunction.Sqrt),
                        Enums.GetDescription(TransferFunction.SPECIAL_LOW_FLOW_CUTOFF),
                    });
                }
                return _transferFunctionList;
            }
        }

        private ObservableCollection<string> _loopAlarmLevelList;
        public ObservableCollection<string> LoopAlarmLevelList
        {
            get
            {
                if (_loopAlarmLevelList == null)
                {
                    // Two entries, Low at index 0 and High at index 1.
                    _loopAlarmLevelList = new ObservableCollection<string>(new string[]{
                        Enums.GetDescription(AlarmLevel.Low),
                        Enums.GetDescription(AlarmLevel.High)
                        });
                }
                return _loopAlarmLevelList;
            }
        }

        /// <summary>
        /// A list index is not the HART unit code: following the trailing comments, index 0 holds
        /// code 1 while index 14 holds code 145, so any conversion has to go through the
        /// description text or the enum and not through the position.
        /// </summary>
        private ObservableCollection<string> _pvUnitsList;
        /// <summary>
        /// Список допустимых единиц измерерия для ИД-F (ISO)
        /// </summary>
        public ObservableCollection<string> PVUnitsList
        {
            get
            {
                if (_pvUnitsList == null)
                {
                    _pvUnitsList = new ObservableCollection<string>(new string[]{
                        Enums.GetDescription(UnitsCodes.InH2O),                                           //1
                        Enums.GetDescription(UnitsCodes.InHg),                                            //2
                        Enums.GetDescription(UnitsCodes.FtH2O),                                           //3
                        Enums.GetDescription(UnitsCodes.mmH2O),                                           //4
                        Enums.GetDescription(UnitsCodes.mmHg),                                            //5
                        Enums.GetDescription(UnitsCodes.psi),                                             //6
                        Enums.GetDescription(UnitsCodes.bar),                                             //7
                        Enums.GetDescription(UnitsCodes.mbar),                                            //8
                        Enums.GetDescription(UnitsCodes.g_SqCm),                                          //9
                        Enums.GetDescription(UnitsCodes.kg_SqCm),                                         //10
                        Enums.GetDescription(UnitsCodes.PA),                                              //11
                        Enums.GetDescription(UnitsCodes.kPA),                                             //12
                        Enums.GetDescription(UnitsCodes.torr),                                            //13
                        Enums.GetDescription(UnitsCodes.ATM),                                             //14
                        Enums.GetDescription(UnitsCodes.in_H2O_60_degrees_F),                             //145
                        Enums.GetDescription(UnitsCodes.cm_H2O_4_degrees_C),                              //170
                        Enums.GetDescription(UnitsCodes.m_H2O_4_degrees_C),                               //171
                        Enums.GetDescription(UnitsCodes.cmHg),                                            //172
                        Enums.GetDescription(UnitsCodes.lb_ft2),                                          //173
                        Enums.GetDescription(UnitsCodes.hpa),                                             //174
                        Enums.GetDescription(UnitsCodes.psia),                                            //175
                        Enums.GetDescription(UnitsCodes.kg_m2),                                           //176
                        Enums.GetDescription(UnitsCodes.ft_H2O_4_degrees_C),                              //177
                        Enums.GetDescription(UnitsCodes.ft_H2O_60_degrees_F),                             //178
                        Enums.GetDescription(UnitsCodes.mHg),                                             //179
                        Enums.GetDescription(UnitsCodes.mpsi),                                            //180
                        Enums.GetDescription(UnitsCodes.oz_in2),                                          //181
                        Enums.GetDescription(UnitsCodes.MPa),                                             //237
                        Enums.GetDescription(UnitsCodes.in_H2O_4_degrees_C),                              //238
                        Enums.GetDescription(UnitsCodes.mm_H2O_4_degrees_C),                              //239
                    });
                }

                return _pvUnitsList;
            }
        }

        #region //(C185h)
        private ObservableCollection<string> _pressureSensorTypeList;
        public ObservableCollection<string> PressureSensorTypeList
        {
            get
            {
                if (_pressureSensorTypeList == null)
                {
                    // The array is sized to the number of enum names and filled with nulls; the
                    // loop then overwrites every slot.
                    _pressureSensorTypeList = new ObservableCollection<string>(new string[System.Enum.GetNames(typeof(PressureSensorType)).Length]);
                    // Reading PressureSensorTypeList here is not recursive, because the field was
                    // assigned on the line above, so the getter returns the same collection whose
                    // Count is the enum's name count.
                    for (int i = 0; i < PressureSensorTypeList.Count; i++)
                    {
                        // Slot i gets the description of the enum value equal to i, so entries
                        // match the enum's values only while those values run from 0 to the member
                        // count minus one without gaps.
                        _pressureSensorTypeList[i] = Enums.GetDescription((PressureSensorType)(byte)i);
                    }
                }
                return _pressureSensorTypeList;
            }
        }

        private ObservableCollection<string> _materialTypeList;
        public ObservableCollection<string> MaterialTypeList
        {
            get
            {
                if (_materialTypeList == null)
                {
                    // Same pattern as the sensor list: slot i holds the description of value i,
                    // counted up to the number of names.
                    _materialTypeList = new ObservableCollection<string>(new string[System.Enum.GetNames(typeof(MaterialType)).Length]);
                    for (int i = 0; i < _materialTypeList.Count; i++)
                    {
                        _materialTypeList[i] = Enums.GetDescription((MaterialType)(byte)i);
                    }
                }
                return _materialTypeList;
            }
        }

        private ObservableCollection<string> _materialFillingList;
        public ObservableCollection<string> MaterialFillingList
        {
            get
            {
                if (_materialFillingList == null)
                {
                    // Same index-equals-value pattern; a selected index can be cast straight back
                    // to the enum only under the consecutive-values rule above.
                    _materialFillingList = new ObservableCollection<string>(new string[System.Enum.GetNames(typeof(MaterialFilling)).Length]);
                    for (int i = 0; i < _materialFillingList.Count; i++)
                    {
                        _materialFillingList[i] = Enums.GetDescription((MaterialFilling)(byte)i);
                    }
                }
                return _materialFillingList;
            }
        }

        private ObservableCollection<string> _materialMembraneTypeList;
        public ObservableCollection<string> MaterialMembraneTypeList
        {
            get
            {
                if (_materialMembraneTypeList == null)
                {
                    // Built like the other material lists, sized to the enum's name count.
                    _materialMembraneTypeList = new ObservableCollection<string>(new string[System.Enum.GetNames(typeof(MaterialMembraneType)).Length]);
                    for (int i = 0; i < _materialMembraneTypeList.Count; i++)
                    {
                        _materialMembraneTypeList[i] = Enums.GetDescription((MaterialMembraneType)(byte)i);
                    }
                }
                return _materialMembraneTypeList;
            }
        }

        private ObservableCollection<string> _materialSealingTypeList;
        public ObservableCollection<string> MaterialSealingTypeList
        {
            get
            {
                if (_materialSealingTypeList == null)
                {
                    // Built like the other material lists, with slot i taken from value i.
                    _materialSealingTypeList = new ObservableCollection<string>(new string[System.Enum.GetNames(typeof(MaterialSealingType)).Length]);
                    for (int i = 0; i < _materialSealingTypeList.Count; i++)
                    {
                        _materialSealingTypeList[i] = Enums.GetDescription((MaterialSealingType)(byte)i);
                    }
                }
                return _materialSealingTypeList;
            }
        }

        private ObservableCollection<string> _connectionTypeList;
        public ObservableCollection<string> ConnectionTypeList
        {
            get
            {
                if (_connectionTypeList == null)
                {
                    // Built with the same index-equals-value loop, up to the enum's name count.
                    _connectionTypeList = new ObservableCollection<string>(new string[System.Enum.GetNames(typeof(ConnectionType)).Length]);
                    for (int i = 0; i < _connectionTypeList.Count; i++)
                    {
                        _connectionTypeList[i] = Enums.GetDescription((ConnectionType)(byte)i);
                    }
                }
                return _connectionTypeList;
            }
        }

        private ObservableCollection<string> _threadTypeList;
        public ObservableCollection<string> ThreadTypeList
        {
            get
            {
                if (_threadTypeList == null)
                {
                    // Built with the same index-equals-value loop, up to the enum's name count.
                    _threadTypeList = new ObservableCollection<string>(new string[System.Enum.GetNames(typeof(ThreadType)).Length]);
                    for (int i = 0; i < _threadTypeList.Count; i++)
                    {
                        _threadTypeList[i] = Enums.GetDescription((ThreadType)(byte)i);
                    }
                }
                return _threadTypeList;
            }
        }

        private ObservableCollection<string> _adcGainTypeList;
        public ObservableCollection<string> ADCGainTypeList
        {
            get
            {
                if (_adcGainTypeList == null)
                {
                    // Unlike the lists above, this one walks the enum's actual values, so gaps in
                    // the numbering cause no missing or undefined entries; Enum.GetValues returns
                    // them sorted by unsigned value, which fixes the list order.
                    _adcGainTypeList = new ObservableCollection<string>(new string[System.Enum.GetNames(typeof(AdcGainType)).Length]);
                    // Runs alongside the values, because a gap-free slot position cannot be
                    // derived from the value itself.
                    int index = 0;
                    foreach (AdcGainType type in System.Enum.GetValues(typeof(AdcGainType)))
                    {
                        _adcGainTypeList[index++] = Enums.GetDescription(type);
                    }
                }
                return _adcGainTypeList;
            }
        }

        /// <summary>
        /// Needs at least 7 bytes: two 16-bit checksums, then one byte each for output type, body
        /// type and the trims flag; extra bytes are ignored. With a shorter reply it returns false
        /// and leaves every property unchanged, and with a complete one it returns true after
        /// updating all of them and the picture.
        /// </summary>
        public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
        {
            if (data.Count >= (2 + 2 + 1 + 1 + 1))
            {
                // Offset 0 holds the firmware checksum and offset 2 the metrology checksum; byte
                // order is whatever Converter.GetUint16 uses.
                FWCRC = Converter.GetUint16(data.ToArray(), 0);
                FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 0 + 2);
                // The raw byte is cast without a range check, so values outside the enum are
                // stored as they come.
                OutputType = (OutputType)data[4];
                // Set through the property so the change notification fires before the switch
                // below reads it back.
                BodyType = (TYPE)data[5];
                // Only 0x01 means trims are present: a flag of 0x01 gives false, while 0x00 or
                // 0x02 gives true.
                IsNoTrims = data[6] != 0x01;
                // The user-facing flag is reset to the device value on every successful parse,
                // which replaces any earlier choice.
                IsNoTrimsUser = IsNoTrims;

                // Only T, Ti, TR_N1 and TR_K get their own image; every other member, including
                // TR_N3 with code 11, and any undefined code such as 9 gets the default picture.
                switch (BodyType)
                {
                    case TYPE.D:
                        DevicePicture = @"/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
                        break;

                    case TYPE.T:
                        DevicePicture = @"/MainApp;component/Forms/HartDevices/Images/ID_T.png";
                        break;

                    case TYPE.Ti:
                        DevicePicture = @"/MainApp;component/Forms/HartDevices/Images/ID_Ti.png";
                        break;

                    // N and Ni share one branch, which uses the same default image.
                    case TYPE.N:
                    case TYPE.Ni:
                        DevicePicture = @"/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
                        break;

                    case TYPE.TR_N1:
                        DevicePicture = @"/MainApp;component/Forms/HartDevices/Images/ID_N1.png";
                        break;

                    case TYPE.TR_N2:
                        DevicePicture = @"/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
                        break;

                    case TYPE.TR_K:
                        DevicePicture = @"/MainApp;component/Forms/HartDevices/Images/ID_Tr.png";
                        break;

                    case TYPE.TR_G:
                        DevicePicture = @"/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
                        break;

                    // Reached by TR_N3 and by undefined codes cast from the raw byte.
                    default:
                        DevicePicture = @"/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
                        break;
                }
                return true;
            }
            return false;
        }
        #endregion (C185h)

        #region //(C218h)
        private ObservableCollection<string> _scalingTypeList;
        /// <summary>
        /// Uses the same index-equals-value pattern as the material lists, so slot i holds the
        /// description of value i.
        /// </summary>
        public ObservableCollection<string> ScalingTypeList
        {
            get
            {
                if (_scalingTypeList == null)
                {
                    _scalingTypeList = new ObservableCollection<string>(new string[System.Enum.GetNames(typeof(ScalingType)).Length]);
                    for (int i = 0; i < _scalingTypeList.Count; i++)
                    {
                        // Casting through byte means values above 255 cannot be reached; the slot
                        // count comes from the enum's name count.
                        _scalingTypeList[i] = Enums.GetDescription((ScalingType)(byte)i);
                    }
                }
                return _scalingTypeList;
            }
        }
        #endregion (C218h)
    }
}
