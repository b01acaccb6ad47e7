/*
 * Models one HART field-device type as a Device subclass. Static vendor and device-ID lists plus a
 * display name identify the type, and lazily built string lists supply the option texts a view can
 * bind to. The override of the command 210 handler parses a reply payload into firmware checksums,
 * output type, a sensor-change flag and a body-type byte, then derives the type text and picture
 * path from them. Every public setter raises OnPropertyChanged, so bound views refresh as each
 * field is parsed.
 */
using Hart;
using Hart.UniversalCommands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace MainApp.HartDevices
{
	public class PI001_PE : Device
	{
		#region Static Fields

		public static readonly List<Enums.ManufactorID> ClassVendor = new List<Enums.ManufactorID>
		{
			Enums.ManufactorID.PointLLC_H7
		};
		public static readonly List<Enums.DeviceID> ClassDeviceID = new List<Enums.DeviceID>
		{
			Enums.DeviceID.PI001_PE_H7
		};
		public static readonly string ClassDeviceName = "ПИ-001/ПЕ (УПЕ)";
		private static readonly string _classModuleVersion = "0.9.0.0";

		#endregion Static Fields


		#region Static Prop

		/// <summary>
		/// Instance accessor for the static version string, so it can be read through an object
		/// rather than the type.
		/// </summary>
		public string ClassModuleVersion { get { return _classModuleVersion; } }

		#endregion Static Prop


		#region Static Methods

		/// <summary>
		/// Body variants as carried in byte 6 of the command 210 reply; values run 0 to 7 in
		/// declaration order, and each Description is the text TypeList shows.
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
			AIR
		};

		/// <summary>
		/// Internal, so code in the same assembly can write the body type directly, which skips the
		/// change notification the property raises.
		/// </summary>
		internal TYPE _bodyType;
		public TYPE BodyType
		{
			get { return _bodyType; }
			// Each assignment raises the notification, even when the new value equals the old one.
			protected set
			{
				_bodyType = value;
				OnPropertyChanged("BodyType");
			}
		}

		/// <summary>
		/// Starts on the placeholder picture and is replaced once C210_ReadDeviceAdditionalInfo
		/// accepts a reply.
		/// </summary>
		private string _devicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
		public string DevicePicture
		{
			get { return _devicePicture; }
			set
			{
				_devicePicture = value;
				OnPropertyChanged("DevicePicture");
			}
		}
		/// <summary>
		/// Generic text until a reply sets the ПЕ or УПЕ variant from the sensor-change flag.
		/// </summary>
		internal string _deviceTypeText = "ПИ-001";
		public string DeviceTypeText
		{
			get { return _deviceTypeText; }
			set
			{
				_deviceTypeText = value;
				OnPropertyChanged("DeviceTypeText");
			}
		}

		#endregion Static Methods


		#region Fields

		private ObservableCollection<string> _typeList;
		private ObservableCollection<string> _transferFunctionList;
		private ObservableCollection<string> _sensorTypeList;
		private ObservableCollection<string> _sensorConnectionSchemeList;
		private ObservableCollection<string> _loopAlarmLevelList;
		private ObservableCollection<string> _sensorMathTypeList;
		private ObservableCollection<string> _sensorCalcTypeList;

		#endregion Fields


		#region Properties

		/// <summary>
		/// Built on first read and then cached; position i holds the description of TYPE value i,
		/// which holds only while the enum values stay contiguous from 0, so an explicit value with
		/// a gap would shift every later text.
		/// </summary>
		public ObservableCollection<string> TypeList
		{
			get
			{
				if (_typeList == null)
				{
					string[] typeDesc = new string[Enum.GetNames(typeof(TYPE)).Length];
					for (int i = 0; i < typeDesc.Count(); i++)
						typeDesc[i] = ((TYPE)(byte)i).GetDescription();

					_typeList = new ObservableCollection<string>(typeDesc);
				}
				return _typeList;
			}
		}

		/// <summary>
		/// The two null entries keep the list at four positions, so indices 2 and 3 exist but show
		/// no text.
		/// </summary>
		public ObservableCollection<string> TransferFunctionList
		{
			get
			{
				if (_transferFunctionList == null)
				{
					_transferFunctionList = new ObservableCollection<string>(new string[]{
						Enums.TransferFunction.Linear.GetDescription(),
						Enums.TransferFunction.Sqrt.GetDescription(),
						null,
						null
					});
				}
				return _transferFunctionList;
			}
		}

		/// <summary>
		/// Fifteen descriptions in fixed order starting with Na; a position here is set by this
		/// order, not by the enum value.
		/// </summary>
		public ObservableCollection<string> SensorTypeList
		{
			get
			{
				if (_sensorTypeList == null)
				{
					_sensorTypeList = new ObservableCollection<string>(new string[]{
						Enums.SensorType.Na.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFM3051.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFP5051.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFM3151.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFM2051.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFP4051.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFP2061.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFP2051.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFP2050.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFM2050.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFP2010.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFP4013.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFP2013.GetDescription(),
						Enums.SensorType.Transmitter_EcnoFM2011.GetDescription(),
                        Enums.SensorType.Transmitter_EcnoFP2011.GetDescription()
                    });
				}
				return _sensorTypeList;
			}
		}
		/// <summary>
		/// Offers a single connection scheme for this device.
		/// </summary>
		public ObservableCollection<string> SensorConnectionSchemeList
		{
			get
			{
				if (_sensorConnectionSchemeList == null)
				{
					_sensorConnectionSchemeList = new ObservableCollection<string>(new string[] {
					Enums.SensorConnectionScheme._2_wire_LinearAndSquareRoot.GetDescription()
					});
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
					_loopAlarmLevelList = new ObservableCollection<string>(new string[] {
					Enums.AlarmLevel.Low.GetDescription(),
					Enums.AlarmLevel.High.GetDescription()
					});
                }
				return _loopAlarmLevelList;
			}
		}
        /// <summary>
        /// Same index-equals-value construction as TypeList, over SensorMathType, starting at 0.
        /// </summary>
        public ObservableCollection<string> SensorMathTypeList
		{
			get
			{
				if (_sensorMathTypeList == null)
				{
                    var paramDesc = new string[System.Enum.GetNames(typeof(Enums.SensorMathType)).Length];
                    for (int i = 0; i < paramDesc.Count(); i++)
                        paramDesc[i] = ((Enums.SensorMathType)(byte)i).GetDescription();
                    _sensorMathTypeList = new ObservableCollection<string>(paramDesc);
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
                    _sensorCalcTypeList = new ObservableCollection<string>(new string[]{
                        Enums.SensorCalcType.AbsolutePressure.GetDescription(),
                        Enums.SensorCalcType.Orifice.GetDescription()
                    });
                }
                return _sensorCalcTypeList;
            }
        }


		#endregion Properties


		#region Constructor

		public PI001_PE()
			: base()
		{
			// Limits the polling-address range to 0x40 (64).
			MaxPollingAddr = 0x40;
		}

		#endregion Constructor


		#region Methods

		/// <summary>
		/// Layout read: bytes 0-1 firmware CRC, 2-3 metrology CRC, 4 output type, 5 sensor-change
		/// flag, 6 body type. With fewer than 7 bytes it returns false and changes nothing; bytes
		/// past index 6 are ignored.
		/// </summary>
		public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
		{
			if (data.Count >= 7)
			{
				FWCRC = Converter.GetUint16(data.ToArray(), 0);
				FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
				OutputType = (Enums.OutputType)data[4];
				// Only exactly 0x01 counts as true; 0x00 or any other byte, such as 0x02, reads as
				// false.
				IsCanChangeSensor = data[5] == 0x01;
                DeviceTypeText = IsCanChangeSensor ? "ПИ-001/УПЕ" : "ПИ-001/ПЕ";
                // Any byte casts without error; for example 2 gives Dn and PI001_UP_Dn.png, while
                // 9 matches no case and takes the placeholder.
                BodyType = (TYPE)data[6];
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
                    // AIR has no picture of its own and ends up here with any undefined value.
                    default:
						DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
						break;
                }
                return true;
			}
			return false;
		}


		#endregion Methods

	}
}
