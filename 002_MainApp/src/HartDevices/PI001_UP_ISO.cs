/*
 * Describes one transmitter model for a device framework built on a Device base class. It
 * publishes lazily built lists of display texts that a WPF view can bind to for sensor, unit,
 * math, alarm, drift and variable-mapping choices. Device data enters through
 * C210_ReadDeviceAdditionalInfo, which unpacks a reply payload into firmware checksums, output
 * type, a sensor-change flag and the housing variant, then swaps the bound picture path.
 * CS64772_ReadEventLogPage checks and walks an event-log page reply. EventRecord is the notifying
 * row type held in EventLog, and setters push changes to the view through OnPropertyChanged.
 */
using Hart.UniversalCommands;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Hart;
using System.Runtime.CompilerServices;

namespace MainApp.HartDevices
{
	using static Hart.UniversalCommands.Enums;
	public class PI001_UP_ISO : Device
	{
		/// <summary>
		/// Internal backing field for BodyType; code that writes it directly skips the change
		/// notification that the property setter raises.
		/// </summary>
		internal TYPE _bodyType;

		/// <summary>
		/// Starts on the K-housing picture, so the view has an image before any device reply has
		/// set the variant.
		/// </summary>
		string _devicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_K.png";

		private ObservableCollection<string> _typeList;
		private ObservableCollection<string> _transferFunctionList;
		private ObservableCollection<string> _sensorTypeList;
		private ObservableCollection<string> _sensorResistorConnectionSchemeList;
		private ObservableCollection<string> _mathModeList;
		private ObservableCollection<string> _loopAlarmLevelList;
		private ObservableCollection<string> _sensorMathTypeList;
		private ObservableCollection<string> _sensorCalcTypeList;
		private ObservableCollection<string> _cjModeList;
		private ObservableCollection<string> _UnitsList;
		private ObservableCollection<string> _driftModeList;
		private ObservableCollection<string> _driftAlarmRuleList;
		private ObservableCollection<string> _driftStatusList;
		/// <summary>
		/// Created up front, unlike the choice lists, so EventLog is never null on first bind.
		/// </summary>
		private ObservableCollection<EventRecord> _eventLog = new ObservableCollection<EventRecord>();

		/// <summary>
		/// Shared source for the four variable-mapping lists; the order here is the order the view
		/// shows.
		/// </summary>
		static readonly List<string> _varMapTypes = new List<string>() { "Сенсор 1", "Сенсор 2", "Ф-ция от двух сенсоров", "Компенсация ХС", "Значение ЧЭ сенсора 1", "Значение ЧЭ сенсора 2", "Напряжение питания" };
		/// <summary>
		/// Each mapping gets its own collection copied from the shared list, so changing one (for
		/// example PV) leaves SV, TV and QV untouched.
		/// </summary>
		private ObservableCollection<string> _pvMapping = new ObservableCollection<string>(_varMapTypes);
		private ObservableCollection<string> _svMapping = new ObservableCollection<string>(_varMapTypes);
		private ObservableCollection<string> _tvMapping = new ObservableCollection<string>(_varMapTypes);
		private ObservableCollection<string> _qvMapping = new ObservableCollection<string>(_varMapTypes);

		/// <summary>
		/// The identity values are static, so they can be read without creating an instance.
		/// </summary>
		public static readonly List<ManufactorID> ClassVendor = new List<ManufactorID>() { (ManufactorID)0x60B2 };	//ID=24754
		public static readonly List<DeviceID> ClassDeviceID = new List<DeviceID>() { (DeviceID)0xE357 };			//ID=58199
		public static readonly string ClassDeviceName = "ПИ-001/УП";
		static readonly string _classModuleVersion = "0.9.0.0";
		public string ClassModuleVersion => _classModuleVersion;

		/// <summary>
		/// Declared values run 0 to 8 without gaps; TypeList and the picture switch both rely on
		/// this byte numbering.
		/// </summary>
		public enum TYPE : byte
		{
			[Description("Корпус Е")]
			E = 0,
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
			SELRENO,		
		}

		public PI001_UP_ISO()
		{
			MaxPollingAddr = 64;
		}

		/// <summary>
		/// The setter is protected, so the view cannot set the variant; every assignment raises a
		/// notification.
		/// </summary>
		public TYPE BodyType { get { return _bodyType; } protected set { _bodyType = value; OnPropertyChanged(); } }
		public string DevicePicture { get => _devicePicture; set { _devicePicture = value; OnPropertyChanged(); } }		
		/// <summary>
		/// Replacing the whole collection raises a notification, so bindings switch to the new
		/// instance.
		/// </summary>
		public ObservableCollection<EventRecord> EventLog { get { return _eventLog; } set { _eventLog = value; OnPropertyChanged(); } }
		
