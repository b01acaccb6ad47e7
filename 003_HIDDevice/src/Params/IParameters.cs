/*
 * Declares the read-only view of a device's identity, status, battery, sensor, radio and period
 * values, plus a change notification that takes the caller's member name by default.
 */
using System;
using System.Runtime.CompilerServices;

namespace HIDDevice.Params
{
    interface IParameters
    {
        /// <summary>
        /// When the argument is omitted, the compiler passes the calling member's name, so a
        /// property setter can call this without arguments.
        /// </summary>
        void OnPropertyChanged([CallerMemberName]string prop = "");

        Enums.PI002Type PI002Type { get; }
        Enums.PVType PVType { get; }
        bool IsHaveArchive { get; }
        bool IsArchiveReading { get; }
        /// <summary>
        /// Its width matches DeviceStatusFlags (byte), just as StatusErrors matches
        /// ErrorStatusFlags (ushort), so both raw values can be cast to those masks.
        /// </summary>
        byte StatusDevice { get; }
        ushort StatusErrors { get; }

        bool IsWriteProtect { get; }
        int SerialNumber { get; }
        string FWVersion { get; }
        string HWVersion { get; }
        string FWCRC { get; }
        string FWMetrologCRC { get; }
        int BatteryPercent { get; }
        bool BatteryIsCharging { get; }
        DateTime PI002Time { get; }

        Enums.SensorType SensorType { get; }
        int SensorSerialNumber { get; }
        int SensorDB { get; }
        int SensorCRC { get; }
        DateTime SensorCalibrationDate { get; }
        bool IsCheckSensorConnection { get; }
        /// <summary>
        /// This is the only property here with a setter.
        /// </summary>
        bool IsCompensationEn { get; set; }

        int RadioFW { get; }
        string RadioEUI64 { get; }
        int RadioChannel { get; }
        string RadioPID { get; }
        string RadioEPID { get; }

        int PeriodMeasure { get; }
        int PeriodArchive { get; }
        int PeriodAvg { get; }
        int PeriodRadio { get; }
        int PeriodADC { get; }
    }
}
