/*
 * Holds the last known state of a device as bindable properties: identity and firmware, battery,
 * clock, sensor data, radio settings, timing periods and archive status. Each public property
 * wraps a protected backing field and, except for the archive list, calls OnPropertyChanged after
 * storing the value. That call raises PropertyChanged with the property's own name, which
 * CallerMemberName fills in. Setters are protected, except for IsCompensationEn, so derived
 * classes fill the values while outside code reads them and listens for changes. No setter
 * compares old and new values, so assigning an equal value still raises the event.
 */
using static HIDDevice.Params.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace HIDDevice.Params
{

    /// <summary>
    /// Backing fields are protected rather than private, so a derived class can also write a field
    /// directly; doing so skips OnPropertyChanged and leaves anything bound to that property
    /// showing the old value.
    /// </summary>
    public class Parameters : Events, IParameters, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so code outside the class can raise the event for any name. When a property
        /// setter calls it with no argument, the compiler passes that property's name; for example,
        /// the PeriodADC setter raises it with "PeriodADC".
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            // The null-conditional call does nothing while no handler is attached. It reads the
            // delegate once, so a handler removed on another thread between the check and the call
            // cannot cause a null reference here.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Has no property wrapper and no change notification; only this class and derived classes
        /// can read or set it.
        /// </summary>
        protected bool _isNeedReadArchiveBlock;

        protected bool _isArchiveReading = false;
        public bool IsArchiveReading
        {
            get => _isArchiveReading;
            protected set
            {
                _isArchiveReading = value;
                OnPropertyChanged();
            }
        }
        protected bool _isWriteProtect = false;
        public bool IsWriteProtect
        {
            get => _isWriteProtect;
            protected set
            {
                _isWriteProtect = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Starts as an empty list, not null, so readers can enumerate it before any archive has
        /// been read.
        /// </summary>
        protected List<ArchiveRecord> _archiveRecords = new List<ArchiveRecord>();
        public List<ArchiveRecord> ArchiveRecords
        {
            get => _archiveRecords;
            // Replacing the list raises no PropertyChanged, and List raises no events when
            // its items change, so neither refreshes a binding.
            protected set
            {
                _archiveRecords = value;
            }
        }

        protected byte _statusDevice = 0x00;
        public byte StatusDevice
        {
            get => _statusDevice;
            protected set {
                _statusDevice = value;
                OnPropertyChanged();
            }
        }

        protected PI002Type _pi002Type = PI002Type.UNKNOWN;
        public PI002Type PI002Type
        {
            get => _pi002Type;
            protected set
            {
                _pi002Type = value;
                OnPropertyChanged();
            }
        }

        protected bool _isHaveArchive = false;
        public bool IsHaveArchive
        {
            get => _isHaveArchive;
            protected set
            {
                _isHaveArchive = value;
                OnPropertyChanged();
            }
        }

        protected PVType _pvType;
        public PVType PVType
        {
            get => _pvType;
            protected set
            {
                _pvType = value;
                OnPropertyChanged();
            }
        }

        protected int _serialNumber;
        public int SerialNumber
        {
            get => _serialNumber;
            protected set
            {
                _serialNumber = value;
                OnPropertyChanged();
            }
        }

        protected string _fwVersion = "";
        public string FWVersion
        {
            get => _fwVersion;
            protected set
            {
                _fwVersion = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// FWCRC and FWMetrologCRC start as null, unlike FWVersion and HWVersion, which start as
        /// empty strings. Consumers must allow null here until a derived class assigns a value.
        /// </summary>
        protected string _fwCRC;
        public string FWCRC
        {
            get => _fwCRC;
            protected set
            {
                _fwCRC = value;
                OnPropertyChanged();
            }
        }

        protected string _fwMetrologCRC;
        public string FWMetrologCRC
        {
            get => _fwMetrologCRC;
            protected set
            {
                _fwMetrologCRC = value;
                OnPropertyChanged();
            }
        }

        protected string _hwVersion = "";
        public string HWVersion
        {
            get => _hwVersion;
            protected set
            {
                _hwVersion = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// No clamping: any int, including a negative value or one above 100, is stored and
        /// published as given.
        /// </summary>
        protected int _batteryPercent = 0;
        public int BatteryPercent
        {
            get => _batteryPercent;
            protected set
            {
                _batteryPercent = value;
                OnPropertyChanged();
            }
        }

        protected bool _batterIsCharging = false;
        public bool BatteryIsCharging
        {
            get => _batterIsCharging;
            protected set
            {
                _batterIsCharging = value;
                OnPropertyChanged();
            }
        }

        protected DateTime _pi002Time = new DateTime(2019, 1, 1, 0, 0, 0);
        public DateTime PI002Time
        {
            get => _pi002Time;
            protected set
            {
                _pi002Time = value;
                OnPropertyChanged();
            }
        }

        protected int _sensorDB = 0;
        public int SensorDB
        {
            get => _sensorDB;
            protected set
            {
                _sensorDB = value;
                OnPropertyChanged();
            }
        }

        protected int _sensorSerialNumber;
        public int SensorSerialNumber
        {
            get => _sensorSerialNumber;
            protected set
            {
                _sensorSerialNumber = value;
                OnPropertyChanged();
            }
        }

        protected int _sensorCRC;
        public int SensorCRC
        {
            get => _sensorCRC;
            protected set
            {
                _sensorCRC = value;
                OnPropertyChanged();
            }
        }

        protected SensorType _sensorType;
        public SensorType SensorType
        {
            get => _sensorType;
            protected set
            {
                _sensorType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike PI002Time this field has no initializer, so it reads as DateTime.MinValue until a
        /// derived class sets it.
        /// </summary>
        protected DateTime _sensorCalibrationDate;
        public DateTime SensorCalibrationDate
        {
            get => _sensorCalibrationDate;
            protected set
            {
                _sensorCalibrationDate = value;
                OnPropertyChanged();
            }
        }

        protected ushort _statusErrors;
        public ushort StatusErrors
        {
            get => _statusErrors;
            protected set
            {
                _statusErrors = value;
                OnPropertyChanged();
            }
        }

        protected int _radioFW = 0;
        public int RadioFW
        {
            get => _radioFW;
            protected set
            {
                _radioFW = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The default is 16 zeros, the same length the setter keeps, so the getter returns a
        /// 16-character string even before any assignment.
        /// </summary>
        protected string _radioEUI64 = "0000000000000000";
        public string RadioEUI64
        {
            get => _radioEUI64;
            protected set
            {
                // Keeps the first 16 characters and upper-cases them; for example,
                // "00124b0001a2b3c4ff" becomes "00124B0001A2B3C4". A value shorter than 16
                // characters makes Substring throw ArgumentOutOfRangeException, and null throws
                // NullReferenceException. In either case the field keeps its old value and no
                // event is raised.
                _radioEUI64 = value.Substring(0, 16).ToUpper();
                OnPropertyChanged();
            }
        }

        protected int _radioChannel;
        public int RadioChannel
        {
            get => _radioChannel;
            protected set
            {
                _radioChannel = value;
                OnPropertyChanged();
            }
        }

        protected string _radioPID = "0000";
        public string RadioPID
        {
            get => _radioPID;
            protected set
            {
                // Same rule with 4 characters: "1a2b3" stores "1A2B", while a 3-character value
                // throws before the field changes.
                _radioPID = value.Substring(0, 4).ToUpper();
                OnPropertyChanged();
            }
        }
        protected string _radioEPID = "0000000000000000";
        public string RadioEPID
        {
            get => _radioEPID;
            protected set
            {
                // Same 16-character cut and upper-casing as RadioEUI64, so a shorter or null value
                // throws and leaves the field and listeners untouched.
                _radioEPID = value.Substring(0, 16).ToUpper();
                OnPropertyChanged();
            }
        }
        protected string _radioSSINK = "0000000000000000";
        public string RadioSSINK
        {
            get => _radioSSINK;
            protected set
            {
                // Same 16-character cut and upper-casing as RadioEUI64, with the same exceptions
                // for short or null input.
                _radioSSINK = value.Substring(0, 16).ToUpper();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The period defaults are 5, 2, 5, 5 and 5000. None of the period setters checks its
        /// range, so zero or negative values are stored and announced as given.
        /// </summary>
        protected int _periodMeasure = 5;
        public int PeriodMeasure
        {
            get => _periodMeasure;
            protected set
            {
                _periodMeasure = value;
                OnPropertyChanged();
            }
        }

        protected int _periodArchive = 2;
        public int PeriodArchive
        {
            get => _periodArchive;
            protected set
            {
                _periodArchive = value;
                OnPropertyChanged();
            }
        }

        protected int _periodAvg = 5;
        public int PeriodAvg
        {
            get => _periodAvg;
            protected set
            {
                _periodAvg = value;
                OnPropertyChanged();
            }
        }

        protected int _periodRadio = 5;
        public int PeriodRadio
        {
            get => _periodRadio;
            protected set
            {
                _periodRadio = value;
                OnPropertyChanged();
            }
        }

        protected int _periodADC = 5000;
        public int PeriodADC
        {
            get => _periodADC;
            protected set
            {
                _periodADC = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to true, as does IsCompensationEn below, while the other flags in this class
        /// default to false.
        /// </summary>
        protected bool _isCheckSensorConnection = true;
        public bool IsCheckSensorConnection
        {
            get => _isCheckSensorConnection;
            protected set
            {
                _isCheckSensorConnection = value;
                OnPropertyChanged();
            }
        }

        protected bool _isCompensationEn = true;
        public bool IsCompensationEn
        {
            get => _isCompensationEn;
            // The only public setter in the class: outside code can change this flag directly, and
            // the change is announced like every other property.
            set
            {
                _isCompensationEn = value;
                OnPropertyChanged();
            }
        }

    }
}
