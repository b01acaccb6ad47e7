/*
 * Describes another HART 5 device type from the same manufacturer. Static lists name the
 * manufacturer and the one device ID it covers, and instance properties hold the body type and
 * picture path. Cached string lists supply the selectable options. Reply handlers for
 * device-specific commands check the payload length, decode fixed offsets with Converter, write
 * inherited properties, and return false when the payload is too short. For commands 219 and 220,
 * the parameterless or SensorType overload queues a request Frame, and the List<byte> overload
 * decodes the answer. Unlike PI001_PS_HART5, this class keeps no device type text.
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
	/// ClassVendor and ClassDeviceID below each hold one entry, naming the single manufacturer and
	/// device ID this class handles.
	/// </summary>
	public class PI001_UP_OLD_HART5 : Device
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
			DeviceID.PI001_UP_OLD_H5,
		};

		/// <summary>
		/// Название поддерживаемого класса устройств
		/// </summary>
		static public readonly string ClassDeviceName = "ПИ-001/УП";

		/// <summary>
		/// Версия модуля поддержки класса устройств
		/// </summary>
		private static readonly string _classModuleVersion = "0.9.0.0";
		public string ClassModuleVersion { get { return _classModuleVersion; } }

		public PI001_UP_OLD_HART5() :
			base()
		{
			MaxPollingAddr = 16;
		}

		/// <summary>
		/// Body variant taken from byte 6 of the command 210 reply; it has nine contiguous values,
		/// 0 to 8, which TypeList depends on.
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
		}

		/// <summary>
		/// Internal, so same-assembly code can assign it directly and skip the protected setter's
		/// OnPropertyChanged call.
		/// </summary>
		internal TYPE _bodyType;
		public TYPE BodyType
		{
			get { return _bodyType; }
			protected set { _bodyType = value; OnPropertyChanged(); }
		}

		/// <summary>
		/// Shown until C210 chooses a picture from the reported body type.
		/// </summary>
		private string _devicePicture = @"/MainApp;component/Forms/HartDevices/Images/PI001_NA.png";
		public string DevicePicture
		{
			get { return _devicePicture; }
			set { _devicePicture = value; OnPropertyChanged(); }
		}

		private ObservableCollection<string> _typeList;
		public ObservableCollection<string> TypeList
		{
			get
			{
				// Created on the first get; every later get returns this same cached collection.
				if (_typeList == null)
				{
					// Nine names give indexes 0 to 8, each cast to TYPE, so E through WIKA fill
					// the list in value order.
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
					// The list has four slots; the two trailing ones are null and carry no text.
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
					// Twenty-eight ranges, M0 through M400000, in this fixed order.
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
						SensorType.M1000.GetDescription(),
						SensorType.M1600.GetDescription(),
						SensorType.M2500.GetDescription(),
						SensorType.M4000.GetDescription(),
						SensorType.M6000.GetDescription(),
						SensorType.M10000.GetDescription(),
						SensorType.M16000.GetDescription(),
						SensorType.M25000.GetDescription(),
						SensorType.M40000.GetDescription(),
						SensorType.M60000.GetDescription(),
						SensorType.M100000.GetDescription(),
						SensorType.M160000.GetDescription(),
						SensorType.M250000.GetDescription(),
						SensorType.M400000.GetDescription(),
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
					// A single connection scheme is offered.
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
					// The index-to-enum cast gives the right text only if SensorMathType values
					// start at 0 with no gaps.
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
		/// Parses the command 210 reply and needs 7 bytes: two UInt16 CRCs at offsets 0 and 2,
		/// output type at 4, sensor-change flag at 5, body type at 6. A shorter payload returns
		/// false with nothing changed.
		/// </summary>
		public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
		{
			if (data.Count >= 7)
			{
				FWCRC = Converter.GetUint16(data.ToArray(), 0);
				FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
				OutputType = (OutputType)data[4];
				// Only a byte equal to 1 sets the flag; here the flag changes no text.
				IsCanChangeSensor = data[5] == 1;
				BodyType = (TYPE)data[6];
				// WIKA has no case here, so a byte of 8 falls to the NA picture together with AIR
				// and any value above 8. Example: byte 6 = 2 gives Dn and PI001_UP_Dn.png.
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
			// Four bytes from offset 0 become the zero coefficient as a float; a shorter reply
			// returns false.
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
			// Mirrors C202: the float at offset 0 is stored as the span coefficient.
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
			// Stores the float at offset 0 in RawPV; fewer than 4 bytes leave it unchanged.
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
			// A reply of at least one byte restores zero 0 and span 1 without reading the byte
			// values.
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
			// 25 bytes: the calculation type in byte 0, then doubles at offsets 1, 9 and 17, each
			// 8 bytes long, so the last ends at byte 24.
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
			// Reuses the read parser on the write reply and returns its result.
			return C216_ReadKVD(data);
		}
		/// <summary>
		/// Чтение типа входа датчика
		/// </summary>
		public bool C219_ReadInputType()
		{
			// Queues command 219 to the long address with no payload; the reply goes to the
			// List<byte> overload.
			_sendMessages.Enqueue(new Frame(GetLongAdress(), 219, new List<byte>() { }));
			// Keeps ProcessingCommandCount equal to the number of queued frames.
			ProcessingCommandCount = _sendMessages.Count;
			return true;
		}
		public bool C219_ReadInputType(List<byte> data)
		{
			// The first reply byte is cast to SensorType without a range check.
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
			// Sends the range as one byte and returns true at once, since the request is only
			// queued here.
			_sendMessages.Enqueue(new Frame(GetLongAdress(), 220, new List<byte>() { (byte)sensorType }));
			ProcessingCommandCount = _sendMessages.Count;
			return true;
		}
		public bool C220_WriteInputType(List<byte> data)
		{
			// As in C219, byte 0 of the reply overwrites SensorType.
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