		/// <summary>
		/// Built on first read and cached; later reads return the same instance.
		/// </summary>
		public ObservableCollection<string> TypeList
		{
			get
			{
				if (_typeList == null)
				{
					// One slot per TYPE name, and each index i is cast to TYPE. With nine names,
					// indexes 0 to 8 give E through SELRENO in declaration order.
					string[] tmpArray = new string[Enum.GetNames(typeof(TYPE)).Length];
					for (int i = 0; i < tmpArray.Count(); i++)
					{
						tmpArray[i] = Enums.GetDescription((TYPE)(byte)i);
					}
					_typeList = new ObservableCollection<string>(tmpArray);
				}
				return _typeList;
			}
		}

		/// <summary>
		/// Here and in the hand-written lists below, the order of entries fixes each text's index
		/// in the bound list, independent of the enum's own numeric values.
		/// </summary>
		public ObservableCollection<string> TransferFunctionList
		{
			get
			{
				if (_transferFunctionList == null)
					_transferFunctionList = new ObservableCollection<string>(new string[]
					{
						Enums.GetDescription(Enums.TransferFunction.Linear),
						Enums.GetDescription(Enums.TransferFunction.Unknown),
				});
				return _transferFunctionList;
			}
		}

		/// <summary>
		/// Only the sensor kinds named here are offered, in this written order rather than the
		/// enum's order.
		/// </summary>
		public ObservableCollection<string> SensorTypeList
		{
			get
			{
				if (_sensorTypeList == null)
					_sensorTypeList = new ObservableCollection<string>(new string[]
					{
						Enums.GetDescription(Enums.SensorType.Types_Thermistor_YSI_NeutralTransmissions),
						Enums.GetDescription(Enums.SensorType.Types_RTD_Business),
						Enums.GetDescription(Enums.SensorType.Types_ThermocoupleBusiness),
						Enums.GetDescription(Enums.SensorType.Types_RTD),
						Enums.GetDescription(Enums.SensorType.A_Thermocouple),
						Enums.GetDescription(Enums.SensorType.A_RTD),
						Enums.GetDescription(Enums.SensorType.PRB),
						Enums.GetDescription(Enums.SensorType.B_RTD_385Curve),
						Enums.GetDescription(Enums.SensorType.C_Thermocouple),
						Enums.GetDescription(Enums.SensorType.D_Thermocouple),
						Enums.GetDescription(Enums.SensorType.D_RTD_385Curve),
						Enums.GetDescription(Enums.SensorType.XKE),
						Enums.GetDescription(Enums.SensorType.E_RTD_3916Curve),
						Enums.GetDescription(Enums.SensorType.F_Thermocouple),
						Enums.GetDescription(Enums.SensorType.G_Thermocouple),
						Enums.GetDescription(Enums.SensorType.H_ThermocoupleBusiness),
						Enums.GetDescription(Enums.SensorType.H_RTD_3926_ITS_90),
						Enums.GetDescription(Enums.SensorType.MV),
						Enums.GetDescription(Enums.SensorType.Nothing),
						Enums.GetDescription(Enums.SensorType.NBS_Thermocouple),
						Enums.GetDescription(Enums.SensorType.XKL),
						Enums.GetDescription(Enums.SensorType.U_Thermocouple),
					Enums.GetDescription(Enums.SensorType.I_RTD_3918_ITS_90_3),
						Enums.GetDescription(Enums.SensorType.Linear_mV_mA),
						Enums.GetDescription(Enums.SensorType.Raw_Rtd),
						Enums.GetDescription(Enums.SensorType.USB_Thermocouple),
						Enums.GetDescription(Enums.SensorType.USB_RTD),
						Enums.GetDescription(Enums.SensorType.GKG),
						Enums.GetDescription(Enums.SensorType.XAK),
				});
				return _sensorTypeList;
			}
		}


		public ObservableCollection<string> SensorResistorConnectionSchemeList
		{
			get
			{
				if (_sensorResistorConnectionSchemeList == null)
					_sensorResistorConnectionSchemeList = new ObservableCollection<string>(new string[]
					{
						Enums.GetDescription(Enums.SensorResistanceConnectionScheme.FourWire),
						Enums.GetDescription(Enums.SensorResistanceConnectionScheme.ThreeWire),
						Enums.GetDescription(Enums.SensorResistanceConnectionScheme.TwoWire)
					});

				return _sensorResistorConnectionSchemeList;
			}
		}


