/*
 * Runs the device-class-only commands of the HART 5 pressure forms over the serial port against
 * HartSpecialSlave, which starts as HART revision 5 with the PointLLC_H5 vendor. The constructor
 * only opens the port. Each slave test then sets the device type and any custom command handlers
 * before calling Attach, which wires up the events and completes command 0, so class commands are
 * sent to an identified device. The option-list test never attaches a device and uses no slave
 * traffic, which is why Dispose skips a null _device.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Devices;
using Hart;
using Hart.Serial;
using MainApp.HartDevices;
using Xunit;
using static Hart.UniversalCommands.Enums;

namespace Tests
{
    /// <summary>
    /// The command paths of the PI001_PE/PS (HART5) forms that only the device classes carry, run
    /// through the device class against the HART slave stand-in as the forms send them.
    /// </summary>
    public class HartFormsTests : IDisposable
    {
        private readonly HartSpecialSlave _slave = new HartSpecialSlave { HartRevision = 5, ManufacturerId = (ushort)ManufactorID.PointLLC_H5 };
        private readonly BlockingCollection<Tuple<int, bool>> _received = new BlockingCollection<Tuple<int, bool>>();
        private SerialDevice _serial = new SerialDevice();
        private Device _device;

        public HartFormsTests()
        {
            _serial.Port = _slave.PortName;
            Assert.True(_serial.OpenPort(), _serial.Error);
        }

        /// <summary>
        /// Generic so the caller gets the device back as its own class and can call that class's
        /// commands on it.
        /// </summary>
        private T Attach<T>(T device) where T : Device
        {
            _device = device;
            _device.AnswerTimeOut = 500;
            _device.NumberRetries = 1;
            _device.CommandRecieved += (n, s) => _received.Add(Tuple.Create(n, s));
            // Command 0 runs here, after the slave's identity is set, so every test starts from a
            // successful identification.
            _device.SetSerial(ref _serial);
            _device.C000_ReadUnicIdentifier();
            Assert.Equal(Tuple.Create(0, true), Next());
            return device;
        }

        private Tuple<int, bool> Next()
        {
            Assert.True(_received.TryTake(out var r, 10000), "no CommandRecieved");
            return r;
        }

        public void Dispose()
        {
            _device?.Dispose();
            _serial.ClosePort();
            _slave.Dispose();
        }

        [Fact]
        public void Hart5SensorInputType_ReadBy219_WrittenBy220()
        {
            _slave.DeviceType = (ushort)DeviceID.PI001_PE_H5;
            // 219/220 carry the sensor type byte alone on these HART 5 devices
            _slave.SensorType = (byte)SensorType.Metran150;
            // Custom handlers: 219 replies with the sensor type byte alone, and 220 stores the
            // first data byte and then answers as 219 does. The reply to a write therefore carries
            // the newly stored type.
            _slave.Commands[219] = d => new List<byte> { _slave.SensorType };
            _slave.Commands[220] = d => { _slave.SensorType = d[0]; return _slave.Commands[219](d); };
            var device = Attach(new PI001_PE_HART5());

            device.C219_ReadInputType();
            Assert.Equal(Tuple.Create(219, true), Next());
            Assert.Equal(SensorType.Metran150, device.SensorType);

            // as the form's write: the chosen list text back to the member
            device.C220_WriteInputType(GetValueFromDescription<SensorType>(device.SensorTypeList[3]));
            Assert.Equal(Tuple.Create(220, true), Next());
            Assert.Equal((byte)SensorType.LD301, _slave.SensorType);
            Assert.Equal(SensorType.LD301, device.SensorType);
        }

        [Fact]
        public void Hart5SingleKvd_ReadBy216_WrittenBy217WithoutSensorNumber()
        {
            _slave.DeviceType = (ushort)DeviceID.PI001_PS_H5;
            _slave.CalcType[0] = (byte)SensorCalcType.Lin;
            // The three doubles are A, B and R of sensor slot 0, read back as KVDA0, KVDB0 and
            // KVDR0.
            _slave.Kvd[0] = new[] { 1.5, -2.25, 100 };
            var device = Attach(new PI001_PS_HART5());

            device.C216_ReadKVD();
            Assert.Equal(Tuple.Create(216, true), Next());
            Assert.Equal(SensorCalcType.Lin, device.SensorCalcType0);
            Assert.Equal(new[] { 1.5, -2.25, 100 }, new[] { device.KVDA0, device.KVDB0, device.KVDR0 });

            // This overload has no sensor number and writes slot 0 on the slave and in the device.
            device.C217_WriteKVD(SensorCalcType.Square, 3.9083e-3, -5.775e-7, 50);
            Assert.Equal(Tuple.Create(217, true), Next());
            Assert.Equal((byte)SensorCalcType.Square, _slave.CalcType[0]);
            Assert.Equal(new[] { 3.9083e-3, -5.775e-7, 50 }, _slave.Kvd[0]);
            Assert.Equal(SensorCalcType.Square, device.SensorCalcType0);
            Assert.Equal(new[] { 3.9083e-3, -5.775e-7, 50 }, new[] { device.KVDA0, device.KVDB0, device.KVDR0 });
        }

        [Fact]
        public void OptionLists_ParseBackToTheirMembers()
        {
            // The write handlers send GetValueFromDescription of the chosen list text, and the
            // combos show the read value by its description, so each text of each list must
            // belong to exactly one member.
            foreach (var device in new Device[] { new PI001_PE(), new PI001_PE_HART5(), new PI001_PS(), new PI001_PS_HART5() })
            {
                var type = device.GetType();
                Check<TransferFunction>(type, "TransferFunctionList", device);
                Check<SensorType>(type, "SensorTypeList", device);
                Check<SensorConnectionScheme>(type, "SensorConnectionSchemeList", device);
                Check<AlarmLevel>(type, "LoopAlarmLevelList", device);
                Check<SensorMathType>(type, "SensorMathTypeList", device);
                Check<SensorCalcType>(type, "SensorCalcTypeList", device);
                device.Dispose();
            }
        }

        /// <summary>
        /// Reads the list property by name. If a class lacked one of the six lists, GetProperty
        /// would give null and the test would fail with an exception there. Null entries are
        /// skipped. Distinct merges enum names that share a value, so an alias does not count as a
        /// second member. Each remaining text must match the description of exactly one value, and
        /// the failure message names the class, the list and the text.
        /// </summary>
        private static void Check<T>(Type type, string list, Device device) where T : Enum
        {
            foreach (var text in ((ObservableCollection<string>)type.GetProperty(list).GetValue(device)).Where(t => t != null))
                Assert.True(Enum.GetValues(typeof(T)).Cast<Enum>().Distinct().Count(m => m.GetDescription() == text) == 1, type.Name + "." + list + ": " + text);
        }
    }
}
