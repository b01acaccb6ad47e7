/*
 * Defines two HART device classes for one instrument family that share a display name and differ
 * in device ID and in one extra body variant. Each exposes lazily cached option lists for binding
 * and overrides the command 210 handler, which reads two firmware checksums, a body-type byte and
 * an operating-hour counter from the reply, then maps the body type to a picture path. Public
 * setters raise OnPropertyChanged, so bindings update while the reply is parsed. Neither class
 * reads an output type or sensor-change flag, and the body byte sits at offset 4.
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
	/// <summary>
	/// Variant whose TYPE adds Kn9P and whose handler gives that body its own picture.
	/// </summary>
	public class PI001_UP_9P : Device
	{
		#region Static Fields

		public static readonly List<Enums.ManufactorID> ClassVendor = new List<Enums.ManufactorID>
		{
			Enums.ManufactorID.PointLLC_H7
		};
		public static readonly List<Enums.DeviceID> ClassDeviceID = new List<Enums.DeviceID>
		{
			Enums.DeviceID.PI001_UP_9P_H7
		};
		/// <summary>
		/// Same name as PI001_UP, so only the device-ID lists tell the two classes apart.
		/// </summary>
		public static readonly string ClassDeviceName = "ПИ-001/УП";
		private static readonly string _classModuleVersion = "0.9.0.0";

		#endregion Static Fields


		#region Static Prop

		/// <summary>
		/// Instance accessor for the static version string.
		/// </summary>
		public string ClassModuleVersion { get { return _classModuleVersion; } }

		#endregion Static Prop


		#region Static Methods

		/// <summary>
		/// Values 0 to 8 in declaration order, read from byte 4 of the reply; Kn9P (8) carries the
		/// same "Корпус Кн" text as Kn (4), so the description alone cannot separate them.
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
			[Description("Корпус Кн")]
			Kn9P
		};

		/// <summary>
		/// Internal field; writing it directly skips the change notification.
		/// </summary>
		internal TYPE _bodyType;
		public TYPE BodyType
		{
			get { return _bodyType; }
			protected set
			{
				_bodyType = value;
				OnPropertyChanged("BodyType");
			}
		}

		/// <summary>
		/// Empty until a command 210 reply is accepted, so a view shows no picture before that.
		/// </summary>
		private string _devicePicture = "";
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
		/// Operating-hour counter taken from reply bytes 5-8; stays 0 until a reply arrives.
		/// </summary>
		internal int _opHours = 0;
		public int OpHours
		{
			get { return _opHours; }
			protected set
			{
				_opHours = value;
				OnPropertyChanged("OpHours");
			}
		}

		#endregion Static Methods


		#region Fields

		private ObservableCollection<string> _transferFunctionList;
		private ObservableCollection<string> _sensorTypeList;
		private ObservableCollection<string> _sensorConnectionSchemeList;
		private ObservableCollection<string> _loopAlarmLevelList;
		private ObservableCollection<string> _sensorMathTypeList;
		private ObservableCollection<string> _sensorCalcTypeList;

		#endregion Fields


		#region Properties

		/// <summary>
		/// Two null entries pad the list to four positions, leaving indices 2 and 3 without text.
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
		/// Sized to the number of SensorType names, but the loop starts at 1, so position 0 stays
		/// null and position i holds the text for value i when i is 1 or more; this relies on the
		/// enum values being contiguous from 0.
		/// </summary>
		public ObservableCollection<string> SensorTypeList
		{
			get
			{
				if (_sensorTypeList == null)
				{
                    var paramDesc = new string[System.Enum.GetNames(typeof(Enums.SensorType)).Length];
                    for (int i = 1; i < paramDesc.Count(); i++)
                        paramDesc[i] = ((Enums.SensorType)(byte)i).GetDescription();
                    _sensorTypeList = new ObservableCollection<string>(paramDesc);
                }
				return _sensorTypeList;
			}
		}
		/// <summary>
		/// Seven schemes in a fixed order; a position is fixed by this list, not by the enum value.
		/// </summary>
		public ObservableCollection<string> SensorConnectionSchemeList {
			get { 
				if(_sensorConnectionSchemeList == null)
				{
					_sensorConnectionSchemeList = new ObservableCollection<string>(new string[] {
						Enums.SensorConnectionScheme._2_wire_LinearAndSquareRoot.GetDescription(),
						Enums.SensorConnectionScheme._2_wire_Linear.GetDescription(),
						Enums.SensorConnectionScheme._2_wire_SquareRoot.GetDescription(),
                        Enums.SensorConnectionScheme._3_wire_Linear.GetDescription(),
						Enums.SensorConnectionScheme._3_wire_Discreet.GetDescription(),
						Enums.SensorConnectionScheme._3_wire_UART.GetDescription(),
                        Enums.SensorConnectionScheme._3_wire_Discreet_UART.GetDescription()
					});
				}
				return _sensorConnectionSchemeList;
			}
		}
		/// <summary>
		/// Low and High, in that order.
		/// </summary>
		public ObservableCollection<string> LoopAlarmLevelList {
			get { 
				if(_loopAlarmLevelList == null)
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
		/// Index-equals-value construction over SensorMathType, starting at 0, cached after the
		/// first read.
		/// </summary>
		public ObservableCollection<string> SensorMathTypeList {
			get { 
				if(_sensorMathTypeList == null)
				{
                    var paramDesc = new string[System.Enum.GetNames(typeof(Enums.SensorMathType)).Length];
                    for (int i = 0; i < paramDesc.Count(); i++)
                        paramDesc[i] = ((Enums.SensorMathType)(byte)i).GetDescription();
                    _sensorMathTypeList = new ObservableCollection<string>(paramDesc);
                }
				return _sensorMathTypeList;
			}
		}
        /// <summary>
        /// Two calculation types, absolute pressure first.
        /// </summary>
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

		public PI001_UP_9P()
			: base()
		{
			// Limits the polling-address range to 0x40 (64).
			MaxPollingAddr = 0x40;
		}

		#endregion Constructor


		#region Methods

		/// <summary>
		/// Needs at least 9 bytes: 2 for each CRC, 1 for the body type and 4 for the hour counter.
		/// With fewer it returns false and leaves every property as it was; extra bytes are
		/// ignored.
		/// </summary>
		public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
		{
			if (data.Count >= 9)
			{
				FWCRC = Converter.GetUint16(data.ToArray(), 0);
				FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
				BodyType = (TYPE)data[4];
				// Four bytes from offset 5 are read as an unsigned 32-bit value, then cast to int
				// for the property.
				OpHours = (int)Converter.GetUint32(data.ToArray(), 5);
                // Every byte value lands in some case; for example 8 gives Kn9P and
                // PI001_Kn9P.png, while AIR (7) and any byte above 8 take the placeholder.
                switch (BodyType)
                {
                    case TYPE.Dn:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_UP_Dn.png";
                        break;
                    case TYPE.Kn:
                        // Kn here uses PI001_Kn.png, whereas Dn uses the image with the UP_
                        // prefix.
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_Kn.png";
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
					case TYPE.Kn9P:
						DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_Kn9P.png";
						break;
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


    /// <summary>
    /// Same layout and parsing as PI001_UP_9P but under its own device ID and without the Kn9P
    /// body, so a body byte of 8 is not a named value here.
    /// </summary>
    public class PI001_UP : Device
    {
        #region Static Fields

        public static readonly List<Enums.ManufactorID> ClassVendor = new List<Enums.ManufactorID>
        {
            Enums.ManufactorID.PointLLC_H7
        };
        public static readonly List<Enums.DeviceID> ClassDeviceID = new List<Enums.DeviceID>
        {
            Enums.DeviceID.PI001_UP_H7
        };
        public static readonly string ClassDeviceName = "ПИ-001/УП";
        private static readonly string _classModuleVersion = "0.9.0.0";

        #endregion Static Fields


        #region Static Prop

        public string ClassModuleVersion { get { return _classModuleVersion; } }

        #endregion Static Prop


        #region Static Methods

        /// <summary>
        /// Values 0 to 7 in declaration order, read from reply byte 4; there is no member for 8.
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
        /// Internal field; a direct write bypasses the notification the property raises.
        /// </summary>
        internal TYPE _bodyType;
        public TYPE BodyType
        {
            get { return _bodyType; }
            protected set
            {
                _bodyType = value;
                OnPropertyChanged("BodyType");
            }
        }

        /// <summary>
        /// Empty until a reply is accepted by C210_ReadDeviceAdditionalInfo.
        /// </summary>
        private string _devicePicture = "";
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
        /// Hour counter from reply bytes 5-8; 0 before any reply.
        /// </summary>
        internal int _opHours = 0;
        public int OpHours
        {
            get { return _opHours; }
            protected set
            {
                _opHours = value;
                OnPropertyChanged("OpHours");
            }
        }

        #endregion Static Methods


        #region Fields

        private ObservableCollection<string> _transferFunctionList;
        private ObservableCollection<string> _sensorTypeList;
        private ObservableCollection<string> _sensorConnectionSchemeList;
        private ObservableCollection<string> _loopAlarmLevelList;
        private ObservableCollection<string> _sensorMathTypeList;
        private ObservableCollection<string> _sensorCalcTypeList;

        #endregion Fields


        #region Properties

        /// <summary>
        /// Padded with two nulls to four positions, as in the 9P class.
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
        /// Position 0 stays null because the loop starts at 1; later positions match SensorType
        /// values one to one.
        /// </summary>
        public ObservableCollection<string> SensorTypeList
        {
            get
            {
                if (_sensorTypeList == null)
                {
                    var paramDesc = new string[System.Enum.GetNames(typeof(Enums.SensorType)).Length];
                    for (int i = 1; i < paramDesc.Count(); i++)
                        paramDesc[i] = ((Enums.SensorType)(byte)i).GetDescription();
                    _sensorTypeList = new ObservableCollection<string>(paramDesc);
                }
                return _sensorTypeList;
            }
        }
        /// <summary>
        /// The same seven connection schemes, in the same order, as the 9P class.
        /// </summary>
        public ObservableCollection<string> SensorConnectionSchemeList
        {
            get
            {
                if (_sensorConnectionSchemeList == null)
                {
                    _sensorConnectionSchemeList = new ObservableCollection<string>(new string[] {
                        Enums.SensorConnectionScheme._2_wire_LinearAndSquareRoot.GetDescription(),
                        Enums.SensorConnectionScheme._2_wire_Linear.GetDescription(),
                        Enums.SensorConnectionScheme._2_wire_SquareRoot.GetDescription(),
                        Enums.SensorConnectionScheme._3_wire_Linear.GetDescription(),
                        Enums.SensorConnectionScheme._3_wire_Discreet.GetDescription(),
                        Enums.SensorConnectionScheme._3_wire_UART.GetDescription(),
                        Enums.SensorConnectionScheme._3_wire_Discreet_UART.GetDescription()
                    });
                }
                return _sensorConnectionSchemeList;
            }
        }
        /// <summary>
        /// Low then High, built once on first read.
        /// </summary>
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
        /// Position i holds the description of SensorMathType value i, starting at 0.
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
        /// <summary>
        /// Absolute pressure and orifice, in that order.
        /// </summary>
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

        public PI001_UP()
            : base()
        {
            // Polling addresses limited to 0x40 (64), as in the other classes.
            MaxPollingAddr = 0x40;
        }

        #endregion Constructor


        #region Methods

        /// <summary>
        /// Expects at least 9 bytes, offsets as in the 9P class: CRCs at 0 and 2, body type at 4,
        /// hours at 5-8. Returns false without touching any property when shorter.
        /// </summary>
        public override bool C210_ReadDeviceAdditionalInfo(List<byte> data)
        {
            if (data.Count >= 9)
            {
                FWCRC = Converter.GetUint16(data.ToArray(), 0);
                FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
                // A byte above 7 still casts and is later handled by the default branch.
                BodyType = (TYPE)data[4];
                OpHours = (int)Converter.GetUint32(data.ToArray(), 5);
                // For example a body byte of 4 gives Kn and PI001_Kn.png; 8 has no case here and
                // gets the placeholder.
                switch (BodyType)
                {
                    case TYPE.Dn:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_UP_Dn.png";
                        break;
                    case TYPE.Kn:
                        DevicePicture = "/MainApp;component/Forms/HartDevices/Images/PI001_Kn.png";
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
                    // Reached by AIR and by any byte without a named TYPE member.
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
