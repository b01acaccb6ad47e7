using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devices;
using MainApp.ModbusDevices;
using Modbus;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MainApp.ModbusDevices.Lora_Gateway_D over the program's Modbus transport, against the
    /// Modbus slave stand-in. The parameterless constructor builds WPF commands, which the test
    /// host cannot load, so the gateway is built on its device constructor and given the 16
    /// channels and 4 outputs that the parameterless one adds. The tests run apart from the other
    /// classes, whose transports poll on the same thread pool.
    /// </summary>
    [Collection("Lora gateway")]
    public class LoraGatewayTests : IDisposable
    {
        readonly ModbusSlave _slave = new ModbusSlave();
        readonly BasicDevice _device;
        readonly Lora_Gateway_D _gateway;

        public LoraGatewayTests()
        {
            _device = new BasicDevice(_slave.Address, _slave.PortName, 9600, 1000, 2);
            Assert.True(_device.Connect());
            BasicDevice device = _device;
            _gateway = new Lora_Gateway_D(ref device);
            for (int i = 0; i < 16; i++)
                _gateway.Transmitters.Add(new Lora_Gateway_D.Transmitter(i));
            for (int i = 0; i < 4; i++)
                _gateway.AnalogOutputs.Add(new Lora_Gateway_D.AnalogOutput(i));
            // FC17 reply data: byte count, then DeviceID 0x6AE15678, FW 1.0, HW 1.0.
            _gateway.ReportServerID = new ReportServerID(new byte[] { 12, 0x81, 4, 0x78, 0x56, 0xE1, 0x6A, 0x82, 2, 0, 1, 0x83, 2, 0, 1 });
        }

        public void Dispose()
        {
            // A reply arriving while the port closes would fail the transport's reader.
            for (int i = 0; i < 1000 && _device.ProcessingCommandCount != 0; i++)
                Thread.Sleep(10);
            _device.Disconnect();
            _slave.Dispose();
        }

        static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 1000 && !condition(); i++)
                Thread.Sleep(10);
            Assert.True(condition());
        }

        bool Requested(byte command, params byte[] data)
        {
            lock (_slave.Requests)
                return _slave.Requests.Any(r => r[1] == command && r.Skip(2).Take(data.Length).SequenceEqual(data));
        }

        void Reply(byte command, byte[] request, byte[] reply)
        {
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent(new Message(_slave.Address, command, reply), new Message(_slave.Address, command, request));
        }

        [Fact]
        public void ReadAllRegs_DecodesChannelsAndOutputs()
        {
            // Channel 5 (block at 0x53 + 5 * 24): address tag 0x59 (type 1) with UID 0x1234,
            // value 12.5 low word first, measure period 15, RSSI -100.
            _slave.Registers[0xCB] = 0x3459;
            _slave.Registers[0xCC] = 0x0012;
            _slave.Registers[0xD8] = 0x4148;
            _slave.Registers[0xDD] = 15;
            _slave.Registers[0xE0] = 0xFF9C;
            // Output 2 (block at 0x12 + 2 * 10): range 1, channel 5, max 100.
            _slave.Registers[0x26] = 1;
            _slave.Registers[0x28] = 5;
            _slave.Registers[0x2C] = 0x42C8;
            _slave.Registers[0x1D3] = 1;

            _gateway.ReadAllRegs();

            Until(() => _gateway.IsVerifyMode);
            Lora_Gateway_D.Transmitter channel = _gateway.Transmitters[5];
            Assert.Equal((1, 0x1234u, 12.5f, 15, -100), (channel.Type, channel.UID, channel.Pv, channel.MeasureTime, channel.RSSI));
            Lora_Gateway_D.AnalogOutput output = _gateway.AnalogOutputs[2];
            Assert.Equal((1, true, 5, 100f), (output.Range, output.IsEnabled, output.Channel, output.Max));
        }

        [Fact]
        public void WriteChanelsParams_WritesAddressAndPeriods()
        {
            Lora_Gateway_D.Transmitter channel = _gateway.Transmitters[2];
            channel.Type = 3;
            channel.UID = 0xABCD;
            channel.MeasureTime = 10;
            channel.LoraSendTime = 20;
            channel.TimeoutTime = 60;

            _gateway.WriteChanelsParams(2);

            // Channel 2's block starts at 0x83; its periods at 0x95.
            Until(() => _slave.Registers[0x97] == 60);
            Assert.Equal(new ushort[] { 0xCD5B, 0x00AB }, _slave.Registers[0x83..0x85]);
            Assert.Equal(new ushort[] { 10, 20, 60 }, _slave.Registers[0x95..0x98]);
        }

        [Fact]
        public void WriteMainParams_WritesTheLoraBandWithTheLoraSettings()
        {
            _gateway.LoraBand = 2;
            _gateway.LoraDR = 3;

            _gateway.WriteMainParams();

            // Band, DR, TX power, P2P channel and confirm from 0x4E.
            Until(() => _slave.Registers[0x52] == 1);
            Assert.Equal(new ushort[] { 2, 3, 12, 0, 1 }, _slave.Registers[0x4E..0x53]);
        }

        [Fact]
        public void SetAOSource_SendsThePercentOfTheReadRange()
        {
            _slave.Registers[0x1C] = 1;
            _gateway.ReadAOParams();
            Until(() => _gateway.AnalogOutputs[1].Range == 1);

            // 12 mA on a 4-20 mA output is 50 % (0x42480000), action 9 drives output 1.
            _gateway.SetAOSource(1, 12f);

            Until(() => _slave.Registers[0x1D6] == 9);
            Assert.Equal(new ushort[] { 0x0000, 0x4248 }, _slave.Registers[0x1D4..0x1D6]);
        }

        [Fact]
        public void WriteRelayParams_ReadsBackWhenOnlyRelay0IsEnabled()
        {
            _slave.Registers[0x3A] = 1;
            // Relay 1's state is the last register of the read: once it shows, the reply is decoded.
            _slave.Registers[0x4D] = 1;
            _gateway.ReadRelayParams();
            Until(() => _gateway.Relay1State);
            // The relay switched on meanwhile; only a read after the write shows it.
            _slave.Registers[0x43] = 1;
            _gateway.Relay0Min = 2.5f;

            _gateway.WriteRelayParams();

            Until(() => _gateway.Relay0State);
            Assert.Equal(0x4020, _slave.Registers[0x3E]);
        }

        [Fact]
        public async Task Decoder_StepsOverARegisterThatStartsNoEntry()
        {
            // A read from 0x01 starts in the second word of the two-word device id; FW and HW
            // follow.
            Task decode = Task.Run(() => Reply(3, new byte[] { 0, 1, 0, 3 }, new byte[] { 6, 0x56, 0x78, 0x01, 0x02, 0x02, 0x00 }));

            await decode.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(("1.2", "2.0"), (_gateway.SwVersion, _gateway.HwVersion));
        }

        static byte[] Record(byte tag, int serialNumber, int time, float value, float current, bool goodCrc)
        {
            byte[] r = new byte[32];
            BitConverter.GetBytes(7).CopyTo(r, 0);
            r[4] = tag;
            r[5] = (byte)serialNumber;
            r[6] = (byte)(serialNumber >> 8);
            r[7] = (byte)(serialNumber >> 16);
            BitConverter.GetBytes(time).CopyTo(r, 8);
            r[13] = 57;
            BitConverter.GetBytes(value).CopyTo(r, 14);
            BitConverter.GetBytes(50f).CopyTo(r, 18);
            BitConverter.GetBytes(current).CopyTo(r, 22);
            r[26] = 90;
            uint crc = System.IO.Hashing.Crc32.HashToUInt32(new ReadOnlySpan<byte>(r, 0, 28));
            BitConverter.GetBytes(goodCrc ? crc : ~crc).CopyTo(r, 28);
            return r;
        }

        static byte[] Block(int number, IEnumerable<byte> records)
        {
            return new byte[] { 0, 0, 0, 0, (byte)number }.Concat(records).ToArray();
        }

        [Fact]
        public void Archive_ReadsBlocksUntilTheEndBlockAndKeepsRecordsWithAGoodCrc()
        {
            const int t = 1700000000;
            byte[] block0 = Record(0x5B, 0x030201, t + 100, 1.5f, 12f, true)
                .Concat(Record(0x58, 42, t, 0.5f, 4f, true))
                .Concat(Record(0x59, 43, t + 50, 2f, 8f, false))
                .Concat(Record(0x5A, 44, t + 60, 2f, 30f, true))
                .Concat(new byte[128]).ToArray();

            _gateway.StartReadingArchive();
            Until(() => Requested(0x42, 0, 0, 0, 0));
            Reply(0x42, new byte[] { 0, 0, 0, 0 }, Block(0, block0));
            Until(() => Requested(0x42, 0, 0, 0, 1));
            Assert.True(_gateway.IsArchiveReading);
            Reply(0x42, new byte[] { 0, 0, 0, 1 }, Block(1, Enumerable.Repeat((byte)0xFF, 256)));

            Assert.False(_gateway.IsArchiveReading);
            Assert.Equal(new[] { "ПС № 42", "ИД-F № 197121" }, _gateway.ArchiveRecords.Select(r => r.FilterName));
            Lora_Gateway_D.ArchiveRecord last = _gateway.ArchiveRecords[1];
            Assert.Equal((1.5f, 12f, (byte)90, DateTimeOffset.FromUnixTimeSeconds(t + 100).LocalDateTime), (last.Value, last.Current, last.Battery, last.Time));
        }
    }

    [CollectionDefinition("Lora gateway", DisableParallelization = true)]
    public class LoraGatewayCollection
    {
    }
}
