/*
 * Checks each device class of MainApp.HartDevices against HartSpecialSlave or its ID_F and ZENDAVO
 * variants, with the device-specific commands sent as the forms send them. Unlike the other HART
 * test classes, the port is opened in Connect, not in the constructor. This lets a test first
 * replace the default slave with one of its own identity. Connect then attaches the device and
 * completes command 0, and Next asserts the command number and outcome of each reply in turn.
 * Match repeats the class selection of the connection form by reflection over the static
 * ClassVendor and ClassDeviceID lists.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Devices;
using Hart;
using Hart.Serial;
using MainApp.HartDevices;
using Xunit;
using static Hart.UniversalCommands.Enums;

namespace Tests
{
    /// <summary>
    /// The device classes of MainApp.HartDevices with their device-specific commands, over a
    /// SerialDevice on a pseudo-terminal, against the transmitter stand-in.
    /// </summary>
    public class HartSpecialTests : IDisposable
    {
        /// <summary>
        /// Not readonly because Connect may replace it; the replaced slave is disposed there.
        /// </summary>
        private HartSpecialSlave _slave = new HartSpecialSlave();
        private readonly BlockingCollection<Tuple<int, bool>> _received = new BlockingCollection<Tuple<int, bool>>();
        private SerialDevice _serial = new SerialDevice();
        private Device _device;

        private T Connect<T>(T device, HartSpecialSlave slave = null) where T : Device
        {
            // The swap must come before PortName is read, so the port opens on the new slave.
            if (slave != null) { _slave.Dispose(); _slave = slave; }
            _serial.Port = _slave.PortName;
            Assert.True(_serial.OpenPort(), _serial.Error);
            _device = device;
            _device.AnswerTimeOut = 500;
            // Unlike the other test classes, NumberRetries is left at its default here.
            _device.CommandRecieved += (n, s) => _received.Add(Tuple.Create(n, s));
            _device.SetSerial(ref _serial);
            _device.C000_ReadUnicIdentifier();
            Next(0);
            return device;
        }

        private void Next(int command, bool state = true)
        {
            Assert.True(_received.TryTake(out var r, 10000), "no CommandRecieved");
            Assert.Equal(Tuple.Create(command, state), r);
        }

        public void Dispose()
        {
            _device?.Dispose();
            _serial.ClosePort();
            _slave.Dispose();
        }

        /// <summary>The rule of HartConnection_Form.CommandRecieved, over the types it collects.</summary>
        private static Type Match(Device device)
        {
            // GetTypes throws when some types of the assembly cannot load. The exception's Types
            // array keeps the loaded ones and null for the rest, and those nulls are dropped.
            Type[] types;
            try { types = typeof(PI001_PE).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var t in types.Where(IsDeviceClass))
            {
                // ClassVendor and ClassDeviceID are parallel lists: entry i of one goes with entry
                // i of the other. The first class with a pair equal to the device's vendor and
                // device id wins, and null means no class claims that identity.
                var vendor = (List<ManufactorID>)t.GetField("ClassVendor").GetValue(null);
                var deviceID = (List<DeviceID>)t.GetField("ClassDeviceID").GetValue(null);
                for (int i = 0; i < vendor.Count; i++)
                    if (vendor[i] == device.Manufactor && (ushort)deviceID[i] == device.Device_ID)
                        return t;
            }
            return null;
        }

        /// <summary>Types whose WPF base or enclosing type cannot load here are forms, not device classes.</summary>
        private static bool IsDeviceClass(Type t)
        {
            // Only direct subclasses of Hart.Device in that namespace count. Reading BaseType
            // throws FileNotFoundException when its assembly is missing, and such a type is
            // treated as no device class.
            try { return t.Namespace == "MainApp.HartDevices" && t.BaseType?.FullName == "Hart.Device"; }
            catch (System.IO.FileNotFoundException) { return false; }
        }

        [Fact]
        public void Command0_IdentityOfEachFamily_PicksItsDeviceClass()
        {
            Connect(new Device());
            // Each entry is a HART revision, vendor id, device type and expected class. ID_F is
            // reached by one HART 7 and one HART 5 identity, and each ZENDAVO class by two
            // vendors.
            var families = new (byte hart, ushort vendor, ushort type, Type cls)[]
            {
                (7, 0x60B2, 0xE359, typeof(PI001_PE)), (5, 253, 0x82, typeof(PI001_PE_HART5)),
                (7, 0x60B2, 0xE358, typeof(PI001_PS)), (5, 253, 0x81, typeof(PI001_PS_HART5)),
                (7, 0x60B2, 0xE35A, typeof(PI001_UP)), (7, 0x60B2, 0xE35C, typeof(PI001_UP_9P)),
                (7, 0x60B2, 0xE357, typeof(PI001_UP_ISO)), (7, 0x60B2, 0xE35D, typeof(PI001_UP_OLD)),
                (5, 253, 0x84, typeof(PI001_UP_OLD_HART5)), (7, 0x60B2, 0xE35B, typeof(ID_F)), (5, 253, 0x83, typeof(ID_F)),
                (7, 0x60B2, 0xE35E, typeof(ID_F_ISO)), (7, 31076, 0xE40A, typeof(ZENDAVO_TT106H)),
                (7, 0x60B2, 0xE360, typeof(ZENDAVO_TT106H)), (7, 31076, 0xE635, typeof(ZENDAVO_TT306H)),
                (7, 0x60B2, 0xE361, typeof(ZENDAVO_TT306H)),
            };
            foreach (var f in families)
            {
                // The same device is identified again with each identity, so Match sees what the
                // command-0 reply set. Each matched class must also name itself in
                // ClassDeviceName.
                _slave.HartRevision = f.hart;
                _slave.ManufacturerId = f.vendor;
                _slave.DeviceType = f.type;
                _device.C000_ReadUnicIdentifier();
                Next(0);
                Assert.Equal(f.cls, Match(_device));
                Assert.NotNull(f.cls.GetField("ClassDeviceName").GetValue(null));
            }
            // The vendor and revision stay those of the last entry, and no class claims this
            // device type, so Match gives null.
            _slave.DeviceType = 0xE356;
            _device.C000_ReadUnicIdentifier();
            Next(0);
            Assert.Null(Match(_device));
        }

        [Fact]
        public void PI001_PE_AdditionalInfo_SensorSettings_KVD()
        {
            var device = Connect(new PI001_PE());
            device.C210_ReadDeviceAdditionalInfo();
            Next(210);
            Assert.Equal(0x1234, device.FWCRC);
            Assert.Equal(0xBEEF, device.FW_MetrologCRC);
            Assert.Equal(OutputType.SOURCE_420, device.OutputType);
            Assert.True(device.IsCanChangeSensor);
            Assert.Equal(PI001_PE.TYPE.K, device.BodyType);
            Assert.Equal("ПИ-001/УПЕ", device.DeviceTypeText);
            // The output type is changed on the slave, so the second read shows the property
            // follows each reply.
            _slave.OutputType = 17;
            device.C210_ReadDeviceAdditionalInfo();
            Next(210);
            Assert.Equal(OutputType.SOURCE_420_020, device.OutputType);

            device.C215_WriteSensorSettings(SensorType.Transmitter_EcnoFP5051, SensorConnectionScheme._2_wire_LinearAndSquareRoot, SensorMathType.Avg);
            Next(215);
            Assert.Equal((byte)SensorType.Transmitter_EcnoFP5051, _slave.SensorType);
            Assert.Equal(SensorMathType.Avg, device.SensorMathType);
            // Changed behind the device's back and read with 214. The connection scheme is still
            // the one written by 215.
            _slave.SensorType = (byte)SensorType.Transmitter_EcnoFM2011;
            device.C214_ReadSensorSettings();
            Next(214);
            Assert.Equal(SensorType.Transmitter_EcnoFM2011, device.SensorType);
            Assert.Equal(SensorConnectionScheme._2_wire_LinearAndSquareRoot, device.SensorConnectionScheme);

            // Sensor numbers here start at 1 while the slave's slots start at 0, so sensor 2 lands
            // in Kvd[1] and in SensorCalcType1 and KVDB1.
            device.C217_WriteKVD(2, SensorCalcType.Orifice, 3.9083e-3, -5.775e-7, 100.0);
            Next(217);
            Assert.Equal(new[] { 3.9083e-3, -5.775e-7, 100.0 }, _slave.Kvd[1]);
            Assert.Equal(SensorCalcType.Orifice, device.SensorCalcType1);
            Assert.Equal(-5.775e-7, device.KVDB1);
            _slave.CalcType[0] = (byte)SensorCalcType.AbsolutePressure;
            _slave.Kvd[0] = new[] { 1.5, 2.5, 50.0 };
            // Reading sensor 1 fills slot 0 only; slot 1 keeps the R of 100 written above.
            device.C216_ReadKVD(1);
            Next(216);
            Assert.Equal(SensorCalcType.AbsolutePressure, device.SensorCalcType0);
            Assert.Equal(new[] { 1.5, 2.5, 50.0 }, new[] { device.KVDA0, device.KVDB0, device.KVDR0 });
            Assert.Equal(100.0, device.KVDR1);
        }

        [Fact]
        public void PI001_PS_HART5_SensorTrim_KVD_LoopAlarm_PVSimulation()
        {
            var device = Connect(new PI001_PS_HART5(), new HartSpecialSlave { HartRevision = 5, ManufacturerId = 253, DeviceType = 0x81 });
            device.C204_GetRawSensor(1);
            Next(204);
            Assert.Equal(12.5f, device.RawPV);
            // The numbers fit corrected = raw × span + zero. Zero: 12.5 × 1 − 2.5 = 10. Span, with
            // the zero kept: (37.5 + 2.5) / 20 = 2, so 20 × 2 − 2.5 = 37.5. Command 205 sets them
            // back to 0 and 1.
            device.C202_AdjustSensorZero(12.5f, 10f);
            device.C203_AdjustSensorSpan(20f, 37.5f);
            Next(202);
            Next(203);
            Assert.Equal(-2.5f, device.CoefficientZero1);
            Assert.Equal(2f, device.CoefficientSpan1);
            Assert.Equal(2f, _slave.SpanGain);
            device.C205_ResetSensorAdjust();
            Next(205);
            Assert.Equal(0f, device.CoefficientZero1);
            Assert.Equal(1f, device.CoefficientSpan1);
            Assert.Equal(1f, _slave.SpanGain);

            // No sensor number, so the write goes to slot 0.
            device.C217_WriteKVD(SensorCalcType.Square, 0.25, 0.5, 4.0);
            Next(217);
            Assert.Equal(new[] { 0.25, 0.5, 4.0 }, _slave.Kvd[0]);
            Assert.Equal(SensorCalcType.Square, device.SensorCalcType0);
            // Only R is changed on the slave, so the read must take it from the reply.
            _slave.Kvd[0][2] = 8.0;
            device.C216_ReadKVD();
            Next(216);
            Assert.Equal(8.0, device.KVDR0);

            device.C207_ReadLoopErrorHighValue();
            Next(207);
            Assert.Equal(21.5f, device.LoopErrorHightValue);
            device.C208_WriteLoopErrorHighValue(22.8f);
            Next(208);
            Assert.Equal(22.8f, _slave.LoopErrorHigh);
            Assert.Equal(22.8f, device.LoopErrorHightValue);

            // A fixed simulation value of 40 is set, then simulation goes back to Normal.
            device.C229_SetPVSimulationValue(DeviceVariableCommand.FixedValue, 40f);
            Next(229);
            Assert.Equal((byte)DeviceVariableCommand.FixedValue, _slave.SimulationCommand);
            Assert.Equal(40f, device.PVSimulationValue);
            device.C229_SetPVSimulationValue(DeviceVariableCommand.Normal, 0f);
            Next(229);
            Assert.Equal(DeviceVariableCommand.Normal, device.PVSimulationCommand);
        }

        [Fact]
        public void PI001_UP_ISO_UserCorrection_And_EventLogPage()
        {
            var device = Connect(new PI001_UP_ISO(), new HartSpecialSlave { DeviceType = 0xE357 });
            // UserCorrection is indexed by UserCorrectionType, and the slave keeps the
            // current-loop table at index 2 and Sensor2 at index 1.
            var loop = device.UserCorrection[(int)UserCorrectionType.CurrentLoop];
            loop.SetDefault(4, 4f, 4f);
            loop.IsEnabled = true;
            device.C249_WriteUserCorrectionTable(UserCorrectionType.CurrentLoop);
            device.C252_WriteUserCorrectionState(UserCorrectionType.CurrentLoop, loop.IsEnabled);
            Next(249);
            Next(252);
            // SetDefault(4, 4f, 4f) gives four points whose second values the slave stores as 4,
            // 8, 12 and 16.
            Assert.Equal(new[] { 4f, 8f, 12f, 16f }, _slave.Correction[2].Select(p => p[1]));
            Assert.True(_slave.CorrectionEnabled[2]);

            // Two points with the first value read as X and the second as Y. Their enabled flag
            // stays false on the slave.
            _slave.Correction[1] = new List<float[]> { new[] { 0.5f, 0f }, new[] { 99f, 100f } };
            device.C248_ReadUserCorrectionTable(UserCorrectionType.Sensor2);
            device.C251_ReadUserCorrectionState(UserCorrectionType.Sensor2);
            Next(248);
            Next(251);
            var sensor2 = device.UserCorrection[1];
            Assert.Equal(2, sensor2.Count);
            Assert.Equal(new[] { 0.5f, 99f }, sensor2.Points.Select(p => p.X));
            Assert.Equal(new[] { 0f, 100f }, sensor2.Points.Select(p => p.Y));
            Assert.False(sensor2.IsEnabled);
            // Reads the raw value of point 1. The reply fills CurrentMeasured and sets ReadIndex
            // to that point.
            device.C250_ReadUserCorrectionRawValue(UserCorrectionType.Sensor2, 1);
            Next(250);
            Assert.Equal(12.5f, sensor2.CurrentMeasured);
            Assert.Equal(1, sensor2.ReadIndex);

            // 64772 is a 16-bit command number; the slave records which page was asked for.
            device.C64772_ReadEventLogPage(3);
            Next(64772);
            Assert.Equal(3, _slave.LastEventLogPage);
        }

        [Fact]
        public void ZENDAVO_TT106H_RepliesGoToItsOwnCommands()
        {
            // A slave that answers 216 and 220 with the ZENDAVO meanings. The replies must reach
            // this class's CS handlers: 216 sets low saturation to 3.8 and 220 reads the high
            // error level 21.5.
            var device = Connect(new ZENDAVO_TT106H(), new HartSpecialSlave(zendavo: true) { ManufacturerId = 31076, DeviceType = 0xE40A });
            device.CS216_ReadSetLowSaturationCurrentValue(3.8f);
            device.CS220_ReadSetHightCurrentLevelValue();
            Next(216);
            Next(220);
            Assert.Equal(3.8f, _slave.LoopSaturationLow);
            Assert.Equal(3.8f, device.LoopSaturationLowValue);
            Assert.Equal(21.5f, device.LoopErrorHightValue);
        }

        // The ID_F, ID_F_ISO and ZENDAVO form paths, sent as the forms send them.
        [Fact]
        public void ID_F_UserTrims_And_ForcedRange()
        {
            var slave = new HartIdfSlave { DeviceType = (ushort)DeviceID.ID_F_H7 };
            var device = Connect(new ID_F(), slave);

            // Writing the span trim sets only the slave's flag 1. Reading with the zero argument
            // then sets both user flags from the reply.
            device.C247_WriteTrimpot(TrimPotType.TRIMPOT_SPAN, true);
            Next(247);
            Assert.True(slave.TrimActive[1]);
            Assert.False(slave.TrimActive[0]);
            device.C246_ReadTrimpot(TrimPotType.TRIMPOT_ZERO);
            Next(246);
            Assert.True(device.TrimSpanActiveUser);
            Assert.False(device.TrimZeroActiveUser);

            // The forced range is stored on the slave and copied into the device's range values.
            device.C224_WriteForcePVRangeValue(-10f, 250f);
            Next(224);
            Assert.Equal(-10f, slave.LowerRange);
            Assert.Equal(250f, slave.UpperRange);
            Assert.Equal(-10f, device.PVLowerValue);
            Assert.Equal(250f, device.PVUpperValue);
        }

        [Fact]
        public void ID_F_ISO_Scaling_And_DensityCorrection()
        {
            var slave = new HartIdfSlave { DeviceType = (ushort)DeviceID.ID_F_H7_ISO };
            var device = Connect(new ID_F_ISO(), slave);

            // as the form's write: the scaling combo's index is the ScalingType
            device.C233_WriteScalingParams(0f, 500f, (ScalingType)device.ScalingTypeList.IndexOf(ScalingType.SCALING_TYPE_KILOGRAMM_PER_HOUR.GetDescription()));
            device.C235_WriteDensityCorrection(0.85f);
            Next(233);
            Next(235);
            Assert.Equal(500f, slave.ScalingMax);
            Assert.Equal((byte)ScalingType.SCALING_TYPE_KILOGRAMM_PER_HOUR, slave.ScalingType);
            Assert.Equal(0.85f, slave.DensityCorrection);

            // Changed on the slave, so the reads must take the new minimum and density from the
            // replies.
            slave.ScalingMin = 10f;
            slave.DensityCorrection = 1.2f;
            device.C232_ReadScalingParams();
            device.C234_ReadDensityCorrection();
            Next(232);
            Next(234);
            Assert.Equal(10f, device.ScalingMin);
            Assert.Equal(ScalingType.SCALING_TYPE_KILOGRAMM_PER_HOUR, device.ScalingType);
            Assert.Equal(1.2f, device.DensityCorrection);
        }

        [Fact]
        public void ZENDAVO_TT106H_RevisePoints_WrittenAndReadBackInOneOrder()
        {
            var slave = new HartZendavoSlave(tt306: false) { DeviceType = 0xE40A };
            var device = Connect(new ZENDAVO_TT106H(), slave);
            var table = device.Revise[0];
            // The points are entered out of order, and the form writes them sorted.
            table.Count = 2;
            table.Points[0].X = 100f; table.Points[0].Y = 101.5f;
            table.Points[1].X = -50f; table.Points[1].Y = -49f;

            // as the form's write: sorted points, target X and measured Y, then the count
            var sorted = table.GetSorted();
            // Each point goes with sorted[i].X as target and sorted[i].Y as measured, and the
            // count goes after the points.
            for (int i = 0; i < sorted.Count; i++)
                device.CS139_ReadSetRevisePoint(i, sorted[i].X, sorted[i].Y);
            device.CS138_ReadSetReviseCount(table.Count);
            Next(139); Next(139); Next(138);
            // the stand-in holds (measured, target) by the layout the class reads back
            Assert.Equal(new[] { 101.5f, 100f }, slave.Revise[0][2]);

            // Clearing the table and reading the count alone brings back the points too: one call
            // gives the 138 reply followed by a 139 reply per point. The read-back order is the
            // sorted order.
            table.Count = 0;
            device.CS138_ReadSetReviseCount();
            Next(138); Next(139); Next(139);
            Assert.Equal(sorted.Select(p => p.X), table.Points.Select(p => p.X));
            Assert.Equal(sorted.Select(p => p.Y), table.Points.Select(p => p.Y));
        }

        [Fact]
        public void ZENDAVO_TT306H_Sensor2RevisePoints_WrittenAndReadBackInOneOrder()
        {
            var slave = new HartZendavoSlave(tt306: true) { DeviceType = 0xE635 };
            var device = Connect(new ZENDAVO_TT306H(), slave);
            var table = device.Revise[1];
            table.Count = 1;
            table.Points[0].X = 20.5f; table.Points[0].Y = 20f;

            // as the form's write: target Y and measured X, then the count
            device.CS235_ReadSetRevisePoint(1, 0, table.Points[0].Y, table.Points[0].X);
            device.CS234_ReadSetReviseCount(1, table.Count);
            Next(235); Next(234);
            Assert.Equal(new[] { 20.5f, 20f }, slave.Revise[1][1]);
            Assert.Empty(slave.Revise[0]);

            table.Count = 0;
            // As with the TT106H, reading the count also reads the single point with 235.
            device.CS234_ReadSetReviseCount(1);
            Next(234); Next(235);
            Assert.Equal(20.5f, table.Points.Single().X);
            Assert.Equal(20f, table.Points.Single().Y);
        }

        [Fact]
        public void ZENDAVO_TT306H_SensorParams_ReadFromTheWholeReply()
        {
            var slave = new HartZendavoSlave(tt306: true) { DeviceType = 0xE635 };
            // sensor, type code, wires, CJ type, status, 4 bytes, then CJ value, R0 correction,
            // upper and lower limits and minimum span: 29 bytes
            slave.Commands[132] = d => HartSlave.Concat(new byte[] { d[0], 8, 3, 1, 0, 0, 0, 0, 0 },
                HartSlave.Float(25f), HartSlave.Float(0f), HartSlave.Float(850f), HartSlave.Float(-200f), HartSlave.Float(10f));
            var device = Connect(new ZENDAVO_TT306H(), slave);

            device.CS132_ReadSensorParams(0);
            Next(132);
            Assert.Equal(5, device.Sensor1Type);
            Assert.Equal(1, device.Sensor1Connection);
            Assert.Equal(850f, device.Sensor1UpperLimit);
            Assert.Equal(10f, device.Sensor1MinSpan);
        }

        [Fact]
        public void ZENDAVO_TT306H_CurrentReversal()
        {
            var slave = new HartZendavoSlave(tt306: true) { DeviceType = 0xE635 };
            var device = Connect(new ZENDAVO_TT306H(), slave);

            // On this class 139 reads current reversal, whereas on the TT106H the same number is a
            // revise point. The numbers mean different commands per device class.
            device.CS140_SetCurrentReversal(true);
            Next(140);
            Assert.True(slave.CurrentReversed);
            Assert.True(device.IsReverseCurrent);

            slave.CurrentReversed = false;
            device.CS139_ReadCurretReversal();
            Next(139);
            Assert.False(device.IsReverseCurrent);
        }
    }
}
