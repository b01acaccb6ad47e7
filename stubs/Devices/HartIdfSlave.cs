/*
 * Stand-in for the ИД-F pressure transmitters' own HART commands, on top of the transmitter
 * stand-in: forced PV range (224, the range is taken as sent, with no check against the sensor
 * limits), user trim resistors (246 reads [type], 247 writes [type, active]; the reply is
 * [type, active]), scaling (232 reads; 233 writes min, max as floats and the scaling type; the
 * reply is the same three values) and density correction (234 reads, 235 writes one float).
 * A write stores its request and answers like the matching read.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devices
{
    public class HartIdfSlave : HartSpecialSlave
    {
        public bool[] TrimActive = new bool[2];
        public float ScalingMin, ScalingMax = 100f, DensityCorrection = 1f;
        public byte ScalingType = 1;

        public HartIdfSlave()
        {
            Commands[224] = d => { LowerRange = GetFloat(d, 0); UpperRange = GetFloat(d, 4); return Concat(Float(LowerRange), Float(UpperRange)); };
            Commands[246] = d => new List<byte> { d[0], (byte)(TrimActive[d[0]] ? 1 : 0) };
            Commands[247] = d => { TrimActive[d[0]] = d[1] == 1; return Commands[246](d); };
            Commands[232] = d => Concat(Float(ScalingMin), Float(ScalingMax), new[] { ScalingType });
            Commands[233] = d => { ScalingMin = GetFloat(d, 0); ScalingMax = GetFloat(d, 4); ScalingType = d[8]; return Commands[232](d); };
            Commands[234] = d => Float(DensityCorrection).ToList();
            Commands[235] = d => { DensityCorrection = GetFloat(d, 0); return Commands[234](d); };
        }
    }
}
