/*
 * Runs the HART commands used by the PI001_UP_ISO and PI001_UP forms against a HartTwoSensorSlave
 * over a SerialDevice port. The constructor opens the port and attaches the ISO device. Attach
 * routes CommandRecieved into a blocking queue of (command number, success) pairs and sends
 * command 0 first. Each test sends commands, then Expect takes the replies in send order and
 * requires each to succeed before the slave's stored fields or the device's parsed properties are
 * compared. Before a read, tests change the slave's value directly, so the device can only pass by
 * parsing the reply.
 */
using System;
using System.Collections.Concurrent;
using Devices;
using Hart;
using Hart.Serial;
using MainApp.HartDevices;
using Xunit;
using static Hart.UniversalCommands.Enums;

namespace Tests
{
    /// <summary>
    /// The jobs of the two-sensor transmitters' forms (PI001_UP_ISO, PI001_UP), through their device
    /// classes against the HART stand-in of such a transmitter.
    /// </summary>
    public class PI001_UPTests : IDisposable
    {
        /// <summary>
        /// The last test changes this device type before attaching a PI001_UP.
        /// </summary>
        private readonly HartTwoSensorSlave _slave = new HartTwoSensorSlave { DeviceType = 0xE357 };
        /// <summary>
        /// Filled by CommandRecieved as replies come in and drained by Expect on the test thread.
        /// </summary>
        private readonly BlockingCollection<Tuple<int, bool>> _received = new BlockingCollection<Tuple<int, bool>>();
        /// <summary>
        /// Not readonly because SetSerial takes it by ref.
        /// </summary>
        private SerialDevice _serial = new SerialDevice();
        private readonly PI001_UP_ISO _device = new PI001_UP_ISO();

        public PI001_UPTests()
        {
            _serial.Port = _slave.PortName;
            // On failure the port's Error text becomes the assertion message.
            Assert.True(_serial.OpenPort(), _serial.Error);
            Attach(_device);
        }

        private void Attach(Device device)
        {
            device.CommandRecieved += (n, s) => _received.Add(Tuple.Create(n, s));
            device.SetSerial(ref _serial);
            // Every test starts only after command 0 has been answered with success.
            device.C000_ReadUnicIdentifier();
            Expect(0);
        }

        /// <summary>
        /// Replies must arrive in the order given. Each is awaited for up to 10 s and must carry
        /// that command number with success true, so a failed, missing or reordered reply stops the
        /// test.
        /// </summary>
        private void Expect(params int[] commands)
        {
            foreach (int command in commands)
            {
                Assert.True(_received.TryTake(out var r, 10000), "no reply to " + command);
                Assert.Equal(Tuple.Create(command, true), r);
            }
        }

        public void Dispose()
        {
            // The device is disposed before the port, and the port closed before the slave.
            _device.Dispose();
            _serial.ClosePort();
            _slave.Dispose();
        }

        [Fact]
        public void SensorSettingsAndInfo_WrittenAndReadPerSensor()
        {
            // Settings go to sensor 1 and info to sensor 0, so each command is seen to touch only
            // the sensor it names.
            _device.C240_WriteSensorSettings(1, SensorType.XAK, SensorResistanceConnectionScheme.ThreeWire, SensorCalcType.Inverse, 2.5f);
            _device.C053_WriteDeviceVariableUnits(1, UnitsCodes.Fahrenheit);
            _device.C238_WriteSensorInfo(0, -50, 500, 10, 123456);
            Expect(240, 53, 238);
            Assert.Equal((byte)SensorType.XAK, _slave.Sensors[1].Type);
            Assert.Equal((byte)UnitsCodes.Fahrenheit, _slave.Units[1]);
            // The device's variable 1 units follow from its own command 53 exchange, without a
            // read.
            Assert.Equal(UnitsCodes.Fahrenheit, _device.V1UnitsCode);
            Assert.Equal(2.5f, _slave.Sensors[1].CableResistance);
            // Sensor 0 keeps type 0 because only sensor 1 was written.
            Assert.Equal(0, _slave.Sensors[0].Type);

            // Changed on the slave only, so the 0.75 read below must come from the command 241
            // reply.
            _slave.Sensors[0].CableResistance = 0.75f;
            _device.C241_ReadSensorSettings(0);
            _device.C241_ReadSensorSettings(1);
            _device.C239_ReadSensorInfo(0);
            Expect(241, 241, 239);
            Assert.Equal(0.75f, _device.Sensors[0].CableResistance);
            Assert.Equal(SensorType.XAK, _device.Sensors[1].Type);
            Assert.Equal(SensorResistanceConnectionScheme.ThreeWire, _device.Sensors[1].ConnectionScheme);
            Assert.Equal(SensorCalcType.Inverse, _device.Sensors[1].CalcType);
            Assert.Equal(-50, _device.Sensors[0].InfoMin);
            Assert.Equal(500, _device.Sensors[0].InfoMax);
            Assert.Equal(123456u, _device.Sensors[0].InfoUID);
        }

