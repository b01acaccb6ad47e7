using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Devices;
using Hart;
using Hart.Serial;
using Xunit;
using static Hart.UniversalCommands.Enums;

namespace Tests
{
    /// <summary>
    /// Hart.Device with a SerialDevice on a pseudo-terminal, talking to the HART slave stand-in.
    /// </summary>
    public class HartEngineTests : IDisposable
    {
        /// <summary>A device class with reply handlers only it declares, as the device classes of the program have.</summary>
        public class SpecialTestDevice : Device
        {
            /// <summary>
            /// Fields that the two reply handlers below fill, so the test can see what data reached
            /// each one.
            /// </summary>
            public List<byte> Reply200, Reply64771;
            /// <summary>
            /// Puts a frame for the given command straight onto the inherited send queue, addressed
            /// to the long address with the single data byte 9. It then sets ProcessingCommandCount
            /// to the queue length.
            /// </summary>
            public void Request(int command) { _sendMessages.Enqueue(new Frame(GetLongAdress(), command, new List<byte> { 9 })); ProcessingCommandCount = _sendMessages.Count; }
            /// <summary>
            /// The handler names carry the command numbers 200 and 64771. The last test of this
            /// class checks that the replies to those commands land here.
            /// </summary>
            public bool CS200_ReadSomething(List<byte> data) { Reply200 = data; return true; }
            public bool C64771_ReadOperationalTime(List<byte> data) { Reply64771 = data; return true; }
        }

        private readonly HartSlave _slave = new HartSlave();
        private readonly BlockingCollection<Tuple<int, bool>> _received = new BlockingCollection<Tuple<int, bool>>();
        private readonly BlockingCollection<int> _nonReceived = new BlockingCollection<int>();
        /// <summary>
        /// Not readonly because Attach passes it to SetSerial by ref, and C# refuses a ref to a
        /// readonly field outside the constructor.
        /// </summary>
        private SerialDevice _serial = new SerialDevice();
        private Device _device;

        public HartEngineTests()
        {
            _serial.Port = _slave.PortName;
            // The assert message is the port's Error text, so a failed open shows why.
            Assert.True(_serial.OpenPort(), _serial.Error);
            Attach(new Device());
        }

        /// <summary>
        /// Used by the constructor, and again when a test swaps in another device on the same open
        /// port. A short answer timeout and one retry keep the no-reply test quick: one try plus
        /// one retry makes two sends.
        /// </summary>
        private void Attach(Device device)
        {
            _device = device;
            _device.AnswerTimeOut = 500;
            _device.NumberRetries = 1;
            _device.CommandRecieved += (n, s) => _received.Add(Tuple.Create(n, s));
            _device.CommandNonRecieved += n => _nonReceived.Add(n);
            _device.SetSerial(ref _serial);
        }

        /// <summary>
        /// Waits up to 10 000 ms for the next (command, success) pair and fails the test if none
        /// comes.
        /// </summary>
        private Tuple<int, bool> Next()
        {
            Assert.True(_received.TryTake(out var r, 10000), "no CommandRecieved");
            return r;
        }

        /// <summary>
        /// Most tests run command 0 first and check it succeeded before sending anything else.
        /// </summary>
        private void Identify()
        {
            _device.C000_ReadUnicIdentifier();
            Assert.Equal(Tuple.Create(0, true), Next());
        }

        public void Dispose()
        {
            _device.Dispose();
            _serial.ClosePort();
            _slave.Dispose();
        }

        [Fact]
        public void Command0_ByPollingAddress_ReadsHart7Identity()
        {
            // The polling address is set on both sides to the same value, 5, so command 0 by
            // polling address finds the slave.
            _slave.PollingAddress = 5;
            _device.PollingAdress = 5;
            Identify();
            Assert.Equal((ManufactorID)0x60B2, _device.Manufactor);
            Assert.Equal(0xE356, _device.Device_ID);
            Assert.Equal(0x123456, _device.UID);
            Assert.Equal(7, _device.HartVersion);
            Assert.Equal(4, _device.DeviceRevision);
            // Back to zero once the reply has been handled and the queue is empty.
            Assert.Equal(0, _device.ProcessingCommandCount);
        }

        [Fact]
        public void Command0_Broadcast_ReadsHart5Identity_AndLongAddressReachesDevice()
        {
            // The slave becomes a HART 5 device at polling address 7, while the device keeps its
            // own polling address. The long form of command 0 still reaches it, and command 1
            // after it succeeds with the identity from that reply.
            _slave.HartRevision = 5;
            _slave.ManufacturerId = (ushort)ManufactorID.PointLLC_H5;
            _slave.DeviceType = (ushort)DeviceID.PI001_PS_H5;
            _slave.PollingAddress = 7;
            _device.C000_ReadUnicIdentifierLong();
            Assert.Equal(Tuple.Create(0, true), Next());
            Assert.Equal(ManufactorID.PointLLC_H5, _device.Manufactor);
            Assert.Equal((ushort)DeviceID.PI001_PS_H5, _device.Device_ID);

            _device.C001_ReadPrimaryVariable();
            Assert.Equal(Tuple.Create(1, true), Next());
            Assert.Equal(62.5f, _device.PVValue);
        }

