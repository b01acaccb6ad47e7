#region

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using HIDDevice;
using HIDDevice.Params;
using static HIDDevice.Params.Enums;
using OxyPlot;
using OxyPlot.Series;

#endregion

namespace MainApp.PI002Devices
{
	/// <summary>
	/// ПИ-002/11М R868
	/// </summary>
	public class PI002_11R : Device, INotifyPropertyChanged
	{
		public static readonly byte ClassPi002Type = 5;
		public static readonly string ClassDeviceName = "ПИ-002/11М R868";
		private static readonly string _classModuleVersion = "1.0.0.0";

		#region Variables Enums

		/// <summary>
		/// Параметры PI002_11M
		/// </summary>
		public enum VariablesTable
		{
			/// <summary>
			/// Заряд батареи
			/// </summary>
			BATTERY_PERCENTAGE,
			/// <summary>
			/// Радио - Версия прошивки
			/// </summary>
			RADIO_FW,
			/// <summary>
			/// Радио - Серийный номер
			/// </summary>
			RADIO_EUI64,
			/// <summary>
			/// Радио - Текущий канал
			/// </summary>
			RADIO_CH,
			/// <summary>
			/// Радио - Текущий идентификатор сети
			/// </summary>
			RADIO_PID,
			/// <summary>
			/// Радио - Расширенный Идентификатор PAN
			/// </summary>
			RADIO_EPID,
			/// <summary>
			/// Радио - Адрес подключаемого устройства
			/// </summary>
			RADIO_SSINK,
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
			/// Период передачи данных в радио сеть
			/// </summary>
			MINS_RADIO,
			/// <summary>
			/// Количество раз переконнекта
			/// </summary>
			NUMBER_OF_RECONNECTS,
			/// <summary>
			/// Количество минут после переконнекта
			/// </summary>
			MINS_OF_RECONNECTS,
			/// <summary>
			/// Минимальный порог сигнализации upper и lower проц RH
			/// </summary>
			MIN_ALARM_HUMIDITY,
			/// <summary>
			/// Максимальный порог сигнализации upper и lower проц RH
			/// </summary>
			MAX_ALARM_HUMIDITY,
			/// <summary>
			/// Минимальный порог сигнализации upper градусы Температура
			/// </summary>
			MIN_ALARM_TEMPERATURE,
			/// <summary>
			/// Максимальный порог сигнализации upper градусы Температура
			/// </summary>
			MAX_ALARM_TEMPERATURE,
			/// <summary>
			/// Минимальный порог сигнализации upper градусы Давление
			/// </summary>
			MIN_ALARM_PRESSURE,
			/// <summary>
			/// Максимальный порог сигнализации upper градусы Давление
			/// </summary>
			MAX_ALARM_PRESSURE,
			/// <summary>
			/// Минимальный порог сигнализации upper градусы Температура точки росы
			/// </summary>
			MIN_ALARM_TEMPERATUREDP,
			/// <summary>
			/// Максимальный порог сигнализации upper градусы Температура точки росы
			/// </summary>
			MAX_ALARM_TEMPERATUREDP,
			/// <summary>
			/// Какие сигнализации отправлять bits 0 - Alarm Humidity |  1 - Alarm Temperature |  2 - Alarm Pressure |  3 - Alarm TemperatureDP |  4 - Alarm Battery
			/// </summary>
			ALARM_SEND_BITS,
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
			/// Радио868 - Версия прошивки
			/// </summary>
			RADIO868_FW,
			/// <summary>
			/// Радио868 - Аппаратная версия
			/// </summary>
			RADIO868_HW,
			/// <summary>
			/// Радио868 - Серийный номер
			/// </summary>
			RADIO868_UID,
			/// <summary>
			/// Радио868 - Networlkey
			/// </summary>
			RADIO868_NETWORKKEY,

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

		#region Var. Measurements

		/// <summary>
		/// Минимальная Влажность
		/// </summary>
		protected float _minHumidity;

