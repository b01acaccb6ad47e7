// Stand-in for a PI-002 instrument on USB HID, for tests: not the real device. It is the stream
// that HIDDevice.Device writes request reports to and reads reply reports from (in place of
// HidSharp's HidStream), and it answers each request from its own state by the report layout
// that HIDDevice.Device defines:
//   request: [report id][command][N][N payload bytes]
//   reply:   [report id][command][status][N][N data bytes]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using static HIDDevice.Params.Enums;

namespace Devices
{
    public class PI002 : Stream
    {
        public const int ReportLength = 65;
        const int RecordSize = 24;
        const int RecordsPerBlock = (ReportLength - 4 - 3) / RecordSize;

        public sbyte Type = (sbyte)PI002Type.PI002_1;
        public int SerialNumber = 1234567;
        public byte[] FWVersion = { 1, 2 };
        public byte[] HWVersion = { 3, 0 };
        public ushort FWCRC = 0xBEEF, FWMetrologCRC = 0x1234;
        public byte Status;
        public byte BatteryPercent = 87;
        public ushort Errors;
        public byte SensorType = 1;
        public int SensorSerialNumber = 7654321;
        public ushort SensorDB = 5, SensorCRC = 0xA5A5;
        public DateTime SensorCalibrationDate = new DateTime(2020, 3, 4);
        /// <summary>Clock offset from the host clock; HID007 sets it, HID006 reads clock = now + offset.</summary>
        public TimeSpan ClockOffset;
        public int AccessPassword;
        /// <summary>Variable values by index (HID005): a write stores the payload; both a read and a write reply with the index and the value.</summary>
        public Dictionary<byte, byte[]> Variables = new Dictionary<byte, byte[]>();
        /// <summary>Archive memory: records written so far; cells past them up to the capacity are erased.</summary>
        public List<(DateTime Time, float Humidity, float Temperature, float TemperatureDP, float Pressure, float TemperatureADC)> Archive
            = new List<(DateTime, float, float, float, float, float)>();
        public int ArchiveCapacity = 8;
        /// <summary>When set, requests get no reply (a read then times out).</summary>
        public bool Silent;
        /// <summary>Requests received, in order.</summary>
        public List<PI002_Commands> Requests = new List<PI002_Commands>();

        private readonly BlockingCollection<byte[]> _replies = new BlockingCollection<byte[]>();
        private bool _unplugged, _disposed;

        /// <summary>The device goes away: reads and writes fail as on a lost HID handle.</summary>
        public void Unplug() { _unplugged = true; _replies.Add(null); }

        protected override void Dispose(bool disposing) { _disposed = true; _replies.Add(null); }

        /// <summary>
        /// Write does not check for disposal, so a request sent after Dispose is still recorded and
        /// answered; the Stream contract has Write throw ObjectDisposedException once the stream is
        /// closed.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_unplugged) throw new IOException("PI-002 stand-in unplugged");
            var cmd = (PI002_Commands)buffer[offset + 1];
            var payload = new byte[buffer[offset + 2]];
            Array.Copy(buffer, offset + 3, payload, 0, payload.Length);
            Requests.Add(cmd);
            if (Silent) return;
            var data = new List<byte>();
            var status = Answer(cmd, payload, data);
            var reply = new byte[ReportLength];
            reply[1] = (byte)cmd;
            reply[2] = (byte)status;
            reply[3] = (byte)data.Count;
            data.CopyTo(reply, 4);
            _replies.Add(reply);
        }