        [Fact]
        public void Commands1To3_ReadPrimaryVariableAndLoopCurrent()
        {
            Identify();
            // Three commands are queued before any reply is taken, so this also checks that
            // replies come back in queue order.
            _device.C001_ReadPrimaryVariable();
            _device.C002_ReadCurrentPercent();
            _device.C003_ReadCurrent4Value();
            Assert.Equal(Tuple.Create(1, true), Next());
            Assert.Equal(Tuple.Create(2, true), Next());
            Assert.Equal(62.5f, _device.PercentRange);
            Assert.Equal(Tuple.Create(3, true), Next());
            Assert.Equal(UnitsCodes.kPA, _device.PVUnitsCode);
            Assert.Equal(62.5f, _device.PVValue);
            // 62.5 % of the 4 to 20 mA span is 4 + 0.625 × 16 = 14 mA.
            Assert.Equal(14f, _device.SourceValue);
        }

        [Fact]
        public void Commands12To18_ReadAndWriteTagDescriptorDateMessage()
        {
            Identify();
            _device.C013_ReadTDD();
            _device.C012_ReadMessage();
            Assert.Equal(Tuple.Create(13, true), Next());
            Assert.Equal(Tuple.Create(12, true), Next());
            Assert.Equal("PT-101", _device.Tag);
            Assert.Equal("PRESSURE LINE 1", _device.Description);
            Assert.Equal(new DateTime(2026, 12, 18), _device.Date);
            Assert.Equal("HELLO FROM THE FIELD", _device.Message);

            _device.C018_WriteTDD("FT 7", "LINE 2 FLOW", new DateTime(2025, 3, 9));
            _device.C017_WriteMessage("CALIBRATED");
            Assert.Equal(Tuple.Create(18, true), Next());
            Assert.Equal(Tuple.Create(17, true), Next());
            Assert.Equal("FT 7", _slave.Tag);
            Assert.Equal("LINE 2 FLOW", _slave.Descriptor);
            Assert.Equal("CALIBRATED", _slave.Message);
            // Day 9, month 3, and the year byte holding the year minus 1900, which gives 125.
            Assert.Equal(new byte[] { 9, 3, 125 }, new[] { _slave.Day, _slave.Month, _slave.Year });
            Assert.Equal("FT 7", _device.Tag);
            Assert.Equal(new DateTime(2025, 3, 9), _device.Date);
            Assert.Equal("CALIBRATED", _device.Message);
        }

        [Fact]
        public void Commands34And35_WriteDampingAndRange()
        {
            Identify();
            _device.C001_ReadPrimaryVariable();
            Assert.Equal(Tuple.Create(1, true), Next());
            _device.C034_WritePVDempferValue(2.5f);
            _device.C035_WritePVRangeValue(10f, 250f);
            Assert.Equal(Tuple.Create(34, true), Next());
            Assert.Equal(Tuple.Create(35, true), Next());
            Assert.Equal(2.5f, _slave.Damping);
            Assert.Equal(10f, _slave.LowerRange);
            Assert.Equal(250f, _slave.UpperRange);
            Assert.Equal(2.5f, _device.PVDempferValue);
            Assert.Equal(10f, _device.PVLowerValue);
            Assert.Equal(250f, _device.PVUpperValue);

            // Changed on the slave behind the device's back, so command 15 must read the new
            // damping 1 rather than keep the 2.5 written above.
            _slave.Damping = 1f;
            _device.C015_ReadDeviceInfo();
            Assert.Equal(Tuple.Create(15, true), Next());
            Assert.Equal(UnitsCodes.kPA, _device.PVUpperLowerUnistCode);
            Assert.Equal(1f, _device.PVDempferValue);
            Assert.Equal(250f, _device.PVUpperValue);
            Assert.Equal(WriteProtect.No, _device.WriteProtect);
        }

        [Fact]
        public void Commands20And22_ReadAndWriteLongTag()
        {
            Identify();
            _device.C020_ReadLongTag();
            Assert.Equal(Tuple.Create(20, true), Next());
            Assert.Equal("Pressure line 1, room 12", _device.LongTag);
            _device.C022_WriteLongTag("Ofen 3, Zone Ä");
            Assert.Equal(Tuple.Create(22, true), Next());
            // The slave keeps the long tag as Latin-1 bytes padded with NULs; Ä is a single byte
            // in Latin-1.
            Assert.Equal("Ofen 3, Zone Ä", System.Text.Encoding.Latin1.GetString(_slave.LongTag).TrimEnd('\0'));
            Assert.Equal("Ofen 3, Zone Ä", _device.LongTag);
        }

