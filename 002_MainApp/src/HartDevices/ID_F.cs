using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Hart;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;

namespace MainApp.HartDevices
{
/// <summary>
/// Device model for a HART transmitter. It offers display-name lists for UI selectors and decodes
/// its command 210 reply into CRCs, output type, body type, trim flags and a picture path. The
/// static vendor and device ID lists each hold two entries.
/// </summary>
public class ID_F : Device
{
    #region Version
    private static readonly string _classModuleVersion = "1.0.0.0";
    public string ClassModuleVersion { get { return _classModuleVersion; } }
    #endregion
    /// <summary>
    /// Because the field is readonly, only the reference is fixed; any caller can still add or
    /// remove entries in the list.
    /// </summary>
    public static readonly List<ManufactorID> ClassVendor = new List<ManufactorID> { ManufactorID.PointLLC_H7, ManufactorID.PointLLC_H5};
    public static readonly List<DeviceID> ClassDeviceID = new List<DeviceID> { DeviceID.ID_F_H7, DeviceID.ID_F_H5};
    public static readonly string ClassDeviceName = "ИД-F";
    /// <summary>
    /// Byte-backed so a raw reply byte can be cast straight to it. Values 9 and 10 are not defined,
    /// but such a cast still succeeds and yields an unnamed value.
    /// </summary>
    public enum TYPE : byte
    {
        [Description("Корпус DIN")] D = 0,
        [Description("Корпус Т")] T = 1,
        [Description("Корпус Ти")] Ti = 2,
        [Description("Корпус Н")] N = 3,
        [Description("Корпус Ни")] Ni = 4,
        [Description("Корпус Тр (Н1)")] TR_N1 = 5,
        [Description("Корпус Тр (Н2)")] TR_N2 = 6,
        [Description("Корпус Тр (DIN C | DIN A)")] TR_K = 7,
        [Description("Корпус Тр (Кв)")] TR_G = 8,
        [Description("Корпус Тр (Н3)")] TR_N3 = 11,
    }
    /// <summary>
    /// Internal, so code in the same assembly can write the field directly; that bypasses the
    /// property and raises no change notification.
    /// </summary>
    internal TYPE _bodyType;
    public TYPE BodyType
    {
        get { return _bodyType; }
        // Setting the property, even to the same value, raises PropertyChanged so bound views
        // refresh.
        protected set { _bodyType = value; OnPropertyChanged("BodyType"); }
    }
    /// <summary>
    /// Starts at the same generic image that the parser uses for most body types, so a device whose
    /// reply was never parsed still shows a picture.
    /// </summary>
    private string _devicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
    public string DevicePicture
    {
        get { return _devicePicture; }
        set { _devicePicture = value; OnPropertyChanged("DevicePicture"); }
    }
    /// <summary>
    /// Polling addresses 0 through 63 are allowed, and pressure is preselected as the calibration
    /// channel.
    /// </summary>
    public ID_F()
    {
        MaxPollingAddr = 63;
        SelectedCalibrationADC = CalibrationType.C_PRESSURE;
    }
    #region ВЫБОРКИ


