/*
 * Stand-in for the ZENDAVO temperature transmitters' own HART commands, on top of the transmitter
 * stand-in in its ZENDAVO mode. Linearisation: TT106H keeps one table (138 is [flag, count],
 * 139 is [flag, point 1.., measured, target]); TT306H keeps one table per sensor (234 is
 * [flag, sensor, count], 235 is [flag, sensor, point 1.., target, measured]). Flag 1 writes, 0
 * reads; the reply is the request layout with the stored values. TT306H also has the current
 * reversal (139 reads, 140 writes [1, reversed]; the reply is [reversed]).
 */
using System.Collections.Generic;
using System.Linq;

namespace Devices
{
    public class HartZendavoSlave : HartSpecialSlave
    {
        /// <summary>Tables per sensor: point number (from 1) -> (measured, target).</summary>
        public Dictionary<int, float[]>[] Revise = { new Dictionary<int, float[]>(), new Dictionary<int, float[]>() };
        public byte[] ReviseCount = new byte[2];
        public bool CurrentReversed;

        public HartZendavoSlave(bool tt306) : base(zendavo: true)
        {
            if (!tt306)
            {
                Commands[138] = d => { if (d[0] == 1) ReviseCount[0] = d[1]; return new List<byte> { d[0], ReviseCount[0] }; };
                Commands[139] = d =>
                {
                    if (d[0] == 1) Revise[0][d[1]] = new[] { GetFloat(d, 2), GetFloat(d, 6) };
                    var p = Point(0, d[1]);
                    return Concat(d.Take(2), Float(p[0]), Float(p[1]));
                };
                return;
            }
            Commands[234] = d => { if (d[0] == 1) ReviseCount[d[1]] = d[2]; return new List<byte> { d[0], d[1], ReviseCount[d[1]] }; };
            Commands[235] = d =>
            {
                if (d[0] == 1) Revise[d[1]][d[2]] = new[] { GetFloat(d, 7), GetFloat(d, 3) };
                var p = Point(d[1], d[2]);
                return Concat(d.Take(3), Float(p[1]), Float(p[0]));
            };
            Commands[139] = d => new List<byte> { (byte)(CurrentReversed ? 1 : 0) };
            Commands[140] = d => { CurrentReversed = d[1] == 1; return Commands[139](d); };
        }

        private float[] Point(int sensor, int number) => Revise[sensor].TryGetValue(number, out var p) ? p : new float[2];
    }
}
