#region

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using HIDDevice;
using HIDDevice.Params;
using static HIDDevice.Params.Enums;
using OxyPlot;
using OxyPlot.Series;
using System.Collections.ObjectModel;

#endregion

namespace MainApp.PI002Devices
{
	/// <summary>
	/// ПИ-002/4М
	/// </summary>
	public class PI002_4 : Device, INotifyPropertyChanged
	{
		public static readonly byte ClassPi002Type = 3;
		public static readonly string ClassDeviceName = "ПИ-002/4М";
		private static readonly string _classModuleVersion = "1.0.0.0";

		#region Variables Enums

		/// <summary>
		/// Параметры PI002_4M
		/// </summary>
		public enum VariablesTable
		{
			/// <summary>
			/// Заряд батареи
			/// </summary>
			BATTERY_PERCENTAGE,
			/// <summary>
			/// Запорная хвостовая часть
			/// </summary>
			PIN_LOCK,
			/// <summary>
			/// Текущее значение измерений
			/// </summary>
			MEASURE_CURRENT,
			/// <summary>
			/// Минимальное значение измерений
			/// </summary>
			MEASURE_MIN,
			/// <summary>
			/// Максимальное значение измерений
			/// </summary>
			MEASURE_MAX,
			/// <summary>
			/// Среднее значение измерений
			/// </summary>
			MEASURE_AVG,
			/// <summary>
			/// Период опроса датчика
			/// </summary>
			SECS_MEASURE,
			/// <summary>
			/// Период архивирования результатов опроса датчика
			/// </summary>
			MINS_ARCHIVE,
			/// <summary>
			/// Период усреднения результатов опроса датчика
			/// </summary>
			MINS_AVG,
			/// <summary>
			/// Таймаут дисплея
			/// </summary>
			DISPLAY_TIME_OUT,
			/// <summary>
			/// Запрет проверки наличия датчика
			/// </summary>
			IS_CHECK_SENSOR_CONNECTION,
			/// <summary>
			/// Серийный номер устройства
			/// </summary>
			SERIAL_NUMBER,
			/// <summary>
			/// Сохранить во Флэш данные
			/// </summary>
			FACTORY_SAVE,
			/// <summary>
			/// Очистить архив
			/// </summary>
			ARCHIVE_CLEAR,
			/// <summary>
			/// Тип датчика АЦП
			/// </summary>
			ADC_SENSOR_TYPE,
			/// <summary>
			/// Used only during calibration. The reply is written into the point picked by
			/// SelectedPointADC, so the point must be selected before the read is sent.
			/// </summary>
			ADC_RAW_RESISTANCE,
			/// <summary>
			/// Калибровочные Даные АЦП
			/// </summary>
			CALIBRATION_PV,
			/// <summary>
			/// Период опроса датчика АЦП
			/// </summary>
			PERIOD_ADC,
			/// <summary>
			/// Компенсация температуры окружающего воздуха
			/// </summary>
			IS_COMPENSATION_EN,
			/// <summary>
			/// Температура окружающей среды (градусы Цельсия * 100.00)
			/// </summary>
			CALIBRATION_CJ
		}

		/// <summary>
		/// Направления Записи, Чтения
		/// </summary>
		public enum VariablesDirection
		{
			/// <summary>
			/// Чтение
			/// </summary>
			READ,
			/// <summary>
			/// Запись
			/// </summary>
			WRITE
		};

		#endregion Variables Enums

		/// <summary>
		/// модель для графиков
		/// </summary>
		protected PlotModel _chartModel = new PlotModel();

		public string ClassModuleVersion => _classModuleVersion;

		/// <summary>
		/// модель для графиков
		/// </summary>
		public PlotModel ChartModel
		{
			get => _chartModel;
			protected set => _chartModel = value;
		}

		#region Variables

		/// <summary>
		/// Минимальная температура
		/// </summary>
		protected float _minTemperatureADC;
		/// <summary>
		/// Максимальная температура
		/// </summary>
		protected float _maxTemperatureADC;
		/// <summary>
		/// Средняя температура
		/// </summary>
		protected float _avgTemperatureADC;
		/// <summary>
		/// Текущая температура
		/// </summary>
		protected float _valueTemperatureADC;

		/// <summary>
		/// Таймаут Дисплея
		/// </summary>
		protected int _displayTimeOut;
		/// <summary>
		/// Starts with one calibration set, and the decoder always writes to index 0.
		/// </summary>
		private CalibrationADC[] _calibrationADC = { new CalibrationADC() };

		/// <summary>
		/// -1 means no point is selected, and raw-resistance replies are discarded while it holds.
		/// </summary>
		private int _selectedPointADC = -1;

		#endregion Variables

		#region Variables Props