    /// <summary>
    /// Built on first read and the same collection is returned afterwards, so any edits a consumer
    /// makes to it persist.
    /// </summary>
    private ObservableCollection<string> _transferFunctionList;
    public ObservableCollection<string> TransferFunctionList
    {
        get
        {
            // Lists only four transfer functions, in this array order. A list position is
            // therefore an index into this array, not necessarily the enum's numeric value.
            if (_transferFunctionList == null)
                _transferFunctionList = new ObservableCollection<string>
                (
                    new string[]
                    {
                        TransferFunction.Linear.GetDescription(),
                        TransferFunction.Sqrt.GetDescription(),
                        TransferFunction.In_5_50_Root.GetDescription(),
                        TransferFunction.Deprecated.GetDescription(),
                    }
                );
            return _transferFunctionList;
        }
    }
    private ObservableCollection<string> _loopAlarmLevelList;
    public ObservableCollection<string> LoopAlarmLevelList
    {
        get
        {
            // Low comes first and High second, so a selector index of 0 means Low and 1 means
            // High.
            if (_loopAlarmLevelList == null)
                _loopAlarmLevelList = new ObservableCollection<string>
                (
                    new string[]
                    {
                        AlarmLevel.Low.GetDescription(),
                        AlarmLevel.High.GetDescription(),
                    }
                );
            return _loopAlarmLevelList;
        }
    }
    private ObservableCollection<string> _pvUnitsList;
    public ObservableCollection<string> PVUnitsList
    {
        get
        {
            // A fixed subset of unit codes in display order, with pressure units first, then flow
            // units, then Probe. A selected index maps to this array, not to the numeric unit
            // code.
            if (_pvUnitsList == null)
                _pvUnitsList = new ObservableCollection<string>
                (
                    new string[]
                    {
                        UnitsCodes.InH2O.GetDescription(),
                        UnitsCodes.InHg.GetDescription(),
                        UnitsCodes.FtH2O.GetDescription(),
                        UnitsCodes.mmH2O.GetDescription(),
                        UnitsCodes.mmHg.GetDescription(),
                        UnitsCodes.psi.GetDescription(),
                        UnitsCodes.bar.GetDescription(),
                        UnitsCodes.mbar.GetDescription(),
                        UnitsCodes.g_SqCm.GetDescription(),
                        UnitsCodes.kg_SqCm.GetDescription(),
                        UnitsCodes.PA.GetDescription(),
                        UnitsCodes.kPA.GetDescription(),
                        UnitsCodes.torr.GetDescription(),
                        UnitsCodes.ATM.GetDescription(),
                        UnitsCodes.M3_H.GetDescription(),
                        UnitsCodes.Lt_H.GetDescription(),
                        UnitsCodes.M3_Mm.GetDescription(),
                        UnitsCodes.Lt_Mm.GetDescription(),
                        UnitsCodes.M3_S.GetDescription(),
                        UnitsCodes.Lt_S.GetDescription(),
                        UnitsCodes.Tn_H.GetDescription(),
                        UnitsCodes.Kg_Mm.GetDescription(),
                        UnitsCodes.Kg_H.GetDescription(),
                        UnitsCodes.Lb_Mm.GetDescription(),
                        UnitsCodes.Lb_H.GetDescription(),
                        UnitsCodes.Ft3_S.GetDescription(),
                        UnitsCodes.Ft3_Mm.GetDescription(),
                        UnitsCodes.Ft3_H.GetDescription(),
                        UnitsCodes.Bar3_S.GetDescription(),
                        UnitsCodes.Bar3_Mm.GetDescription(),
                        UnitsCodes.Bar3_H.GetDescription(),
                        UnitsCodes.Probe.GetDescription(),
                    }
                );
            return _pvUnitsList;
        }
    }
    private ObservableCollection<string> _pressureSensorTypeList;
    public ObservableCollection<string> PressureSensorTypeList
    {
        get
        {
            if (_pressureSensorTypeList is null)
            {
                // The array size equals the number of named members. Slot i gets the description
                // of the value numbered i, so this list is only correct while the enum values run
                // 0, 1, 2 … with no gaps.
                string[] list = new string[Enum.GetNames(typeof(PressureSensorType)).Length];
                // On an array, Count() gives the same result as Length.
                for (int i = 0; i < list.Count(); i++)
                    list[i] = ((PressureSensorType)i).GetDescription();
                _pressureSensorTypeList = new ObservableCollection<string>(list);
            }
            return _pressureSensorTypeList;
        }
    }
    private ObservableCollection<string> _materialTypeList;
    public ObservableCollection<string> MaterialTypeList
    {
        get
        {
            if (_materialTypeList is null)
            {
                // Uses the same index-equals-value mapping as the pressure sensor list, so
                // MaterialType values must also be contiguous from 0.
                string[] list = new string[Enum.GetNames(typeof(MaterialType)).Length];
                for (int i = 0; i < list.Count(); i++)
                    list[i] = ((MaterialType)i).GetDescription();
                _materialTypeList = new ObservableCollection<string>(list);
            }
            return _materialTypeList;
        }
    }
    private ObservableCollection<string> _materialFillingList;
    public ObservableCollection<string> MaterialFillingList
    {
        get
        {
            if (_materialFillingList is null)
            {
                // Same mapping rule: position i shows the description of MaterialFilling value i.
                string[] list = new string[Enum.GetNames(typeof(MaterialFilling)).Length];
                for (int i = 0; i < list.Count(); i++)
                    list[i] = ((MaterialFilling)i).GetDescription();
                _materialFillingList = new ObservableCollection<string>(list);
            }
            return _materialFillingList;
        }
    }
    private ObservableCollection<string> _materialMembraneTypeList;
    public ObservableCollection<string> MaterialMembraneTypeList
    {
        get
        {
            if (_materialMembraneTypeList is null)
            {
                // Same mapping rule: position i shows the description of MaterialMembraneType
                // value i.
                string[] list = new string[Enum.GetNames(typeof(MaterialMembraneType)).Length];
                for (int i = 0; i < list.Count(); i++)
                    list[i] = ((MaterialMembraneType)i).GetDescription();
                _materialMembraneTypeList = new ObservableCollection<string>(list);
            }
            return _materialMembraneTypeList;
        }
    }
    private ObservableCollection<string> _materialSealingTypeList;
    public ObservableCollection<string> MaterialSealingTypeList
    {
        get
        {
            if (_materialSealingTypeList is null)
            {
                // Same mapping rule: position i shows the description of MaterialSealingType value
                // i.
                string[] list = new string[Enum.GetNames(typeof(MaterialSealingType)).Length];
                for (int i = 0; i < list.Count(); i++)
                    list[i] = ((MaterialSealingType)i).GetDescription();
                _materialSealingTypeList = new ObservableCollection<string>(list);
            }
            return _materialSealingTypeList;
        }
    }
    private ObservableCollection<string> _connectionTypeList;
    public ObservableCollection<string> ConnectionTypeList
    {
        get
        {
            if (_connectionTypeList is null)
            {
                // Same mapping rule: position i shows the description of ConnectionType value i.
                string[] list = new string[Enum.GetNames(typeof(ConnectionType)).Length];
                for (int i = 0; i < list.Count(); i++)
                    list[i] = ((ConnectionType)i).GetDescription();
                _connectionTypeList = new ObservableCollection<string>(list);
            }
            return _connectionTypeList;
        }
    }
    private ObservableCollection<string> _threadTypeList;
    public ObservableCollection<string> ThreadTypeList
    {
        get
        {
            if (_threadTypeList is null)
            {
                // Same mapping rule: position i shows the description of ThreadType value i.
                string[] list = new string[Enum.GetNames(typeof(ThreadType)).Length];
                for (int i = 0; i < list.Count(); i++)
                    list[i] = ((ThreadType)i).GetDescription();
                _threadTypeList = new ObservableCollection<string>(list);
            }
            return _threadTypeList;
        }
    }
    private ObservableCollection<string> _adcGainTypeList;
    public ObservableCollection<string> ADCGainTypeList
    {
        get
        {
            if (_adcGainTypeList is null)
            {
                // Unlike the lists above, this one walks the actual enum values, so gaps in the
                // numbering do not matter. Entries come out in the order Enum.GetValues returns,
                // which is sorted by value.
                string[] list = new string[Enum.GetNames(typeof(AdcGainType)).Length];

                int index = 0;
                foreach (AdcGainType line in Enum.GetValues(typeof(AdcGainType)))
                    list[index++] = line.GetDescription();

                _adcGainTypeList = new ObservableCollection<string>(list);
            }
            return _adcGainTypeList;
        }
    }
    #endregion

