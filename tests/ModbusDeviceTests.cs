/*
 * Drives the Modbus device classes of MainApp over a real BasicDevice serial connection to a
 * ModbusSlave whose registers, device id and packet queue each test presets. The constructor
 * connects a fresh device to a fresh slave for every test, and Dispose closes both. Identify sends
 * function 17 and turns the reply into a ReportServerID, which both the identification test and
 * the device-class builders need before any register traffic. Reads finish asynchronously, so
 * tests poll a property with SpinWait.SpinUntil for up to 10 s before asserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Devices;
using MainApp.ModbusDevices;
using Modbus;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Modbus device classes of 002_MainApp, joined to BasicDevice as ModbusConnection_Form
    /// joins them, against the slave stand-in.
    /// </summary>
    public class ModbusDeviceTests : IDisposable
    {
        /// <summary>
        /// The slave is created first because the device constructor needs its address and port
        /// name.
        /// </summary>
        readonly ModbusSlave _slave = new ModbusSlave();
        readonly BasicDevice _device;

        public ModbusDeviceTests()
        {
            // Same argument order as Open in the transport tests: 9600 baud, a 2000 ms reply
            // timeout and 5 retries.
            _device = new BasicDevice(_slave.Address, _slave.PortName, 9600, 2000, 5);
            Assert.True(_device.Connect());
        }

        public void Dispose()
        {
            _device.Disconnect();
            _slave.Dispose();
        }

        ReportServerID Identify()
        {
            Message reply = null;
            var received = new ManualResetEventSlim();
            // The handler keeps whatever message arrives and signals. It is removed again after
            // the wait so that it does not catch replies to later commands in the same test.
            BusCallbacks.MessageRecieved handler = (msg, initial) => { reply = msg; received.Set(); };
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent += handler;
            _device.C17_ReportServerID();
            Assert.True(received.Wait(10000));
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent -= handler;
            // The reply must answer function 17, and its whole Data, byte count included, is
            // handed to ReportServerID to decode.
            Assert.Equal(17, reply.Command);
            return new ReportServerID(reply.Data);
        }

        [Fact]
        public void Identification_PicksTheDeviceClassThatTheFC17ReplyNames()
        {
            // The filter and the comparison of ModbusConnection_Form; the form classes need WPF,
            // so only the types that load here are kept.
            Type[] types;
            // Loading every type of the assembly throws ReflectionTypeLoadException when some
            // types fail to load. The exception still carries the loadable types, with null in
            // place of the rest.
            try { types = typeof(Calibrator_IDS_QMK).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            // Comparing Attributes for equality rather than testing single flags keeps only
            // top-level public classes that are neither sealed nor abstract and have no static
            // constructor, since any of those changes the flag set.
            Type[] typelist = types
                .Where(t => t.IsClass && t.Attributes == (TypeAttributes.Public | TypeAttributes.BeforeFieldInit) && t.Namespace == "MainApp.ModbusDevices")
                .ToArray();

            var picked = new List<string>();
            // One id per device class, in the order the names are expected below.
            foreach (var id in new[] { Enums.ModbusDeviceID.M_ID_CALIBRATOR_S_QMK, Enums.ModbusDeviceID.M_PI002_USB_LORA_MODEM })
            {
                // DeviceId decides what the slave reports in its function 17 reply, so each pass
                // identifies as a different device.
                _slave.DeviceId = (uint)id;
                ReportServerID rsid = Identify();
                // Each candidate's static ClassModbusDeviceType field is compared with the
                // reported DeviceID. Single fails the test if no class or more than one class
                // matches.
                picked.Add(typelist.Single(type => (uint)type.GetField("ClassModbusDeviceType").GetValue(null) == rsid.DeviceID).Name);
            }

            Assert.Equal(new[] { "Calibrator_IDS_QMK", "Lora_PI002_USB_Modem" }, picked);
        }

        Calibrator_IDS_QMK Calibrator()
        {
            // The slave is preset before Identify runs, so the ReportServerID given to the new
            // instance names this class and firmware 0x0100.
            _slave.DeviceId = Calibrator_IDS_QMK.ClassModbusDeviceType;
            _slave.FwVersion = 0x0100;
            return new Calibrator_IDS_QMK { BasicDevice = _device, ReportServerID = Identify() };
        }

        [Fact]
        public void Calibrator_InitialReadFillsTheProperties()
        {
            // 0x0102 is read as high byte 1 and low byte 2, giving "1.2".
            _slave.Registers[2] = 0x0102;        // REG_VERSION_FW
            // Two-register values go low word first: 0x5678 then 0x1234 reads back as 0x12345678,
            // and serial words 0x0001, 0x0002 as 0x00020001.
            _slave.Registers[4] = 0x5678;        // REG_FW_CRC, low word first
            _slave.Registers[5] = 0x1234;
            _slave.Registers[8] = 0x0001;        // REG_SERIAL_NUMBER, low word first
            _slave.Registers[9] = 0x0002;
            _slave.Registers[13] = 7;            // REG_MODBUS_ID
            // The device's own float-to-registers conversion splits 12.5 into two words, so the
            // test stores them in the same order the calibrator reads them.
            ushort[] source = _device.GetBytes(12.5f);
            _slave.Registers[21] = source[0];    // REG_ADC_SOURCE, low word first
            _slave.Registers[22] = source[1];
            _slave.Registers[25] = 2;            // REG_IC_TYPE
            _slave.Registers[32] = 0x0005;       // REG_ERROR_STATUS
            var calibrator = Calibrator();

            calibrator.ReadAllRegs();

            // The error-status register is the condition waited on. The other properties are
            // checked right after, so they are expected to be filled by then.
            Assert.True(SpinWait.SpinUntil(() => calibrator.DeviceStatus == 5, 10000));
            Assert.Equal("1.2", calibrator.SwVersion);
            Assert.Equal("0x12345678", calibrator.FWCRC);
            Assert.Equal(0x00020001, calibrator.SerialNumber);
            Assert.Equal(7, calibrator.ModbusId);
            Assert.Equal(12.5f, calibrator.Source);
            Assert.Equal(Calibrator_IDS_QMK.IcType.IC_NSA2860, calibrator.ICType);
        }

        [Fact]
        public void Calibrator_FindIC_WritesTheActionThenReadsTheType()
        {
            // Value 1 in the IC type register maps to IC_ZSC31050, which FindIC should read back
            // after its write.
            _slave.Registers[25] = 1;
            var calibrator = Calibrator();

            calibrator.FindIC();

            Assert.True(SpinWait.SpinUntil(() => calibrator.ICType == Calibrator_IDS_QMK.IcType.IC_ZSC31050, 10000));
            byte[] write;
            // Requests is locked while it is searched because the slave records frames on its own
            // thread. Single asserts that FindIC sent exactly one function 0x10 (write multiple
            // registers) frame.
            lock (_slave.Requests) write = _slave.Requests.Single(r => r[1] == 0x10);
            // The frame without its two CRC bytes: address 1, function 0x10, start register 10, 3
            // registers, 6 data bytes, then the words 0, 0 and 7.
            Assert.Equal(new byte[] { 1, 0x10, 0, 10, 0, 3, 6, 0, 0, 0, 0, 0, 7 }, write[..^2]);
        }

        /// <summary>
        /// Builds one 38-byte record in host byte order: time, type byte, a 3-byte serial, RSSI,
        /// SNR, battery, four unit-and-float pairs of which only the first is set, and the state
        /// word.
        /// </summary>
        static byte[] Packet(uint time, int serial, short rssi, float pv, byte pvUnit)
        {
            var p = new List<byte>();
            p.AddRange(BitConverter.GetBytes(time));
            p.Add(80);                                            // ПИ-002/1М
            // Only three bytes of the serial go in (the low three on a little-endian host), so
            // serials must stay below 16777216. Both 123456 and 654321 do.
            p.AddRange(BitConverter.GetBytes(serial).Take(3));
            p.AddRange(BitConverter.GetBytes(rssi));
            p.AddRange(BitConverter.GetBytes((short)7));          // SNR
            p.AddRange(BitConverter.GetBytes(3.6f));              // battery
            p.Add(pvUnit);
            p.AddRange(BitConverter.GetBytes(pv));
            for (int i = 0; i < 3; i++)
            {
                p.Add(0);
                p.AddRange(BitConverter.GetBytes(0f));
            }
            p.AddRange(BitConverter.GetBytes((ushort)0x0101));    // state
            return p.ToArray();
        }

        [Fact]
        public void Modem_MainParamsReadIncludesTheSlipFlag()
        {
            _slave.DeviceId = Lora_PI002_USB_Modem.ClassModbusDeviceType;
            var modem = new Lora_PI002_USB_Modem { BasicDevice = _device, ReportServerID = Identify() };
            // This register is set after Identify because only ReadMainParams reads it.
            _slave.Registers[20] = 0;   // REG_IS_SLIP_ENABLED, off

            modem.ReadMainParams();

            Assert.True(SpinWait.SpinUntil(() => !modem.IsSlipEnabled, 10000));
        }

        [Fact]
        public void Modem_ReadsThePacketBufferUntilTheEnd()
        {
            _slave.DeviceId = Lora_PI002_USB_Modem.ClassModbusDeviceType;
            // Two records one minute apart, with different serials, RSSI, values and units.
            _slave.Packets.Enqueue(Packet(1700000000, 123456, -90, 1.5f, 32));
            _slave.Packets.Enqueue(Packet(1700000060, 654321, -100, 2.5f, 33));
            var modem = new Lora_PI002_USB_Modem { BasicDevice = _device, ReportServerID = Identify() };

            modem.StartReadingMsgsBuffer();

            // Reading is expected to stop once the modem has read to the end of its buffer, and
            // only then are the records counted.
            Assert.True(SpinWait.SpinUntil(() => !modem.IsMsgsBufferReading, 10000));
            Assert.Equal(2, modem.MsgsBuffer.Count);
            var first = modem.MsgsBuffer[0];
            // The Unix time in the record is exposed as local time.
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime, first.Timestamp);
            // Type byte 80 comes back as this model name.
            Assert.Equal("ПИ-002/1М", first.Type);
            Assert.Equal(123456, first.SerialNumber);
            Assert.Equal(-90, first.RSSI);
            Assert.Equal(1.5f, first.Pv);
            // The unit byte is passed through as its numeric value.
            Assert.Equal(32, (int)first.PvSi);
            Assert.Equal(0x0101, first.SelfState);
            Assert.Equal(654321, modem.MsgsBuffer[1].SerialNumber);
        }
    }
}
