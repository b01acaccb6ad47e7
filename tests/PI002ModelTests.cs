/*
 * Tests the PI-002 model classes against a simulated instrument reached through HIDDevice.Device.
 * Each test sets the instrument's state, sends one command at a time and checks both the parsed
 * properties and the bytes the instrument kept. Connect subscribes to a device's reply event
 * before opening it, and every reply lands in the shared _replies queue. Run queues one command
 * and takes exactly one reply, so commands and replies stay paired in order. The write-then-read
 * tests pass the first instrument's Variables to a second one, so readback comes from what was
 * actually stored.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using HIDDevice;
using MainApp.PI002Devices;
using Xunit;
using static HIDDevice.Params.Enums;

namespace Tests
{
    /// <summary>
    /// The PI-002 model classes (MainApp.PI002Devices) talking to the PI-002 stand-in
    /// (stubs/Devices/PI002.cs) through HIDDevice.Device.
    /// </summary>
    public class PI002ModelTests
    {
        /// <summary>
        /// The candidate model classes; PI002Models.IsModel chooses among them by the reported
        /// type.
        /// </summary>
        static readonly Type[] Models = { typeof(PI002_1), typeof(PI002_3), typeof(PI002_4), typeof(PI002_11Z), typeof(PI002_11R) };

        /// <summary>
        /// xUnit builds a new test-class instance per test, so each test starts with its own
        /// instrument and reply queue.
        /// </summary>
        readonly Devices.PI002 _pi002 = new Devices.PI002();
        /// <summary>
        /// Holds (command, success) pairs from CommandRecieved until Run or the archive loop takes
        /// them.
        /// </summary>
        readonly BlockingCollection<(PI002_Commands, bool)> _replies = new BlockingCollection<(PI002_Commands, bool)>();

        T Connect<T>(T device, Devices.PI002 pi002 = null) where T : Device
        {
            // Subscribed before Open, so replies raised after Open are captured.
            device.CommandRecieved += (num, state) => _replies.Add(((PI002_Commands)num, state));
            device.Open(pi002 ?? _pi002);
            return device;
        }

        (PI002_Commands, bool) Run(Device device, Command cmd)
        {
            device.AddCommand(cmd);
            // Waits up to 10 seconds for one reply. A reply left unconsumed here would be taken by
            // the next Run and break the pairing.
            Assert.True(_replies.TryTake(out var reply, 10000), "no reply");
            return reply;
        }

        [Theory]
        [InlineData(PI002Type.PI002_1, typeof(PI002_1))]
        [InlineData(PI002Type.PI002_2, typeof(PI002_1))]
        [InlineData(PI002Type.PI002_3, typeof(PI002_3))]
        [InlineData(PI002Type.PI002_4, typeof(PI002_4))]
        [InlineData(PI002Type.PI002_11Z, typeof(PI002_11Z))]
        [InlineData(PI002Type.PI002_11R, typeof(PI002_11R))]
        [InlineData(PI002Type.UNKNOWN, null)]
        public void DeviceInfo_PicksTheModelClass(PI002Type reported, Type model)
        {
            // The instrument reports this type in its device-info reply, and the device stores it
            // as PI002Type.
            _pi002.Type = (sbyte)reported;
            var device = Connect(new Device());

            Assert.True(Run(device, device.HID000_GetDeviceInfo()).Item2);
            device.Close();

            // SingleOrDefault throws if two classes match, so this also checks that at most one
            // model claims each type. PI002_2 resolves to PI002_1, and UNKNOWN resolves to no
            // class.
            Assert.Equal(model, Models.SingleOrDefault(type => PI002Models.IsModel(type, device.PI002Type)));
        }

        [Fact]
        public void PI002_1_ReadsMeasuresAndWritesPeriods()
        {
            var device = Connect(new PI002_1());
            // Four 4-byte floats at offsets 0, 4, 8 and 12, parsed in that order into humidity,
            // temperature, dew point and pressure.
            var value = new byte[16];
            BitConverter.GetBytes(45.5f).CopyTo(value, 0);
            BitConverter.GetBytes(-12.25f).CopyTo(value, 4);
            BitConverter.GetBytes(-20f).CopyTo(value, 8);
            BitConverter.GetBytes(101.3f).CopyTo(value, 12);
            _pi002.Variables[(byte)PI002_1.VariablesTable.MEASURE_CURRENT] = value;

            Assert.Equal((PI002_Commands.HID005_VARIABLE, true), Run(device, device.HID005_Variable(PI002_1.VariablesTable.MEASURE_CURRENT, PI002_1.VariablesDirection.READ)));
            Assert.Equal(new[] { 45.5f, -12.25f, -20f, 101.3f }, new[] { device.ValueHumidity, device.ValueTemperature, device.ValueTemperatureDP, device.ValuePressure });

            // Writes the archive period as a 2-byte ushort.
            Assert.True(Run(device, device.HID005_Variable(PI002_1.VariablesTable.MINS_ARCHIVE, PI002_1.VariablesDirection.WRITE, BitConverter.GetBytes((ushort)300))).Item2);
            Assert.Equal(300, device.PeriodArchive);
            // 300 is 0x012C, stored low byte first as {44, 1}, so the instrument kept the
            // little-endian ushort.
            Assert.Equal(new byte[] { 44, 1 }, _pi002.Variables[(byte)PI002_1.VariablesTable.MINS_ARCHIVE]);
            device.Close();
        }

        [Fact]
        public void PI002_3_WritesSensorTypeAndReadsPeriodADCUnsigned()
        {
            var device = Connect(new PI002_3());
            // 40000 exceeds short.MaxValue (32767). Read as signed it would become -25536, so the
            // assertion on PeriodADC proves an unsigned parse.
            _pi002.Variables[(byte)PI002_3.VariablesTable.PERIOD_ADC] = BitConverter.GetBytes((ushort)40000);

            // A single byte carries the PVType value.
            Assert.True(Run(device, device.HID005_Variable(PI002_3.VariablesTable.ADC_SENSOR_TYPE, PI002_3.VariablesDirection.WRITE, new[] { (byte)PVType.Cu_100 })).Item2);
            Assert.True(Run(device, device.HID005_Variable(PI002_3.VariablesTable.PERIOD_ADC, PI002_3.VariablesDirection.READ)).Item2);

            Assert.Equal(PVType.Cu_100, device.PVType);
            // The chosen sensor type's description must appear in the list the model offers.
            Assert.Contains(PVType.Cu_100.GetDescription(), device.PVTypeList);
            Assert.Equal(40000, device.PeriodADC);
            device.Close();
        }

        [Fact]
        public void PI002_4_ReadsTemperatureAndWritesDisplayTimeOut()
        {
            var device = Connect(new PI002_4());
            _pi002.Variables[(byte)PI002_4.VariablesTable.MEASURE_AVG] = BitConverter.GetBytes(21.75f);

            Assert.True(Run(device, device.HID005_Variable(PI002_4.VariablesTable.MEASURE_AVG, PI002_4.VariablesDirection.READ)).Item2);
            // BitConverter.GetBytes(10) yields a 4-byte int.
            Assert.True(Run(device, device.HID005_Variable(PI002_4.VariablesTable.DISPLAY_TIME_OUT, PI002_4.VariablesDirection.WRITE, BitConverter.GetBytes(10))).Item2);

            Assert.Equal(21.75f, device.AvgTemperatureADC);
            Assert.Equal(10, device.DisplayTimeOut);
            device.Close();
        }

        [Fact]
        public void PI002_11R_WritesRadioAndAlarmParametersAndReadsThemBack()
        {
            var device = Connect(new PI002_11R());

            Assert.True(Run(device, device.HID005_Variable(PI002_11R.VariablesTable.RADIO868_NETWORKKEY, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes(0xDEADBEEFu))).Item2);
            Assert.True(Run(device, device.HID005_Variable(PI002_11R.VariablesTable.MIN_ALARM_TEMPERATURE, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes(-12.5f))).Item2);
            Assert.True(Run(device, device.HID005_Variable(PI002_11R.VariablesTable.ALARM_SEND_BITS, PI002_11R.VariablesDirection.WRITE, new byte[] { 0x05 })).Item2);
            device.Close();
            // Read back by a fresh device class from the variables the instrument kept.
            var device2 = Connect(new PI002_11R(), new Devices.PI002 { Variables = _pi002.Variables });
            foreach (var variable in new[] { PI002_11R.VariablesTable.RADIO868_NETWORKKEY, PI002_11R.VariablesTable.MIN_ALARM_TEMPERATURE, PI002_11R.VariablesTable.ALARM_SEND_BITS })
                Assert.True(Run(device2, device2.HID005_Variable(variable, PI002_11R.VariablesDirection.READ)).Item2);

            Assert.Equal(0xDEADBEEFu, device2.Radio868NetworkKey);
            Assert.Equal(-12.5f, device2.MinAlarmTemperature);
            // 0x05 sets bits 0 and 2, which the model maps to humidity and pressure. The other
            // three flags stay false.
            Assert.Equal(new[] { true, false, true, false, false }, new[] { device2.IsSendAlarmHumidity, device2.IsSendAlarmTemperature, device2.IsSendAlarmPressure, device2.IsSendAlarmTemperatureDP, device2.IsSendAlarmBattery });
            device2.Close();
        }

        [Fact]
        public void PI002_11Z_WritesReconnectsAndAlarmsAndReadsRadioFWUnsigned()
        {
            var device = Connect(new PI002_11Z());
            // 0xF001 is 61441, which would read as -4095 if the ushort were parsed as signed.
            _pi002.Variables[(byte)PI002_11Z.VariablesTable.RADIO_FW] = BitConverter.GetBytes((ushort)0xF001);

            Assert.True(Run(device, device.HID005_Variable(PI002_11Z.VariablesTable.NUMBER_OF_RECONNECTS, PI002_11Z.VariablesDirection.WRITE, new byte[] { 7 })).Item2);
            Assert.True(Run(device, device.HID005_Variable(PI002_11Z.VariablesTable.MINS_OF_RECONNECTS, PI002_11Z.VariablesDirection.WRITE, new byte[] { 15 })).Item2);
            Assert.True(Run(device, device.HID005_Variable(PI002_11Z.VariablesTable.MAX_ALARM_PRESSURE, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes(110.25f))).Item2);
            device.Close();
            // Read back by a fresh device class from the variables the instrument kept.
            var device2 = Connect(new PI002_11Z(), new Devices.PI002 { Variables = _pi002.Variables });
            foreach (var variable in new[] { PI002_11Z.VariablesTable.NUMBER_OF_RECONNECTS, PI002_11Z.VariablesTable.MINS_OF_RECONNECTS, PI002_11Z.VariablesTable.MAX_ALARM_PRESSURE, PI002_11Z.VariablesTable.RADIO_FW })
                Assert.True(Run(device2, device2.HID005_Variable(variable, PI002_11Z.VariablesDirection.READ)).Item2);

            Assert.Equal(7, device2.NumberOfReconnects);
            Assert.Equal(15, device2.MinsSleepOnReconnects);
            Assert.Equal(110.25f, device2.MaxAlarmPressure);
            Assert.Equal(0xF001, device2.RadioFW);
            device2.Close();
        }

        [Fact]
        public void Password_IsSentAsItsCrc32()
        {
            var device = Connect(new PI002_3());
            byte[] pass = Encoding.ASCII.GetBytes("123456789");

            // The password is never sent in plain form. The instrument receives its CRC-32, cast
            // to Int32.
            Assert.Equal((PI002_Commands.HID004_WRITE_ACCES_PASSWORD, true), Run(device, device.HID004_WriteAccessPassword((Int32)Crc32.Get(pass, 0, pass.Length))));

            // This is the standard CRC-32 check value for the ASCII digits 1 to 9. It exceeds
            // int.MaxValue, so it is compared after an unchecked cast to int.
            Assert.Equal(unchecked((int)0xCBF43926u), _pi002.AccessPassword);
            device.Close();
        }

        [Fact]
        public void Archive_IsReadIntoRecordsInTimeOrder()
        {
            var device = Connect(new PI002_1());
            var start = new DateTime(2025, 1, 1, 12, 0, 0);
            for (int i = 0; i < 5; i++)
                _pi002.Archive.Add((start.AddMinutes(10 * i), 40 + i, 20 + i, 5, 100 + i, 0));

            device.StartReadingArchive(false);
            // Consumes replies until the device clears IsArchiveReading. Each step must still
            // arrive within 10 seconds.
            while (device.IsArchiveReading)
                Assert.True(_replies.TryTake(out _, 10000), "no reply");

            // The records must come back in the same time order they were stored.
            Assert.Equal(Enumerable.Range(0, 5).Select(i => start.AddMinutes(10 * i)), device.ArchiveRecords.Select(r => r.Time));
            Assert.Equal(104f, device.ArchiveRecords[4].Pressure);
            device.Close();
        }
    }
}