        [Fact]
        public void CurrentMeasurement_ReadsTheDeviceVariablesByCode()
        {
            // PV reads device variable 1 and SV reads variable 0, so the swapped values show that
            // codes are resolved through the mapping.
            _slave.Mapping = new byte[] { 1, 0, 2, 3 };
            // Codes 246 to 249 are the HART device variable codes for PV, SV, TV and QV, 244 is
            // percent of range and 245 is loop current.
            _device.C009_ReadDeviceVariablesWStatus(new byte[] { 246, 247, 248, 249, 244, 245 });
            Expect(9);
            Assert.Equal(22.5f, _device.PVValue);
            Assert.Equal(21.5f, _device.SVValue);
            Assert.Equal(22f, _device.TVValue);
            Assert.Equal(24f, _device.QVValue);
            Assert.Equal(UnitsCodes.Celsius, _device.PVUnitsCode);
            // 62.5 % fits a 14 mA loop on a 4 to 20 mA scale: (14 − 4) / 16 = 0.625.
            Assert.Equal(62.5f, _device.PercentRange);
            Assert.Equal(14f, _device.SourceValue);
        }

        [Fact]
        public void VariableMapping_WrittenAndRead()
        {
            _device.C051_WriteDynamicVariableAssignments(3, 2, 1, 0);
            Expect(51);
            Assert.Equal(new byte[] { 3, 2, 1, 0 }, _slave.Mapping);

            // Differs from the mapping just written, so command 50 can only pass by reading it
            // back.
            _slave.Mapping = new byte[] { 0, 2, 3, 1 };
            _device.C050_ReadDynamicVariableAssignments();
            Expect(50);
            Assert.Equal(new byte[] { 0, 2, 3, 1 }, new[] { _device.PVMap, _device.SVMap, _device.TVMap, _device.QVMap });
        }

        [Fact]
        public void ColdJunctionSettings_WrittenAndRead()
        {
            _device.C242_WriteCJSettings(CJMode.Manual, 25.5f);
            Expect(242);
            Assert.Equal((byte)CJMode.Manual, _slave.CJMode);

            // Differs from the 25.5 written, so the read must take it from the reply.
            _slave.CJFixedValue = 20f;
            _device.C243_ReadCJSettings();
            Expect(243);
            Assert.Equal(CJMode.Manual, _device.CJMode);
            Assert.Equal(20f, _device.CJFixedValue);
        }

        [Fact]
        public void MathFunction_ModeWrittenWith245_ReadWith244()
        {
            _device.C245_WriteMathFunction(SensorMathType.Diff);
            Expect(245);
            Assert.Equal((byte)SensorMathType.Diff, _slave.MathType);

            // Changed from Diff, so command 244 must return the slave's current value.
            _slave.MathType = (byte)SensorMathType.Max;
            _device.C244_ReadMathFunction();
            Expect(244);
            Assert.Equal(SensorMathType.Max, _device.SensorMathType);
        }

        [Fact]
        public void DriftSettingsAndDiagnostic_ReadPerSensorByCommand31()
        {
            _slave.Sensors[1].DriftMode = (byte)DriftMode.Offset;
            _slave.Sensors[1].DriftAlarmRule = (byte)DriftAlarmRule.EnabledDriftAlarm;
            _slave.Sensors[1].DriftSetPoint = 1.5f;
            _slave.Sensors[1].DriftStatus = (byte)DriftStatus.NonConformity;
            // Command numbers above 255 travel inside HART command 31, yet each reply is expected
            // back under its full number.
            _device.C64768_ReadDriftSettings(1);
            _device.C64770_ReadDriftDiagnostic(1);
            Expect(64768, 64770);
            Assert.Equal(DriftMode.Offset, _device.Sensors[1].DriftMode);
            Assert.Equal(DriftAlarmRule.EnabledDriftAlarm, _device.Sensors[1].DriftAlarmRule);
            Assert.Equal(1.5f, _device.Sensors[1].DriftSetPoint);
            Assert.Equal(DriftStatus.NonConformity, _device.Sensors[1].DriftStatus);
            // Sensor 0 keeps its default, so the read is per sensor.
            Assert.Equal(DriftMode.Disabled, _device.Sensors[0].DriftMode);
        }

        [Fact]
        public void OperationalTime_Read()
        {
            // 70000 is above 65535, so more than 16 bits of the value must come through.
            _slave.OperatingTime = 70000;
            _device.C64771_ReadOperationalTime();
            Expect(64771);
            Assert.Equal(70000u, _device.OperationalTime);
        }

        [Fact]
        public void EventLog_Reset()
        {
            // One 16-byte record, which the reset must clear.
            _slave.EventRecords.Add(new byte[16]);
            _device.C64773_ResetEventLog();
            Expect(64773);
            Assert.Empty(_slave.EventRecords);
        }

        [Fact]
        public void PI001_UP_SensorSettingsWithBothCableResistances()
        {
            // The ISO device is closed and the slave switched to another device type before a
            // PI001_UP is attached to the same port.
            _device.Close();
            _slave.DeviceType = 0xE35A;
            var device = new PI001_UP();
            Attach(device);
            // One command carries both cable resistances. The slave check is on the second one.
            device.C215_WriteSensorSettings(SensorType.Pt100, SensorConnectionScheme.TR3, SensorMathType.Avg, 0.5f, 0.75f);
            Expect(215);
            Assert.Equal(0.75f, _slave.CableResistance2);

            // Resistance 1 is changed at the slave, so command 214 must return 1.25, while
            // resistance 2 keeps the 0.75 written.
            _slave.CableResistance1 = 1.25f;
            device.C214_ReadSensorSettings();
            Expect(214);
            Assert.Equal(SensorType.Pt100, device.SensorType);
            Assert.Equal(1.25f, device.CableResistance1);
            Assert.Equal(0.75f, device.CableResistance2);
            device.Dispose();
        }
    }
}