		public ObservableCollection<string> MathModeList
		{
			get
			{
				if (_mathModeList == null)
					_mathModeList = new ObservableCollection<string>(new string[]
					{
						Enums.GetDescription(Enums.SensorMathType.Avg),
						Enums.GetDescription(Enums.SensorMathType.Average_UsePV_Only),
						Enums.GetDescription(Enums.SensorMathType.Diff),
						Enums.GetDescription(Enums.SensorMathType.Max),
						Enums.GetDescription(Enums.SensorMathType.Min)
					});

				return _mathModeList;
			}
		}
		public ObservableCollection<string> LoopAlarmLevelList
		{
			get
			{
				if (_loopAlarmLevelList == null)
					_loopAlarmLevelList = new ObservableCollection<string>(new string[]
					{
						Enums.GetDescription(Enums.AlarmLevel.Low),
						Enums.GetDescription(Enums.AlarmLevel.High),
						Enums.GetDescription(Enums.AlarmLevel.HigLog)
					});

				return _loopAlarmLevelList;
			}
		}

		/// <summary>
		/// MathModeList picks five members by hand, but this list covers every SensorMathType name
		/// by casting indexes 0 to n-1. It therefore matches the enum only if its values run
		/// consecutively from zero.
		/// </summary>
		public ObservableCollection<string> SensorMathTypeList
		{
			get
			{
				if (_sensorMathTypeList == null)
				{
					string[] tmpArray = new string[Enum.GetNames(typeof(SensorMathType)).Length];
					for (int i = 0; i < tmpArray.Count(); i++)
					{
						tmpArray[i] = Enums.GetDescription((SensorMathType)(byte)i);
					}
					_sensorMathTypeList = new ObservableCollection<string>(tmpArray);
				}
				return _sensorMathTypeList;
			}
		}


		public ObservableCollection<string> SensorCalcTypeList
		{
			get
			{
				if (_sensorCalcTypeList == null)
					_sensorCalcTypeList = new ObservableCollection<string>(new string[]
					{
						Enums.GetDescription(Enums.SensorCalcType.Direct),
						Enums.GetDescription(Enums.SensorCalcType.Inverse)
					});

				return _sensorCalcTypeList;
			}
		}


		public ObservableCollection<string> CJModeList
		{
			get
			{
				if (_cjModeList == null)
					_cjModeList = new ObservableCollection<string>(new string[]
					{
						Enums.GetDescription(Enums.CJMode.Automatic),
						Enums.GetDescription(Enums.CJMode.Manual),
						Enums.GetDescription(Enums.CJMode.None)
					});

				return _cjModeList;
			}
		}

		public ObservableCollection<string> UnitsList
		{
			get
			{
				// Lazily created like the other lists; it offers only the four temperature units.
				if (_UnitsList == null)

					_UnitsList = new ObservableCollection<string> (new string[]
					{
					Enums.GetDescription(Enums.UnitsCodes.Celsius),
					Enums.GetDescription(Enums.UnitsCodes.Fahrenheit),
					Enums.GetDescription(Enums.UnitsCodes.Rankine),
					Enums.GetDescription(Enums.UnitsCodes.Kelvin)
				});
				return _UnitsList;
			}
		}

		/// <summary>
		/// Read-only: the view can change the items but cannot swap the collection.
		/// </summary>
		public ObservableCollection<string> PVMapping { get => _pvMapping; }

		public ObservableCollection<string> SVMapping { get => _svMapping; }

		public ObservableCollection<string> TVMapping { get => _tvMapping; }

		public ObservableCollection<string> QVMapping { get => _qvMapping; }

		public ObservableCollection<string> DriftModeList
		{
			get
			{
				if (_driftModeList == null)
					_driftModeList = new ObservableCollection<string>(new string[]
					{
						Enums.GetDescription(Enums.DriftMode.Disabled),
						Enums.GetDescription(Enums.DriftMode.Offset),
						Enums.GetDescription(Enums.DriftMode.Scale),
					});
				return _driftModeList;
			}
		}
		public ObservableCollection<string> DriftAlarmRuleList
		{
			get
			{
				if (_driftAlarmRuleList == null)
					_driftAlarmRuleList = new ObservableCollection<string>(new string[]
					{
						Enums.GetDescription(Enums.DriftAlarmRule.Disabled),
						Enums.GetDescription(Enums.DriftAlarmRule.EnabledRemovalAlarm),
						Enums.GetDescription(Enums.DriftAlarmRule.EnabledDriftAlarm),
					});
				return _driftAlarmRuleList;
			}
		}
		public ObservableCollection<string> DriftStatusList
		{
			get
			{
				if (_driftStatusList == null)
					_driftStatusList = new ObservableCollection<string>(new string[]
					{
						Enums.GetDescription(Enums.DriftStatus.Unknown),
						Enums.GetDescription(Enums.DriftStatus.Ok),
						Enums.GetDescription(Enums.DriftStatus.Conformity),
						Enums.GetDescription(Enums.DriftStatus.NonConformity),
					});
				return _driftStatusList;
			}
		}