		/// <summary>
		/// Максимальная Влажность
		/// </summary>
		protected float _maxHumidity;

		/// <summary>
		/// Средняя Влажность
		/// </summary>
		protected float _avgHumidity;

		/// <summary>
		/// Текущая Влажность
		/// </summary>
		protected float _valueHumidity;

		/// <summary>
		/// Минимальная температура
		/// </summary>
		protected float _minTemperature;
		/// <summary>
		/// Максимальная температура
		/// </summary>
		protected float _maxTemperature;
		/// <summary>
		/// Средняя температура
		/// </summary>
		protected float _avgTemperature;
		/// <summary>
		/// Текущая температура
		/// </summary>
		protected float _valueTemperature;

		/// <summary>
		/// Минимальное Давление
		/// </summary>
		protected float _minPressure;
		/// <summary>
		/// Максимальное Давление
		/// </summary>
		protected float _maxPressure;
		/// <summary>
		/// Среднее Давление
		/// </summary>
		protected float _avgPressure;
		/// <summary>
		/// Текущее Давление
		/// </summary>
		protected float _valuePressure;

		/// <summary>
		/// Минимальная Температура Точки Росы
		/// </summary>
		protected float _minTemperatureDP;
		/// <summary>
		/// Максимальная Температура Точки Росы
		/// </summary>
		protected float _maxTemperatureDP;
		/// <summary>
		/// Средняя Температура Точки Росы
		/// </summary>
		protected float _avgTemperatureDP;
		/// <summary>
		/// Текущая Температура Точки Росы
		/// </summary>
		protected float _valueTemperatureDP;

		#endregion Var. Measurements

		#region Var. Alarms

		/// <summary>
		/// Минимальный порог влажности
		/// </summary>
		protected float _minAlarmHumidity = 5f;
		/// <summary>
		/// Максимальный порог влажности
		/// </summary>
		protected float _maxAlarmHumidity = 95f;

		/// <summary>
		/// Минимальный порог температуры
		/// </summary>
		protected float _minAlarmTemperature = 5f;
		/// <summary>
		/// Максимальный порог температуры
		/// </summary>
		protected float _maxAlarmTemperature = 55f;
		/// <summary>
		/// Минимальный порог температуры точки росы
		/// </summary>
		protected float _minAlarmTemperatureDP = -45f;
		/// <summary>
		/// Максимальный порог температуры точки росы
		/// </summary>
		protected float _maxAlarmTemperatureDP = 55f;
		/// <summary>
		/// Минимальный порог давления
		/// </summary>
		protected float _minAlarmPressure = 85f;
		/// <summary>
		/// Максимальный порог давления
		/// </summary>
		protected float _maxAlarmPressure = 115f;

		/// <summary>
		/// Отправлять в облако сигнализацию Влажности
		/// </summary>
		protected bool _isSendAlarmHumidity;
		/// <summary>
		/// Отправлять в облако сигнализацию Температуры
		/// </summary>
		protected bool _isSendAlarmTemperature;
		/// <summary>
		/// Отправлять в облако сигнализацию Температуры Точки Росы
		/// </summary>
		protected bool _isSendAlarmTemperatureDP;
		/// <summary>
		/// Отправлять в облако сигнализацию Давления
		/// </summary>
		protected bool _isSendAlarmPressure;
		/// <summary>
		/// Отправлять в облако сигнализацию Заряда Батареи
		/// </summary>
		protected bool _isSendAlarmBattery;

		#endregion Var. Alarms

		#region Var. Modules

		#region 868

		/// <summary>
		/// Системный пароль радио-сети (NETWORK KEY)
		/// </summary>
		protected uint _radio868Networkey;
		/// <summary>
		/// Версия HW радиомодуля
		/// </summary>
		protected string _radio868HW;
		/// <summary>
		/// Версия FW радиомодуля
		/// </summary>
		protected string _radio868FW;
		/// <summary>
		/// Серийный номер
		/// </summary>
		protected int _radio868UID;