        [Fact]
        public void Command103_SendsBurstPeriodIn32ndsOfMillisecond()
        {
            Identify();
            _device.C103_WriteBurstPeriod(1, 1000, 2000);
            Assert.Equal(Tuple.Create(103, true), Next());
            // The periods go out in 32nds of a millisecond: 1000 × 32 = 32 000 and 2000 × 32 = 64
            // 000. The device keeps them in milliseconds.
            Assert.Equal(32000u, _slave.BurstPeriod);
            Assert.Equal(64000u, _slave.BurstMaxPeriod);
            Assert.Equal(1000u, _device.BurstUpdatePeriodMs);
            Assert.Equal(2000u, _device.BurstMaximumUpdatePeriodMs);
        }

        [Fact]
        public void ErrorResponseCode_GivesFalseAndStatus()
        {
            Identify();
            // The slave answers command 35 with this response code. The reply counts as a failure,
            // its code lands in StatusDevice.CommandStatus, and the slave's upper range keeps its
            // value of 100.
            _slave.FailWith[35] = (byte)CommandError.Error_InWriteProtectMode;
            _device.C035_WritePVRangeValue(10f, 250f);
            Assert.Equal(Tuple.Create(35, false), Next());
            Assert.Equal((byte)CommandError.Error_InWriteProtectMode, _device.StatusDevice.CommandStatus);
            Assert.Equal(100f, _slave.UpperRange);
        }

        [Fact]
        public void NoReply_IsRetriedThenCommandNonRecieved()
        {
            Identify();
            // The slave ignores command 1. With NumberRetries = 1 it receives the command twice,
            // after which only CommandNonRecieved fires, with the number 1.
            _slave.Silent.Add(1);
            _device.C001_ReadPrimaryVariable();
            Assert.True(_nonReceived.TryTake(out int num, 10000));
            Assert.Equal(1, num);
            Assert.Equal(2, _slave.Received[1]);
            Assert.Equal(0, _received.Count);
        }

        [Fact]
        public void Replies_ReachHandlersDeclaredOnlyBySubclass_Including16BitCommands()
        {
            // The constructor's device is disposed first so only one device works the port. The
            // test's Dispose then disposes the new one, which Attach stores in _device.
            _device.Dispose();
            var device = new SpecialTestDevice();
            Attach(device);
            Identify();
            // The slave echoes the data byte 9 sent by Request at the end of each reply. Command
            // 64771 does not fit in a byte, so this also covers 16-bit command numbers.
            _slave.Commands[200] = d => new List<byte> { 1, 2, d[0] };
            _slave.Commands[64771] = d => new List<byte> { 7, d[0] };
            device.Request(200);
            device.Request(64771);
            Assert.Equal(Tuple.Create(200, true), Next());
            Assert.Equal(Tuple.Create(64771, true), Next());
            Assert.Equal(new List<byte> { 1, 2, 9 }, device.Reply200);
            Assert.Equal(new List<byte> { 7, 9 }, device.Reply64771);
        }

        [Fact]
        public void CloseInsideCommandRecieved_DropsQueue_AndNextDeviceTakesPort_WithItsQueuedReadsAnswered()
        {
            // As the connection form does: on a successful command 0 the generic device is closed
            // from inside its own event, a device class takes over the same open port with the
            // identity carried over, sends command 0 again, and its panel queues its first reads
            // before that reply comes.
            var first = _device;
            var next = new SpecialTestDevice();
            // This handler is added after the one Attach installed, so first's (0, true) is
            // already collected when it runs. Closing first drops the queued command 1, which is
            // why the slave never receives it. From here on Attach makes _device point at next, so
            // the test's Dispose disposes next, while first is only closed.
            first.CommandRecieved += (n, s) =>
            {
                first.Close();
                Attach(next);
                next.Manufactor = first.Manufactor;
                next.Device_ID = first.Device_ID;
                next.UID = first.UID;
                next.C000_ReadUnicIdentifier();
                next.C013_ReadTDD();
            };
            first.C000_ReadUnicIdentifier();
            first.C001_ReadPrimaryVariable();
            // Three replies in order: command 0 of the first device, command 0 of the next device,
            // then the TDD read that next queued before its command-0 reply arrived.
            Assert.Equal(Tuple.Create(0, true), Next());
            Assert.Equal(Tuple.Create(0, true), Next());
            Assert.Equal(Tuple.Create(13, true), Next());
            Assert.Equal("PT-101", next.Tag);
            Assert.Equal(0x123456, next.UID);
            Assert.Equal(0, first.ProcessingCommandCount);
            Assert.False(_slave.Received.ContainsKey(1));
        }

        [Fact]
        public void OpenPort_OnMissingPort_FailsWithErrorText()
        {
            // A fresh SerialDevice on a path that does not exist; the class's own open port is not
            // touched.
            var serial = new SerialDevice { Port = "/dev/pts/nonexistent-hart" };
            Assert.False(serial.OpenPort());
            Assert.False(serial.IsOpen);
            Assert.False(string.IsNullOrEmpty(serial.Error));
        }
    }
}