    #region DEVICE DATA
    /// <summary>
    /// Parses the reply to command 210 and returns true once the first 7 bytes are decoded; any
    /// later bytes are ignored. With fewer than 7 bytes, it returns false and leaves every property
    /// unchanged.
    /// </summary>
    public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
    {
        if (data.Count >= 7)
        {
            // Bytes 0–1 hold the firmware CRC and bytes 2–3 the metrology CRC. Each is read as a
            // 16-bit value by Converter, which sets the byte order.
            FWCRC = Converter.GetUint16(data.ToArray(), 0);
            FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
            // Byte 4 becomes the output type and byte 5 the body type. Neither is range-checked,
            // so an unknown code is stored as an unnamed enum value.
            OutputType = (OutputType)data[4];
            BodyType = (TYPE)data[5];
            // Only a value of exactly 1 means trims are present. For example, 0 or 2 both give
            // IsNoTrims = true.
            IsNoTrims = data[6] != (byte)1;

            // Reads the SwVersion already stored on the device, so that value must be set before
            // this call. Only the low 6 bits are compared. For example, 0x4A masks to 10 (< 11),
            // which sets IsNoTrimsUser to true; 0x4B masks to 11, which sets it to false.
            if (!IsNoTrims)
                IsNoTrimsUser = ((SwVersion & 0x3F) < 11);
            else
                IsNoTrimsUser = true;

            // BodyType has already raised its own change notification at this point, so listeners
            // may briefly see the old picture before DevicePicture is updated below.
            switch (BodyType)
            {
                case TYPE.D://Корпус DIN
                    DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
                    break;
                case TYPE.T://T-образный корпус
                    DevicePicture = "/MainApp;component/Forms/HartDevices/Images/ID_T.png";
                    break;
                case TYPE.Ti://T-образный корпус с индикатором
                    DevicePicture = "/MainApp;component/Forms/HartDevices/Images/ID_Ti.png";
                    break;
                case TYPE.N://N-образный корпус
                // N and Ni share a case, so the indicator variant gets the same generic image.
                case TYPE.Ni://N-образный корпус с индикатором
                    DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
                    break;
                case TYPE.TR_N1://N-образный корпус c трансмиттером (Н1)
                    DevicePicture = "/MainApp;component/Forms/HartDevices/Images/ID_N1.png";
                    break;
                case TYPE.TR_N2://N-образный корпус c трансмиттером (Н2)
                    DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
                    break;
                case TYPE.TR_K://DIND(С)A
                    DevicePicture = "/MainApp;component/Forms/HartDevices/Images/ID_Tr.png";
                    break;
                case TYPE.TR_G://квадратный корпус в раме кронштейна
                    DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
                    break;
                // Covers TR_N3 and any unnamed body code read from byte 5.
                default:
                    DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
                    break;
            }
            // Returns true even when the body type is unknown; only reply length decides the
            // result.
            return true;
        }
        return false;
    }
    #endregion
}
}
