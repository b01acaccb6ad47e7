/*
 * Stand-in for the two-sensor temperature transmitter's own HART commands, on top of the
 * transmitter stand-in: its device variables 0-3 (sensor 1, sensor 2, math function, cold junction)
 * read by code (9; 246-249 are the variables mapped to PV-QV, 244 percent of range, 245 loop
 * current), mapped to PV-QV (50/51) and given units (53); sensor information (238/239) and
 * settings (240/241) per sensor number,
 * cold-junction settings (242/243), the math function of the two sensors (244/245), drift settings
 * and diagnostic per sensor (64768, 64770), operating time (64771) and event-log reset (64773);
 * the numbers above 255 come by command 31. Replies are computed from the state below; a write
 * stores its request and answers like the matching read, and a sensor number comes back first.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devices
{
    public class HartTwoSensorSlave : HartSpecialSlave
    {
        public class Sensor
        {
            public byte Type, Scheme, CalcType;
            public float CableResistance;
            public uint Min, Max, Span, Uid;
            public byte DriftMode, DriftAlarmRule, DriftStatus;
            public float DriftSetPoint;
        }

        public Sensor[] Sensors = { new Sensor(), new Sensor() };
        public float[] Variables = { 21.5f, 22.5f, 22f, 24f };
        public byte[] Units = { 32, 32, 32, 32 };
        public byte[] Mapping = { 0, 1, 2, 3 };
        public byte CJMode;
        public float CJFixedValue;
        public uint OperatingTime;

        public HartTwoSensorSlave()
        {
            Commands[9] = d => Concat(new byte[] { 0 }, d.SelectMany(Slot), new byte[4]);
            Commands[50] = d => Mapping.ToList();
            Commands[51] = d => { Mapping = d.Take(4).ToArray(); return Commands[50](d); };
            Commands[53] = d => { Units[d[0]] = d[1]; return d.Take(2).ToList(); };
            Commands[238] = d =>
            {
                var s = Sensors[d[0]];
                s.Min = GetUInt(d, 1); s.Max = GetUInt(d, 5); s.Span = GetUInt(d, 9); s.Uid = GetUInt(d, 13);
                return Commands[239](d);
            };
            Commands[239] = d => { var s = Sensors[d[0]]; return Concat(new[] { d[0] }, UInt32(s.Min), UInt32(s.Max), UInt32(s.Span), UInt32(s.Uid)); };
            Commands[240] = d =>
            {
                var s = Sensors[d[0]];
                s.Type = d[1]; s.Scheme = d[2]; s.CalcType = d[3]; s.CableResistance = GetFloat(d, 4);
                return Commands[241](d);
            };
            Commands[241] = d => { var s = Sensors[d[0]]; return Concat(new[] { d[0], s.Type, s.Scheme, s.CalcType }, Float(s.CableResistance)); };
            Commands[242] = d => { CJMode = d[0]; CJFixedValue = GetFloat(d, 1); return Commands[243](d); };
            Commands[243] = d => Concat(new[] { CJMode }, Float(CJFixedValue));
            Commands[244] = d => new List<byte> { MathType };
            Commands[245] = d => { MathType = d[0]; return Commands[244](d); };
            Commands[64768] = d => { var s = Sensors[d[0]]; return Concat(new[] { d[0], s.DriftMode, s.DriftAlarmRule }, Float(s.DriftSetPoint)); };
            Commands[64770] = d => new List<byte> { d[0], Sensors[d[0]].DriftStatus };
            Commands[64771] = d => UInt32(OperatingTime).ToList();
            Commands[64773] = d => { EventRecords.Clear(); return new List<byte>(); };
        }

        /// <summary>Code, classification (temperature), units, value, status of one device variable.</summary>
        private List<byte> Slot(byte code)
        {
            int variable = code >= 246 ? Mapping[code - 246] : code;
            if (code == 244 || code == 245)
                return Concat(new byte[] { code, 0, (byte)(code == 244 ? 57 : 39) }, Float(code == 244 ? Percent : Current), new byte[] { 0xC0 });
            return Concat(new byte[] { code, 64, Units[variable] }, Float(Variables[variable]), new byte[] { 0xC0 });
        }

        private static byte[] UInt32(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }
}
