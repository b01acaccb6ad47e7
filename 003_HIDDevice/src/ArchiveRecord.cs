/*
 * One decoded archive entry. HID008_ReadArchiveBlock fills it from a 24-byte record plus the
 * device serial number, then appends it to ArchiveRecords.
 */
using System;

namespace HIDDevice
{
    /// <summary>
    /// Одна запись архива измерений ПИ-002 (команда HID008).
    /// </summary>
    public class ArchiveRecord
    {
        public DateTime Time { get; set; }
        public int SerialNumber { get; set; }
        public float Humidity { get; set; }
        public float Temperature { get; set; }
        public float TemperatureDP { get; set; }
        public float Pressure { get; set; }
        public float TemperatureADC { get; set; }
    }
}