		#endregion 868

		#endregion Var. Modules

		#endregion Variables

		#region Variables Props

		#region Var. Measurements

		/// <summary>
		/// Минимальная Влажность
		/// </summary>
		public float MinHumidity
		{
			get => _minHumidity;
			protected set
			{
				_minHumidity = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Максимальная Влажность
		/// </summary>
		public float MaxHumidity
		{
			get => _maxHumidity;
			protected set
			{
				_maxHumidity = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Средняя Влажность
		/// </summary>
		public float AvgHumidity
		{
			get => _avgHumidity;
			protected set
			{
				_avgHumidity = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Текущая Влажность
		/// </summary>
		public float ValueHumidity
		{
			get => _valueHumidity;
			protected set
			{
				_valueHumidity = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Минимальная температура
		/// </summary>
		public float MinTemperature
		{
			get => _minTemperature;
			protected set
			{
				_minTemperature = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Максимальная температура
		/// </summary>
		public float MaxTemperature
		{
			get => _maxTemperature;
			protected set
			{
				_maxTemperature = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Средняя температура
		/// </summary>
		public float AvgTemperature
		{
			get => _avgTemperature;
			protected set
			{
				_avgTemperature = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Текущая температура
		/// </summary>
		public float ValueTemperature
		{
			get => _valueTemperature;
			protected set
			{
				_valueTemperature = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Минимальное Давление
		/// </summary>
		public float MinPressure
		{
			get => _minPressure;
			protected set
			{
				_minPressure = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Максимальное Давление
		/// </summary>
		public float MaxPressure
		{
			get => _maxPressure;
			protected set
			{
				_maxPressure = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Среднее Давление
		/// </summary>
		public float AvgPressure
		{
			get => _avgPressure;
			protected set
			{
				_avgPressure = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Текущее Давление
		/// </summary>
		public float ValuePressure
		{
			get => _valuePressure;
			protected set
			{
				_valuePressure = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Минимальная Температура Точки Росы
		/// </summary>
		public float MinTemperatureDP
		{
			get => _minTemperatureDP;
			protected set
			{
				_minTemperatureDP = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Максимальная Температура Точки Росы
		/// </summary>
		public float MaxTemperatureDP
		{
			get => _maxTemperatureDP;
			protected set
			{
				_maxTemperatureDP = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Средняя Температура Точки Росы
		/// </summary>
		public float AvgTemperatureDP
		{
			get => _avgTemperatureDP;
			protected set
			{
				_avgTemperatureDP = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Текущая Температура Точки Росы
		/// </summary>
		public float ValueTemperatureDP
		{
			get => _valueTemperatureDP;
			protected set
			{
				_valueTemperatureDP = value;
				OnPropertyChanged();
			}
		}

		#endregion Var. Measurements

		#region Var. Alarms

		/// <summary>
		/// Минимальный порог влажности
		/// </summary>
		public float MinAlarmHumidity
		{
			get => _minAlarmHumidity;
			protected set
			{
				_minAlarmHumidity = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Максимальный порог влажности
		/// </summary>
		public float MaxAlarmHumidity
		{
			get => _maxAlarmHumidity;
			protected set
			{
				_maxAlarmHumidity = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Минимальный порог Температуры
		/// </summary>
		public float MinAlarmTemperature
		{
			get => _minAlarmTemperature;
			protected set
			{
				_minAlarmTemperature = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Максимальный порог Температуры
		/// </summary>
		public float MaxAlarmTemperature
		{
			get => _maxAlarmTemperature;
			protected set
			{
				_maxAlarmTemperature = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Минимальный порог Температуры Точки Росы
		/// </summary>
		public float MinAlarmTemperatureDP
		{
			get => _minAlarmTemperatureDP;
			protected set
			{
				_minAlarmTemperatureDP = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		///  Максимальный порог Температуры Точки Росы
		/// </summary>
		public float MaxAlarmTemperatureDP
		{
			get => _maxAlarmTemperatureDP;
			protected set
			{
				_maxAlarmTemperatureDP = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Минимальный порог Давления
		/// </summary>
		public float MinAlarmPressure
		{
			get => _minAlarmPressure;
			protected set
			{
				_minAlarmPressure = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Максимальный порог Давления
		/// </summary>
		public float MaxAlarmPressure
		{
			get => _maxAlarmPressure;
			protected set
			{
				_maxAlarmPressure = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Отправлять в облако сигнализацию Влажности
		/// </summary>
		public bool IsSendAlarmHumidity
		{
			get => _isSendAlarmHumidity;
			protected set
			{
				_isSendAlarmHumidity = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Отправлять в облако сигнализацию Температуры
		/// </summary>
		public bool IsSendAlarmTemperature
		{
			get => _isSendAlarmTemperature;
			protected set
			{
				_isSendAlarmTemperature = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Отправлять в облако сигнализацию Температуры Точки Росы
		/// </summary>
		public bool IsSendAlarmTemperatureDP
		{
			get => _isSendAlarmTemperatureDP;
			protected set
			{
				_isSendAlarmTemperatureDP = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Отправлять в облако сигнализацию Давления
		/// </summary>
		public bool IsSendAlarmPressure
		{
			get => _isSendAlarmPressure;
			protected set
			{
				_isSendAlarmPressure = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Отправлять в облако сигнализацию Заряда Батареи
		/// </summary>
		public bool IsSendAlarmBattery
		{
			get => _isSendAlarmBattery;
			protected set
			{
				_isSendAlarmBattery = value;
				OnPropertyChanged();
			}
		}

		#endregion Var. Alarms

		#region Var. Modules

		#region 868

		/// <summary>
		/// Идентификатор сети
		/// </summary>
		public uint Radio868NetworkKey
		{
			get => _radio868Networkey;
			protected set
			{
				_radio868Networkey = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Аппартаная версия прошивки
		/// </summary>
		public string Radio868HW
		{
			get => _radio868HW;
			protected set
			{
				_radio868HW = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Версия прошивки
		/// </summary>
		public string Radio868FW
		{
			get => _radio868FW;
			protected set
			{
				_radio868FW = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Серийный номер
		/// </summary>
		public int Radio868UID
		{
			get => _radio868UID;
			protected set
			{
				_radio868UID = value;
				OnPropertyChanged();
			}
		}

		#endregion 868

		#endregion Var. Modules

		#endregion Variables Props

		#region Module interface

		/// <summary>
		/// Отправка данных для доступа к переменной
		/// </summary>
		/// <returns></returns>
		public Command HID005_Variable(VariablesTable variable, VariablesDirection direction, byte[] value)
		{
			// Request layout is [variable index, direction, payload...], so the payload always
			// starts at byte 2. The enum value is cast to a byte, which means the member order of
			// VariablesTable is the wire numbering: inserting or reordering members changes which
			// variable the device reads or writes.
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
			// This is the read form, two bytes with no payload. ReadAllParameters uses it for
			// every table entry.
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
			// Only a HID_ERROR_NO_ERROR reply is decoded. Any other status leaves every property unchanged
			// and returns false.
			if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR) return false;

			#region --variable/value--

			// Byte 0 of the reply echoes the variable index, and its value starts at byte 1. The
			// cast only works while this enum's order matches the device's numbering.
			var switchOnVariable = (VariablesTable) msg.Data[0];

			// Variables without a case here fall through, keep the current property values, and
			// still return true. These include PIN_LOCK, NUMBER_OF_RECONNECTS, MINS_OF_RECONNECTS
			// and FACTORY_SAVE.
			switch (switchOnVariable)
			{
				case VariablesTable.BATTERY_PERCENTAGE:
					// A two-byte value in the host's byte order; on a little-endian PC that makes
					// bytes 1-2 low then high.
					BatteryPercent = BitConverter.ToInt16(msg.Data, 1);
					break;
				case VariablesTable.RADIO_FW:
					RadioFW = BitConverter.ToUInt16(msg.Data, 1);
					break;
				case VariablesTable.RADIO_EUI64:
					// The string runs from byte 1 to DataSize. A DataSize of 1 gives an empty
					// string, and a DataSize of 0 gives a negative array length, which throws.
					var temp = new byte[msg.DataSize - 1];
					Array.Copy(msg.Data, 1, temp, 0, temp.Length);
					RadioEUI64 = Encoding.ASCII.GetString(temp);
					break;
				case VariablesTable.RADIO_CH:
					// The channel is a single byte, so it ranges from 0 to 255.
					RadioChannel = msg.Data[1];
					break;
				case VariablesTable.RADIO_PID:
					var temp2 = new byte[msg.DataSize - 1];
					Array.Copy(msg.Data, 1, temp2, 0, temp2.Length);
					RadioPID = Encoding.ASCII.GetString(temp2);
					break;
				case VariablesTable.RADIO_EPID:
					var temp3 = new byte[msg.DataSize - 1];
					Array.Copy(msg.Data, 1, temp3, 0, temp3.Length);
					RadioEPID = Encoding.ASCII.GetString(temp3);
					break;
				case VariablesTable.RADIO_SSINK:
					var temp4 = new byte[msg.DataSize - 1];
					Array.Copy(msg.Data, 1, temp4, 0, temp4.Length);
					RadioSSINK = Encoding.ASCII.GetString(temp4);
					break;
				case VariablesTable.MEASURE_CURRENT:
					// Four consecutive floats of 4 bytes each, at offsets 1, 5, 9 and 13. The
					// order is humidity, temperature, dew point, pressure. That is not the order
					// of the ALARM_SEND_BITS flags, so the two must not be aligned by position.
					// The reply needs at least 17 bytes of data.
					ValueHumidity = BitConverter.ToSingle(msg.Data, 1);
					ValueTemperature = BitConverter.ToSingle(msg.Data, 5);
					ValueTemperatureDP = BitConverter.ToSingle(msg.Data, 9);
					ValuePressure = BitConverter.ToSingle(msg.Data, 13);
					break;
				case VariablesTable.MEASURE_MIN:
					// Uses the same 1/5/9/13 float layout as MEASURE_CURRENT.
					MinHumidity = BitConverter.ToSingle(msg.Data, 1);
					MinTemperature = BitConverter.ToSingle(msg.Data, 5);
					MinTemperatureDP = BitConverter.ToSingle(msg.Data, 9);
					MinPressure = BitConverter.ToSingle(msg.Data, 13);
					break;
				case VariablesTable.MEASURE_MAX:
					MaxHumidity = BitConverter.ToSingle(msg.Data, 1);
					MaxTemperature = BitConverter.ToSingle(msg.Data, 5);
					MaxTemperatureDP = BitConverter.ToSingle(msg.Data, 9);
					MaxPressure = BitConverter.ToSingle(msg.Data, 13);
					break;
				case VariablesTable.MEASURE_AVG:
					AvgHumidity = BitConverter.ToSingle(msg.Data, 1);
					AvgTemperature = BitConverter.ToSingle(msg.Data, 5);
					AvgTemperatureDP = BitConverter.ToSingle(msg.Data, 9);
					AvgPressure = BitConverter.ToSingle(msg.Data, 13);
					break;
				case VariablesTable.SECS_MEASURE:
					// The measure period is one byte, so it ranges from 0 to 255 seconds.
					PeriodMeasure = msg.Data[1];
					break;
				case VariablesTable.MINS_ARCHIVE:
					// A 16-bit little-endian value built by hand, so the result does not depend on
					// host byte order. For example, bytes 0x2C, 0x01 give 44 + 1*256 = 300
					// minutes.
					PeriodArchive = msg.Data[1] + (msg.Data[2] << 8);
					break;
				case VariablesTable.MINS_AVG:
					PeriodAvg = msg.Data[1] + (msg.Data[2] << 8);
					break;
				case VariablesTable.MINS_RADIO:
					PeriodRadio = msg.Data[1] + (msg.Data[2] << 8);
					break;
				case VariablesTable.MIN_ALARM_HUMIDITY:
					// Each alarm limit is one float at offset 1, so one request updates one limit.
					// The field defaults are shown until the reply arrives.
					MinAlarmHumidity = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.MAX_ALARM_HUMIDITY:
					MaxAlarmHumidity = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.MIN_ALARM_TEMPERATURE:
					MinAlarmTemperature = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.MAX_ALARM_TEMPERATURE:
					MaxAlarmTemperature = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.MIN_ALARM_PRESSURE:
					MinAlarmPressure = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.MAX_ALARM_PRESSURE:
					MaxAlarmPressure = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.MIN_ALARM_TEMPERATUREDP:
					MinAlarmTemperatureDP = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.MAX_ALARM_TEMPERATUREDP:
					MaxAlarmTemperatureDP = BitConverter.ToSingle(msg.Data, 1);
					break;
				case VariablesTable.ALARM_SEND_BITS:
					// Bit 0 is humidity, bit 1 temperature, bit 2 pressure, bit 3 dew point and
					// bit 4 battery. Bits 5-7 are ignored. For example, 0x13 turns on humidity,
					// temperature and battery.
					var bits = msg.Data[1];
					IsSendAlarmHumidity = (bits & 0x1) != 0;
					IsSendAlarmTemperature = (bits & 0x2) != 0;
					IsSendAlarmPressure = (bits & 0x4) != 0;
					IsSendAlarmTemperatureDP = (bits & 0x8) != 0;
					IsSendAlarmBattery = (bits & 0x10) != 0;
					break;
				case VariablesTable.IS_CHECK_SENSOR_CONNECTION:
					// Only bit 0 is read, and the rest of the byte is ignored.
					IsCheckSensorConnection = (msg.Data[1] & 0x1) != 0;
					break;
				case VariablesTable.SERIAL_NUMBER:
					SerialNumber = BitConverter.ToInt32(msg.Data, 1);
					break;
				case VariablesTable.RADIO868_HW:
					// Shown as "major.minor" from two raw bytes. For example, bytes 2 and 5 give
					// "2.5". A byte of 10 would show as "x.10" rather than being padded.
					Radio868HW = $"{msg.Data[1]}.{msg.Data[2]}";
					break;
				case VariablesTable.RADIO868_FW:
					Radio868FW = $"{msg.Data[1]}.{msg.Data[2]}";
					break;
				case VariablesTable.RADIO868_UID:
					// A signed 32-bit value, so a UID of 0x80000000 or above displays as negative.
					Radio868UID = BitConverter.ToInt32(msg.Data, 1);
					break;
				case VariablesTable.RADIO868_NETWORKKEY:
					// Read as unsigned, so all 32 bits display as a positive number.
					Radio868NetworkKey = BitConverter.ToUInt32(msg.Data, 1);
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
			// Every enum member is requested, including FACTORY_SAVE and PIN_LOCK, which this
			// decoder never handles. Adding a member to VariablesTable adds a read request
			// automatically.
			var vars = Enum.GetValues(typeof(VariablesTable));

			// The commands are queued in this order: sensor info, time and error status first,
			// then the variables in enum order.
			AddCommand(HID003_GetSensorInfo());
			AddCommand(HID006_ReadTime());
			AddCommand(HID002_GetErrorStatus());

			foreach (var variable in vars)
				AddCommand(HID005_Variable((VariablesTable) variable, VariablesDirection.READ));
		}

		#endregion Public Functions
	}
}