		/// <summary>
		/// Минимальная температура
		/// </summary>
		public float MinTemperatureADC
		{
			get => _minTemperatureADC;
			protected set
			{
				_minTemperatureADC = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Максимальная температура
		/// </summary>
		public float MaxTemperatureADC
		{
			get => _maxTemperatureADC;
			protected set
			{
				_maxTemperatureADC = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Средняя температура
		/// </summary>
		public float AvgTemperatureADC
		{
			get => _avgTemperatureADC;
			protected set
			{
				_avgTemperatureADC = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Текущая температура
		/// </summary>
		public float ValueTemperatureADC
		{
			get => _valueTemperatureADC;
			protected set
			{
				_valueTemperatureADC = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Таймаут Дисплея
		/// </summary>
		public int DisplayTimeOut
		{
			get => _displayTimeOut;
			protected set
			{
				_displayTimeOut = value;
				OnPropertyChanged();
			}
		}

		public CalibrationADC[] calibrationADC
		{
			get => _calibrationADC;
			set => _calibrationADC = value;
		}

		public int SelectedPointADC
		{
			get => _selectedPointADC;
			set => _selectedPointADC = value;
		}

		private ObservableCollection<string> _pvTypeList;

		public ObservableCollection<string> PVTypeList
		{
			get
			{
				// The list is built lazily on first access and reused after that. Its order must
				// match the combo-box indices the UI maps back to PVType.
				return _pvTypeList != null
					? _pvTypeList
					: (_pvTypeList = new ObservableCollection<string>(new[]
					{
						Enums.GetDescription(PVType.PV_TYPE_10K_UKV1),
						Enums.GetDescription(PVType.PV_TYPE_100_UKV1),
						Enums.GetDescription(PVType.PV_TYPE_10K_950_950_6000_UKV7),
						Enums.GetDescription(PVType.PV_TYPE_10K_950_950_6065_UKV7),
						Enums.GetDescription(PVType.PV_TYPE_10K_930_1000_6170_UKV7),
						Enums.GetDescription(PVType.PV_TYPE_10K_920_1000_6280_UKV7),
						Enums.GetDescription(PVType.PV_TYPE_10K_900_1000_6280_UKV7),
						Enums.GetDescription(PVType.PV_TYPE_50_4280_UKV7)
					}));
			}
		}

		#endregion Variables Props

		#region Module interface

		/// <summary>
		/// Отправка данных для доступа к переменной
		/// </summary>
		/// <returns></returns>
		public Command HID005_Variable(VariablesTable variable, VariablesDirection direction, byte[] value)
		{
			var ret = new byte[2 + value.Length];
			ret[0] = (byte) variable;
			ret[1] = (byte) direction;
			Array.Copy(value, 0, ret, 2, value.Length);

			return new Command(PI002_Commands.HID005_VARIABLE, ret);
		}

		/// <summary>
		/// Отправка данных для доступа к переменной
		/// </summary>
		/// <returns></returns>
		public Command HID005_Variable(VariablesTable variable, VariablesDirection direction)
		{
			var ret = new byte[2];
			ret[0] = (byte) variable;
			ret[1] = (byte) direction;

			return new Command(PI002_Commands.HID005_VARIABLE, ret);
		}

		/// <summary>
		/// Прием данных для доступа к переменной
		/// </summary>
		/// <returns></returns>
		public bool HID005_Variable(Command msg)
		{
			if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR) return false;

			#region --variable/value--

			// This device has its own numbering, separate from the 11R table. The values are only
			// meaningful for PI002_4 replies.
			var switchOnVariable = (VariablesTable) msg.Data[0];

			switch (switchOnVariable)
			{
				case VariablesTable.BATTERY_PERCENTAGE:
					BatteryPercent = BitConverter.ToInt16(msg.Data, 1);
					break;
				case VariablesTable.MEASURE_CURRENT:
					// A single float at offset 1. This device reports only one temperature
					// channel.
					ValueTemperatureADC = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.MEASURE_MIN:
					MinTemperatureADC = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.MEASURE_MAX:
					MaxTemperatureADC = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.MEASURE_AVG:
					AvgTemperatureADC = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.SECS_MEASURE:
					PeriodMeasure = msg.Data[1];
					break;
				case VariablesTable.MINS_ARCHIVE:
					PeriodArchive = (msg.Data[1]) + (msg.Data[2] << 8);
					break;
				case VariablesTable.MINS_AVG:
					PeriodAvg = msg.Data[1] + (msg.Data[2] << 8);
					break;
				case VariablesTable.DISPLAY_TIME_OUT:
					// Four bytes here, not the two-byte little-endian form used for the periods.
					DisplayTimeOut = BitConverter.ToInt32(msg.Data, 1);
					break;
				case VariablesTable.IS_CHECK_SENSOR_CONNECTION:
					IsCheckSensorConnection = (msg.Data[1] & 0x1) != 0;
					break;
				case VariablesTable.SERIAL_NUMBER:
					SerialNumber = BitConverter.ToInt32(msg.Data, 1);
					break;
				case VariablesTable.ADC_SENSOR_TYPE:
					// The raw byte is cast straight to PVType, and the value is not checked
					// against the defined members.
					PVType = (PVType)msg.Data[1];
					break;
				case VariablesTable.ADC_RAW_RESISTANCE:
					// No selected point means there is no slot to store into. The index must be
					// less than the length of Data, or the write throws.
					if (SelectedPointADC != -1)
					{
						calibrationADC[0].Data[SelectedPointADC].X = BitConverter.ToSingle(msg.Data, 1);
					}
					break;
				case VariablesTable.PERIOD_ADC:
					// A two-byte value in host byte order, unlike the hand-built period fields
					// above.
					PeriodADC = BitConverter.ToUInt16(msg.Data, 1);
					break;
				case VariablesTable.IS_COMPENSATION_EN:
					IsCompensationEn = (msg.Data[1] & 0x1) != 0;
					break;
			}

			return true;

			#endregion --variable/value--
		}

		#endregion Module interface

		#region Public Functions

		/// <summary>
		/// Отправка команд для чтения всех данных
		/// </summary>
		/// <returns></returns>
		public override void ReadAllParameters()
		{
			var vars = Enum.GetValues(typeof(VariablesTable));

			AddCommand(HID006_ReadTime());
			AddCommand(HID002_GetErrorStatus());

			// Reads every variable in enum order, including write-only entries such as
			// ARCHIVE_CLEAR and FACTORY_SAVE, and CALIBRATION_PV, which has no decode case. Unlike
			// the 11R, no sensor-info request is queued first.
			foreach (var variable in vars) AddCommand(HID005_Variable((VariablesTable) variable, VariablesDirection.READ));
		}
		#endregion Public Functions
	}
}
