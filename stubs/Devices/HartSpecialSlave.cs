/*
 * Stand-in for the transmitters' device-specific HART commands, on top of the HART slave stand-in:
 * additional info (210), sensor trims (202-205), loop alarm current (207/208), sensor settings
 * (214/215), Callendar-Van Dusen coefficients (216/217), PV simulation (229), user correction
 * tables (248-252) and event-log pages (64772, by command 31). Replies are computed from the state
 * below; a write stores its request and answers like the matching read. A sensor number in the
 * request comes back first in the reply, except for 204 on a HART 5 device, whose reply is the
 * value alone. With zendavo set, commands 216-220 are instead the loop-current settings of the
 * ZENDAVO transmitters: [0] reads, [1, value] writes, and the reply is [flag, value].
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devices
{
    public class HartSpecialSlave : HartSlave
    {
        // Additional info (210)
        public ushort FirmwareCrc = 0x1234, MetrologyCrc = 0xBEEF;
        public byte OutputType = 0, BodyType = 3;
        public bool SensorChangeable = true;

        // Sensor
        public byte SensorType, ConnectionScheme, MathType;
        public float CableResistance1, CableResistance2;
        public float RawValue = 12.5f, ZeroOffset = 0f, SpanGain = 1f;
        public byte[] CalcType = new byte[2];
        public double[][] Kvd = { new double[3], new double[3] };

        // Loop and simulation
        public float LoopErrorHigh = 21.5f;
        public byte SimulationCommand;
        public float SimulationValue;

        // User correction tables: (raw, reference) points and state
        public List<float[]>[] Correction = { new List<float[]>(), new List<float[]>(), new List<float[]>() };
        public bool[] CorrectionEnabled = new bool[3];

        /// <summary>Event log: 16-byte records, 8 to a page.</summary>
        public List<byte[]> EventRecords = new List<byte[]>();
        public int LastEventLogPage = -1;

        // ZENDAVO loop current settings (216-220)
        public float LoopSaturationLow = 3.9f, LoopSaturationHigh = 20.5f, LoopErrorLow = 3.6f;

        public HartSpecialSlave(bool zendavo = false)
        {
            Commands[210] = d => Concat(UInt16(FirmwareCrc), UInt16(MetrologyCrc), new[] { OutputType, (byte)(SensorChangeable ? 1 : 0), BodyType });
            Commands[204] = d => Concat(d.Take(HartRevision >= 7 ? 1 : 0), Float(RawValue));
            Commands[202] = d => { ZeroOffset = GetFloat(d, d.Count - 4) - GetFloat(d, d.Count - 8); return Concat(d.Take(d.Count - 8), Float(ZeroOffset)); };
            Commands[203] = d => { SpanGain = (GetFloat(d, d.Count - 4) - ZeroOffset) / GetFloat(d, d.Count - 8); return Concat(d.Take(d.Count - 8), Float(SpanGain)); };
            Commands[205] = d => { ZeroOffset = 0f; SpanGain = 1f; return new List<byte> { d.Count > 0 ? d[0] : (byte)0 }; };
            Commands[207] = d => Float(LoopErrorHigh).ToList();
            Commands[208] = d => { LoopErrorHigh = GetFloat(d, 0); return Commands[207](d); };
            Commands[214] = d => Concat(new[] { SensorType, ConnectionScheme, MathType }, Float(CableResistance1), Float(CableResistance2));
            Commands[215] = d =>
            {
                SensorType = d[0]; ConnectionScheme = d[1]; MathType = d[2];
                if (d.Count >= 11) { CableResistance1 = GetFloat(d, 3); CableResistance2 = GetFloat(d, 7); }
                return Commands[214](d);
            };
            Commands[216] = d => KvdReply(d.Take(1).ToList());
            Commands[217] = d =>
            {
                int at = d.Count - 25, sensor = at > 0 && d[0] == 2 ? 1 : 0;
                CalcType[sensor] = d[at];
                for (int i = 0; i < 3; i++) Kvd[sensor][i] = BitConverter.ToDouble(d.Skip(at + 1 + i * 8).Take(8).Reverse().ToArray(), 0);
                return KvdReply(d.Take(at).ToList());
            };
            Commands[229] = d => { SimulationCommand = d[0]; SimulationValue = GetFloat(d, 1); return Concat(new[] { SimulationCommand }, Float(SimulationValue)); };
            Commands[248] = d => Concat(new[] { d[0], (byte)Correction[d[0]].Count }, Correction[d[0]].SelectMany(p => Concat(Float(p[0]), Float(p[1]))));
            Commands[249] = d =>
            {
                Correction[d[0]] = Enumerable.Range(0, d[1]).Select(i => new[] { GetFloat(d, 2 + i * 8), GetFloat(d, 6 + i * 8) }).ToList();
                return Commands[248](d);
            };
            Commands[250] = d => Concat(d.Take(2), Float(RawValue));
            Commands[251] = d => new List<byte> { d[0], (byte)(CorrectionEnabled[d[0]] ? 1 : 0) };
            Commands[252] = d => { CorrectionEnabled[d[0]] = d[1] == 1; return Commands[251](d); };
            Commands[64772] = d =>
            {
                LastEventLogPage = d[0];
                var page = new List<byte> { 0 };
                for (int i = d[0] * 8; i < d[0] * 8 + 8; i++)
                    page.AddRange(i < EventRecords.Count ? EventRecords[i] : new byte[16]);
                return page;
            };

            if (zendavo)
            {
                Commands[216] = d => Setting(d, ref LoopSaturationLow);
                Commands[217] = d => Setting(d, ref LoopSaturationHigh);
                Commands[218] = d => { if (d[0] == 1) AlarmCode = d[1]; return new List<byte> { d[0], AlarmCode }; };
                Commands[219] = d => Setting(d, ref LoopErrorLow);
                Commands[220] = d => Setting(d, ref LoopErrorHigh);
            }
        }

        private List<byte> KvdReply(List<byte> sensorNumber)
        {
            int sensor = sensorNumber.Count > 0 && sensorNumber[0] == 2 ? 1 : 0;
            return Concat(sensorNumber, new[] { CalcType[sensor] }, Kvd[sensor].SelectMany(v => BitConverter.GetBytes(v).Reverse()));
        }

        private static List<byte> Setting(List<byte> d, ref float value)
        {
            if (d[0] == 1) value = GetFloat(d, 1);
            return Concat(new[] { d[0] }, Float(value));
        }

        private static byte[] UInt16(ushort v) => new[] { (byte)(v >> 8), (byte)v };
    }
}
