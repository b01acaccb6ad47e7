/*
 * Exercises HIDDevice.Device's command queue, reply decoding and archive reading against a
 * Devices.PI002 that it opens as its stream. The constructor feeds each finished command, as a
 * (command, success) pair, into a blocking queue, then opens the device. Run queues one command
 * and waits for its reply, and Next only waits. Tests preset PI002 fields such as type, status
 * flags, clock offset, variables, archive records and silence. They then compare what Device
 * decoded, LastCommandError, and the events raised on a missing reply or an unplug.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using HIDDevice;
using Xunit;
using static HIDDevice.Params.Enums;

namespace Tests
{
    /// <summary>
    /// HIDDevice.Device exchanging HID reports with the PI-002 stand-in (stubs/Devices/PI002.cs)
    /// put behind the stream that Device writes and reads.
    /// </summary>
    public class PI002DeviceTests : IDisposable
    {
        /// <summary>
        /// A device class with a variable decoder in the form of the PI-002 model classes
        /// (MainApp.PI002Devices), which this test project does not build yet.
        /// </summary>
        public class MeasuringDevice : Device
        {
            public float ValueHumidity, ValueTemperature;

            /// <summary>
            /// Builds the request: the variable id, then a direction byte.
            /// </summary>
            public Command HID005_Variable(byte variable, byte direction) => new Command(PI002_Commands.HID005_VARIABLE, new[] { variable, direction });

            /// <summary>
            /// Decodes the reply, and the variable test expects Device to route HID005 replies
            /// here. An error status returns false without touching the fields, and a reply for
            /// another variable id is accepted but left unread.
            /// </summary>
            public bool HID005_Variable(Command msg)
            {
                if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR) return false;
                if (msg.Data[0] == MeasureCurrent)
                {
                    // Byte 0 holds the variable id, so the floats start at offsets 1 and 5, one
                    // byte past where the test stores them in the 16-byte value.
                    ValueHumidity = BitConverter.ToSingle(msg.Data, 1);
                    ValueTemperature = BitConverter.ToSingle(msg.Data, 5);
                }
                return true;
            }
        }

        /// <summary>
        /// The same id serves as the key in the PI002's variable table and in the decoder's check.
        /// </summary>
        const byte MeasureCurrent = 2;
        readonly Devices.PI002 _pi002 = new Devices.PI002();
        readonly MeasuringDevice _device = new MeasuringDevice();
        readonly BlockingCollection<(PI002_Commands, bool)> _replies = new BlockingCollection<(PI002_Commands, bool)>();

        public PI002DeviceTests()
        {
            _device.CommandRecieved += (num, state) => _replies.Add(((PI002_Commands)num, state));
            _device.Open(_pi002);
        }

        public void Dispose() => _device.Close();

        (PI002_Commands, bool) Run(Command cmd)
        {
            _device.AddCommand(cmd);
            return Next();
        }

        (PI002_Commands, bool) Next()
        {
            Assert.True(_replies.TryTake(out var reply, 10000), "no reply");
            return reply;
        }

        [Fact]
        public void Connect_ReadsDeviceInfoStatusAndClock()
        {
            _pi002.Type = (sbyte)PI002Type.PI002_11R;
            _pi002.Status = (byte)(DeviceStatusFlags.IsCharging | DeviceStatusFlags.RadioNotConnected);
            // The offset makes the PI002 clock read the fixed time built here. The check below
            // allows one second before it to two seconds after.
            _pi002.ClockOffset = new DateTime(2024, 5, 6, 7, 8, 9) - DateTime.Now;

            _device.AddCommand(null);
            _device.ReadAllParameters();
            // ReadAllParameters is expected to produce exactly five replies, all successful.
            for (int i = 0; i < 5; i++)
                Assert.True(Next().Item2);

            Assert.Equal(PI002Type.PI002_11R, _device.PI002Type);
            Assert.Equal(1234567, _device.SerialNumber);
            Assert.Equal("1.2", _device.FWVersion);
            Assert.Equal("BEEF", _device.FWCRC);
            // 0x60 is the two flags set above, seen as one byte. WriteProtect is clear, so
            // IsWriteProtect is false.
            Assert.Equal(0x60, _device.StatusDevice);
            Assert.True(_device.BatteryIsCharging);
            Assert.False(_device.IsWriteProtect);
            Assert.Equal(87, _device.BatteryPercent);
            Assert.Equal(7654321, _device.SensorSerialNumber);
            Assert.Equal(new DateTime(2020, 3, 4), _device.SensorCalibrationDate);
            Assert.InRange(_device.PI002Time, new DateTime(2024, 5, 6, 7, 8, 8), new DateTime(2024, 5, 6, 7, 8, 11));
        }

        [Fact]
        public void WriteTime_SetsTheDeviceClock()
        {
            var time = new DateTime(2031, 12, 31, 23, 59, 0);

            Assert.Equal((PI002_Commands.HID007_WRITE_TIME, true), Run(_device.HID007_WriteTime(time)));
            Assert.Equal((PI002_Commands.HID006_READ_TIME, true), Run(_device.HID006_ReadTime()));

            // The read-back time may be up to two seconds past the written one because the clock
            // runs between the two commands.
            Assert.InRange(_device.PI002Time, time, time.AddSeconds(2));
        }

        [Fact]
        public void VariableReply_GoesToTheDeviceClassDecoder()
        {
            var value = new byte[16];
            // Two floats at offsets 0 and 4 of the variable's 16-byte value.
            BitConverter.GetBytes(45.5f).CopyTo(value, 0);
            BitConverter.GetBytes(-12.25f).CopyTo(value, 4);
            _pi002.Variables[MeasureCurrent] = value;

            Assert.Equal((PI002_Commands.HID005_VARIABLE, true), Run(_device.HID005_Variable(MeasureCurrent, 0)));

            Assert.Equal(45.5f, _device.ValueHumidity);
            Assert.Equal(-12.25f, _device.ValueTemperature);
        }

        [Fact]
        public void ErrorStatus_GivesCommandRecievedFalseAndLastCommandError()
        {
            // With the write-protect flag set, HID007 is refused and LastCommandError names the
            // write-protected mode.
            _pi002.Status = (byte)DeviceStatusFlags.WriteProtect;

            Assert.Equal((PI002_Commands.HID007_WRITE_TIME, false), Run(_device.HID007_WriteTime(DateTime.Now)));
            Assert.Equal(PI002_CommandsStatus.HID_ERROR_IN_WRITE_PROTECTED_MODE, _device.LastCommandError);

            // The second failure replaces LastCommandError with the new status.
            Assert.Equal((PI002_Commands.HID005_VARIABLE, false), Run(_device.HID005_Variable(99, 0)));
            Assert.Equal(PI002_CommandsStatus.HID_ERROR_INVALID_SELECTION, _device.LastCommandError);
        }

        [Theory]
        [InlineData(false, 5, 3)]   // up to the end of data: 3 blocks, the third holds the first erased cell
        [InlineData(true, 5, 5)]    // whole memory: 4 blocks of 2 cells, then the empty block past the end
        public void Archive_ReadsRecordsBlockByBlock(bool readAll, int records, int blocks)
        {
            // Records are ten minutes apart, and record i holds 40+i, 20+i, 5, 1000+i and 21+i.
            // The last one (i = 4) therefore gives 44, 24, 5, 1004 and 25.
            var start = new DateTime(2025, 1, 1, 12, 0, 0);
            for (int i = 0; i < records; i++)
                _pi002.Archive.Add((start.AddMinutes(10 * i), 40 + i, 20 + i, 5, 1000 + i, 21 + i));
            // Device info is read before the archive, and 1234567 is the serial each record is
            // expected to carry.
            _device.AddCommand(_device.HID000_GetDeviceInfo());
            Next();

            _device.StartReadingArchive(readAll);
            // With 2 cells per block, 5 records fill blocks 1 and 2 and one cell of block 3.
            for (int i = 0; i < blocks; i++)
                Assert.Equal((PI002_Commands.HID008_READ_ARCHIVE_BLOCK, true), Next());

            // Reading stops by itself after the last expected block.
            Assert.False(_device.IsArchiveReading);
            Assert.Equal(records, _device.ArchiveRecords.Count);
            var last = _device.ArchiveRecords[records - 1];
            Assert.Equal(start.AddMinutes(10 * (records - 1)), last.Time);
            Assert.Equal(1234567, last.SerialNumber);
            Assert.Equal(new[] { 44f, 24f, 5f, 1004f, 25f }, new[] { last.Humidity, last.Temperature, last.TemperatureDP, last.Pressure, last.TemperatureADC });
            // No reply within 100 ms shows that no block past the expected count was requested.
            Assert.False(_replies.TryTake(out _, 100));
        }

        [Fact]
        public void NoReply_ReportsAnErrorAndEndsTheArchiveRead()
        {
            var error = new BlockingCollection<string>();
            _device.ErrorMessage += error.Add;
            // The PI002 stops answering, and the 50 ms ReadTimeout keeps the failed wait short.
            _pi002.Silent = true;
            _pi002.ReadTimeout = 50;

            _device.StartReadingArchive(true);

            Assert.True(error.TryTake(out _, 10000));
            // A missing reply ends the archive read instead of leaving it running.
            Assert.False(_device.IsArchiveReading);
            _pi002.Silent = false;
            // Once the PI002 answers again, the next command succeeds, so the device stays usable.
            Assert.True(Run(_device.HID002_GetErrorStatus()).Item2);
        }

        [Fact]
        public void Unplug_RaisesDeviceDisconnected()
        {
            var disconnected = new System.Threading.ManualResetEventSlim();
            _device.DeviceDisconnected += () => disconnected.Set();
            _pi002.Unplug();

            // The archive read starts on an unplugged PI002, and the test expects
            // DeviceDisconnected and the read to end.
            _device.StartReadingArchive(false);

            Assert.True(disconnected.Wait(10000));
            Assert.False(_device.IsArchiveReading);
        }

        [Fact]
        public void Crc32_GivesTheStandardCheckValue()
        {
            // Offset 1 and length 9 skip the leading 'x', so only "123456789" is covered, whose
            // CRC-32 is 0xCBF43926. A wrong offset would take the 'x' in and change the result.
            var data = Encoding.ASCII.GetBytes("x123456789");
            Assert.Equal(0xCBF43926u, Crc32.Get(data, 1, 9));
        }
    }
}