		#region DEVICE_METHODS
		/// <summary>
		/// The payload needs at least seven bytes. Bytes 0-1 and 2-3 are two 16-bit checksums read
		/// through Converter, byte 4 is the output type, byte 5 is the sensor-change flag and byte
		/// 6 is the housing variant. A shorter payload returns false and changes nothing.
		/// </summary>
		public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
		{
			if (data.Count < 7)
				return false;
			FWCRC = Converter.GetUint16(data.ToArray(), 0);
			FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
			OutputType = (Enums.OutputType)data[4];
			// Only the value 1 counts as true; 0, 2 or any other byte gives false.
			IsCanChangeSensor = data[5] == 1;
			// The raw byte is cast with no range check, so a value such as 9 becomes an undeclared
			// TYPE and ends in the default branch below. BodyType notifies before DevicePicture is
			// updated.
			BodyType = (TYPE)data[6];
			// AIR has no case of its own, so it shows the fallback picture, as does any undeclared
			// value.
			switch (BodyType)
			{
				case TYPE.Dn: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_UP_Dn.png"; break;
				case TYPE.Kn: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_UP_Kn.png"; break;
				case TYPE.E: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_E.png"; break;
				case TYPE.K: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_K.png"; break;
				case TYPE.D: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_D.png"; break;
				case TYPE.P_Pi: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_P_PI.png"; break;
				case TYPE.T_Ti: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_T_TI.png"; break;
				case TYPE.SELRENO: DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_W.png"; break;
				default:
					DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_NA.png"; break;
			}
			return true;
		}



		/// <summary>
		/// Keys are special command numbers; 64772 pairs with CS64772_ReadEventLogPage.
		/// </summary>
		public static Dictionary<int, string> SpecialCommandsDescription = new Dictionary<int, string>()
		{
			{ 64772, "Считать страницу журнала событий" },
		};

		public bool CS64772_ReadEventLogPage(List<byte> data)
		{
			// 129 bytes is one leading type byte plus eight records of 16 bytes; shorter replies
			// return false.
			if (data.Count < 129)
				return false;

			byte[] buffer = new byte[16];
			byte[] rxBuffer = data.ToArray();
			int Type = rxBuffer[0];

			// Record i is taken from offset 1 + i*16, so record 0 comes from bytes 1-16 and record
			// 7 from bytes 113-128. Each record is copied into the same 16-byte buffer.
			for (int i = 0; i < 8; i++)
			{
				Array.Copy(rxBuffer, 1 + i * 16, buffer, 0, 16);
			}
			return true;
		}

		/// <summary>
		/// One event-log row; every property setter raises PropertyChanged with its own name
		/// through CallerMemberName.
		/// </summary>
		public class EventRecord : INotifyPropertyChanged
		{
			int _id;

			public event PropertyChangedEventHandler PropertyChanged;

			public int ID { get => _id; set { _id = value; OnPropertyChanged(); } }
			public string Message { get => _message; set { _message = value; OnPropertyChanged(); } }
			public DateTime Timestamp { get => _timeStamp; set { _timeStamp = value; OnPropertyChanged(); } }

			string _message = "";
			/// <summary>
			/// Until SetTimestamp is called, the row carries the moment it was created.
			/// </summary>
			DateTime _timeStamp = DateTime.Now;

			public EventRecord(int ID)
			{
				this.ID = ID;
			}

			/// <summary>
			/// Treats the value as Unix seconds in UTC and stores it converted to local time. For
			/// example, 3600 is one hour after the epoch, shown in the machine's time zone;
			/// negative values fall before the epoch.
			/// </summary>
			public void SetTimestamp(int timestamp)
			{
				var dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);
				var dateTime = dateTimeOffset.LocalDateTime;
				Timestamp = dateTime;
			}

			public void OnPropertyChanged([CallerMemberName] string prop = "")
			{
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
			}
		}
		#endregion

		

	}
}