        private PI002_CommandsStatus Answer(PI002_Commands cmd, byte[] p, List<byte> data)
        {
            switch (cmd)
            {
                case PI002_Commands.HID000_GET_DEVICE_INFO:
                    data.Add((byte)Type);
                    data.AddRange(BitConverter.GetBytes(SerialNumber));
                    data.AddRange(FWVersion);
                    data.AddRange(HWVersion);
                    data.AddRange(BitConverter.GetBytes(FWCRC));
                    data.AddRange(BitConverter.GetBytes(FWMetrologCRC));
                    break;
                case PI002_Commands.HID001_GET_DEVICE_STATUS:
                    data.Add(Status);
                    data.Add(BatteryPercent);
                    break;
                case PI002_Commands.HID002_GET_ERROR_STATUS:
                    data.AddRange(BitConverter.GetBytes(Errors));
                    break;
                case PI002_Commands.HID003_GET_SENSOR_INFO:
                    data.Add(SensorType);
                    data.AddRange(BitConverter.GetBytes(SensorSerialNumber));
                    data.AddRange(BitConverter.GetBytes(SensorDB));
                    data.AddRange(BitConverter.GetBytes(SensorCRC));
                    data.AddRange(Seconds(SensorCalibrationDate));
                    break;
                case PI002_Commands.HID004_WRITE_ACCES_PASSWORD:
                    if (p.Length < 4) return PI002_CommandsStatus.HID_ERROR_TOO_FEW_DATA_BYTES_RCVD;
                    AccessPassword = BitConverter.ToInt32(p, 0);
                    break;
                case PI002_Commands.HID005_VARIABLE:
                    if (p.Length < 2) return PI002_CommandsStatus.HID_ERROR_TOO_FEW_DATA_BYTES_RCVD;
                    if (p[1] == 1)
                    {
                        if ((Status & (byte)DeviceStatusFlags.WriteProtect) != 0) return PI002_CommandsStatus.HID_ERROR_IN_WRITE_PROTECTED_MODE;
                        Variables[p[0]] = p[2..];
                    }
                    if (!Variables.TryGetValue(p[0], out var value)) return PI002_CommandsStatus.HID_ERROR_INVALID_SELECTION;
                    data.Add(p[0]);
                    data.AddRange(value);
                    break;
                case PI002_Commands.HID006_READ_TIME:
                    data.AddRange(Seconds(DateTime.Now + ClockOffset));
                    break;
                case PI002_Commands.HID007_WRITE_TIME:
                    if (p.Length < 4) return PI002_CommandsStatus.HID_ERROR_TOO_FEW_DATA_BYTES_RCVD;
                    if ((Status & (byte)DeviceStatusFlags.WriteProtect) != 0) return PI002_CommandsStatus.HID_ERROR_IN_WRITE_PROTECTED_MODE;
                    ClockOffset = DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToUInt32(p, 0)).DateTime - DateTime.Now;
                    break;
                case PI002_Commands.HID008_READ_ARCHIVE_BLOCK:
                    if (p.Length < 2) return PI002_CommandsStatus.HID_ERROR_TOO_FEW_DATA_BYTES_RCVD;
                    int first = BitConverter.ToUInt16(p, 0) * RecordsPerBlock;
                    int count = Math.Max(0, Math.Min(RecordsPerBlock, ArchiveCapacity - first));
                    data.AddRange(p[0..2]);
                    data.Add((byte)count);
                    for (int i = first; i < first + count; i++)
                    {
                        if (i >= Archive.Count) { data.AddRange(BitConverter.GetBytes(uint.MaxValue)); data.AddRange(new byte[RecordSize - 4]); continue; }
                        var r = Archive[i];
                        data.AddRange(Seconds(r.Time));
                        foreach (var f in new[] { r.Humidity, r.Temperature, r.TemperatureDP, r.Pressure, r.TemperatureADC })
                            data.AddRange(BitConverter.GetBytes(f));
                    }
                    break;
                case PI002_Commands.HID009_RESET_MEASURE:
                case PI002_Commands.HID010_RESET_DEVICE:
                case PI002_Commands.HID011_SELF_TEST:
                    break;
                case PI002_Commands.HID012_RESET_TO_FACTORY:
                    Variables.Clear();
                    break;
                default:
                    return PI002_CommandsStatus.HID_ERROR_COMMAND_NOT_IMPLEMENTED;
            }
            return PI002_CommandsStatus.HID_ERROR_NO_ERROR;
        }

        private static byte[] Seconds(DateTime t)
            => BitConverter.GetBytes((uint)new DateTimeOffset(DateTime.SpecifyKind(t, DateTimeKind.Utc)).ToUnixTimeSeconds());

        public override int ReadTimeout { get; set; } = 2000;

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!_replies.TryTake(out var reply, ReadTimeout)) throw new TimeoutException();
            if (_disposed) throw new ObjectDisposedException(nameof(PI002));
            if (reply == null) throw new IOException("PI-002 stand-in unplugged");
            Array.Copy(reply, 0, buffer, offset, Math.Min(count, reply.Length));
            return Math.Min(count, reply.Length);
        }

        /// <summary>
        /// CanRead and CanWrite stay true after Dispose and after Unplug, whereas the Stream
        /// contract has them return false once the stream is closed.
        /// </summary>
        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override bool CanTimeout => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
