/*
 * Describes one HART 5 device type. Two static lists name the manufacturer and device ID it
 * covers, and instance properties hold the body type, picture path and type text. String lists of
 * selectable options are built lazily and cached. Reply handlers override base-class methods: each
 * checks the payload length, decodes fixed offsets through Converter, stores the values in
 * inherited properties, and returns false on a short payload. Commands 219 and 220 each come as a
 * pair: one overload queues a request Frame in _sendMessages, and the List<byte> overload decodes
 * the reply.
 */
using Hart;
using Hart.SpecialCommands;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace MainApp.HartDevices
{
	/// <summary>
	/// Each static list below holds a single entry, so this class covers one manufacturer ID and
	/// one device ID.
	/// </summary>
	public class PI001_PS_HART5 : Device
	{
		/// <summary>
		/// Класс поддерживаемых производителей
		/// </summary>
		public static readonly List<ManufactorID> ClassVendor = new List<ManufactorID>()
		{
			ManufactorID.PointLLC_H5,
		};

		/// <summary>
		/// Класс поддерживаемых типов устройств
		/// </summary>
		public static readonly List<DeviceID> ClassDeviceID = new List<DeviceID>()
		{
			DeviceID.PI001_PS_H5,
		};

		/// <summary>
		/// Название поддерживаемого класса устройств
		/// </summary>
		static public readonly string ClassDeviceName = "ПИ-001/ПC (УПC)";

		/// <summary>
		/// Версия модуля поддержки класса устройств
		/// </summary>
		private static readonly string _classModuleVersion = "0.9.0.0";
		public string ClassModuleVersion { get { return _classModuleVersion; } }

		public PI001_PS_HART5() :
			base()
		{
			MaxPollingAddr = 16;
		}

		/// <summary>
		/// Body variant read from byte 6 of the command 210 reply; the values run 0 to 9 with no
		/// gaps, which TypeList relies on.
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
		/// Internal, so code in the same assembly can set the value without the protected setter
		/// and its OnPropertyChanged call.
		/// </summary>
		internal TYPE _bodyType;
		public TYPE BodyType
		{
			get { return _bodyType; }
			protected set { _bodyType = value; OnPropertyChanged(); }
		}

		/// <summary>
		/// Fallback picture, kept until C210 chooses one from the body type.
		/// </summary>
		private string _devicePicture = @"/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
		public string DevicePicture
		{
			get { return _devicePicture; }
			set { _devicePicture = value; OnPropertyChanged(); }
		}

		/// <summary>
		/// Generic text, kept until C210 replaces it based on the sensor-change flag.
		/// </summary>
		internal string _deviceTypeText = "ПИ-001";
		public string DeviceTypeText
		{
			get { return _deviceTypeText; }
			set { _deviceTypeText = value; OnPropertyChanged(); }
		}
		private ObservableCollection<string> _typeList;
		public ObservableCollection<string> TypeList
		{
			get
			{
				// Built on first read and cached, so later reads return the same collection
				// instance.
				if (_typeList == null)
				{
					// Casts each index back to TYPE, which works because the values are
					// contiguous: ten names give indexes 0 to 9, mapping to E through N3.
					var l = new string[Enum.GetNames(typeof(TYPE)).Length];
					for (int i = 0; i < l.Count(); i++)
					{
						l[i] = ((TYPE)(byte)i).GetDescription();
					}
					_typeList = new ObservableCollection<string>(l);
				}
				return _typeList;
			}
		}

		private ObservableCollection<string> _transferFunctionList;
		public ObservableCollection<string> TransferFunctionList
		{
			get
			{
				if (_transferFunctionList == null)
				{
					// Four slots, of which only the first two carry text; the last two stay null.
					var l = new string[]
					{
						TransferFunction.Linear.GetDescription(),
						TransferFunction.OnlyUpSqrt.GetDescription(),
						null,
						null,
					};
					_transferFunctionList = new ObservableCollection<string>(l);
				}
				return _transferFunctionList;
			}
		}

		private ObservableCollection<string> _sensorTypeList;
		public ObservableCollection<string> SensorTypeList
		{
			get
			{

				if (_sensorTypeList == null)
				{
					// Fourteen ranges, M0 through M600, in this fixed order.
					var l = new string[]
					{
						SensorType.M0.GetDescription(),
						SensorType.M1.GetDescription(),
						SensorType.M2_5.GetDescription(),
						SensorType.M6.GetDescription(),
						SensorType.M10.GetDescription(),
						SensorType.M16.GetDescription(),
						SensorType.M25.GetDescription(),
						SensorType.M40.GetDescription(),
						SensorType.M60.GetDescription(),
						SensorType.M100.GetDescription(),
						SensorType.M160.GetDescription(),
						SensorType.M250.GetDescription(),
						SensorType.M400.GetDescription(),
						SensorType.M600.GetDescription(),
					};
					_sensorTypeList = new ObservableCollection<string>(l);
				}
				return _sensorTypeList;
			}
		}
		private ObservableCollection<string> _sensorConnectionSchemeList;
		public ObservableCollection<string> SensorConnectionSchemeList
		{
			get
			{
				if (_sensorConnectionSchemeList == null)
				{
					var l = new string[]
					{
						SensorConnectionScheme.TwoRemote.GetDescription(),
					};
					_sensorConnectionSchemeList = new ObservableCollection<string>(l);
				}
				return _sensorConnectionSchemeList;
			}
		}

		private ObservableCollection<string> _loopAlarmLevelList;
		public ObservableCollection<string> LoopAlarmLevelList
		{
			get
			{
				if (_loopAlarmLevelList == null)
				{
					var l = new string[]
					{
						AlarmLevel.Low.GetDescription(),
						AlarmLevel.High.GetDescription(),
					};
					_loopAlarmLevelList = new ObservableCollection<string>(l);
				}
				return _loopAlarmLevelList;
			}
		}
		private ObservableCollection<string> _sensorMathTypeList;
		public ObservableCollection<string> SensorMathTypeList
		{
			get
			{
				if (_sensorMathTypeList == null)
				{
					// Uses the same index-to-enum cast as TypeList, so the text matches only if
					// SensorMathType values run from 0 without gaps.
					var l = new string[Enum.GetNames(typeof(SensorMathType)).Length];
					for (int i = 0; i < l.Count(); i++)
					{
						l[i] = ((SensorMathType)(byte)i).GetDescription();
					}
					_sensorMathTypeList = new ObservableCollection<string>(l);
				}
				return _sensorMathTypeList;
			}
		}
		private ObservableCollection<string> _sensorCalcTypeList;
		public ObservableCollection<string> SensorCalcTypeList
		{
			get
			{
				if (_sensorCalcTypeList == null)
				{
					var l = new string[]
					{
						SensorCalcType.Lin.GetDescription(),
						SensorCalcType.Square.GetDescription(),
					};
					_sensorCalcTypeList = new ObservableCollection<string>(l);
				}
				return _sensorCalcTypeList;
			}
		}

		#region Device specific commands realization

		/// <summary>
		/// Decodes the command 210 reply and needs at least 7 bytes: 0-1 firmware CRC, 2-3
		/// metrology CRC, 4 output type, 5 sensor-change flag, 6 body type. A shorter payload
		/// returns false and leaves every property unchanged.
		/// </summary>
		public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
		{
			if (data.Count >= 7)
			{
				FWCRC = Converter.GetUint16(data.ToArray(), 0);
				FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
				OutputType = (OutputType)data[4];
				// Only the exact value 1 counts as true; 2 or 255 read as false.
				IsCanChangeSensor = data[5] == 1;
				// A set flag gives the /УПС text; otherwise the text is /ПС.
				DeviceTypeText = IsCanChangeSensor ? "ПИ-001/УПС" : "ПИ-001/ПС";
				BodyType = (TYPE)data[6];
				// Picks the picture for the body type. Dn and Kn use the UP images, while AIR, N3
				// and any byte above 9 fall to the NA picture. Example: byte 6 = 8 gives WIKA and
				// PI001_W.png.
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

		/// <summary>
		/// Корректировка нуля ЦАП датчика
		/// </summary>
		public override bool C202_AdjustSensorZero(List<byte> data)
		{
			// Bytes 0-3 are decoded as a float into the zero coefficient; any extra bytes are
			// ignored.
			if (data.Count >= 4)
			{
				CoefficientZero1 = Converter.GetFloat(data.ToArray(), 0);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Корректировка разности ЦАП датчика
		/// </summary>
		public override bool C203_AdjustSensorSpan(List<byte> data)
		{
			// Same layout as C202: a float at offset 0, stored as the span coefficient.
			if (data.Count >= 4)
			{
				CoefficientSpan1 = Converter.GetFloat(data.ToArray(), 0);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Чтение сырых значений датчика
		/// </summary>
		public override bool C204_GetRawSensor(List<byte> data)
		{
			// The float at offset 0 becomes RawPV; fewer than 4 bytes return false.
			if (data.Count >= 4)
			{
				RawPV = Converter.GetFloat(data.ToArray(), 0);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Сброс корректировки датчика
		/// </summary>
		public override bool C205_ResetSensorAdjust(List<byte> data)
		{
			// Any non-empty reply resets the stored coefficients to zero 0 and span 1; the byte
			// values themselves are not read.
			if (data.Count >= 1)
			{
				CoefficientZero1 = 0;
				CoefficientSpan1 = 1;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Чтение масштабных коэффициентов
		/// </summary>
		public override bool C216_ReadKVD(List<byte> data)
		{
			// Needs 25 bytes: byte 0 is the calculation type, then three 8-byte doubles at offsets
			// 1, 9 and 17, the last one ending at byte 24.
			if (data.Count >= 25)
			{
				SensorCalcType0 = (SensorCalcType)data[0];
				KVDA0 = Converter.GetDouble(data.ToArray(), 1);
				KVDB0 = Converter.GetDouble(data.ToArray(), 9);
				KVDR0 = Converter.GetDouble(data.ToArray(), 17);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Запись масштабных коэффициентов
		/// </summary>
		public override bool C217_WriteKVD(List<byte> data)
		{
			// The write reply is parsed with the read layout, and the read handler's result is
			// returned.
			return C216_ReadKVD(data);
		}
		/// <summary>
		/// Чтение типа входа датчика
		/// </summary>
		public bool C219_ReadInputType()
		{
			// Queues a command 219 request with an empty payload to the long address; the
			// List<byte> overload decodes the reply.
			_sendMessages.Enqueue(new Frame(GetLongAdress(), 219, new List<byte>() { }));
			// ProcessingCommandCount mirrors the queue length after this enqueue.
			ProcessingCommandCount = _sendMessages.Count;
			return true;
		}
		public bool C219_ReadInputType(List<byte> data)
		{
			// Byte 0 is cast straight to SensorType with no range check.
			if (data.Count >= 1)
			{
				SensorType = (SensorType)data[0];
				return true;
			}
			return false;
		}
		/// <summary>
		/// Запись типа входа датчика
		/// </summary>
		public bool C220_WriteInputType(SensorType sensorType)
		{
			// The chosen range is sent as a single byte; the method always returns true because it
			// only queues the request.
			_sendMessages.Enqueue(new Frame(GetLongAdress(), 220, new List<byte>() { (byte)sensorType }));
			ProcessingCommandCount = _sendMessages.Count;
			return true;
		}
		public bool C220_WriteInputType(List<byte> data)
		{
			// Byte 0 of the reply is stored as SensorType, as in the C219 handler.
			if (data.Count >= 1)
			{
				SensorType = (SensorType)data[0];
				return true;
			}
			return false;
		}

		#endregion

	}
}
