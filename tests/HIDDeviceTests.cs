/*
 * Checks three pieces of the HIDDevice library without hardware: how CalibrationADC resizes its
 * point list, the twelve-byte layout that Calibrate returns, and how Parameters cuts and
 * upper-cases the radio identifiers.
 */
using System;
using System.Linq;
using HIDDevice;
using HIDDevice.Params;
using Xunit;

namespace Tests
{
    public class HIDDeviceTests
    {
        /// <summary>
        /// Sets both radio ids through its constructor, so the test can build a Parameters object
        /// with given ids.
        /// </summary>
        private class RadioParameters : Parameters
        {
            public RadioParameters(string eui64, string pid)
            {
                RadioEUI64 = eui64;
                RadioPID = pid;
            }
        }

        [Fact]
        public void CalibrationADC_CountTrimsFromTheEndOrPadsWithZeroPairs()
        {
            var calibration = new CalibrationADC(3, new float[] { 1, 2, 3 }, new float[] { 10, 20, 30 });

            calibration.Count = 2;
            Assert.Equal(new[] { 1f, 2f }, calibration.Data.Select(p => p.X));

            // The third pair (3, 30) was dropped when Count went to 2. Growing to 4 therefore
            // gives two (0, 0) pairs and does not restore it.
            calibration.Count = 4;
            Assert.Equal(new[] { 10f, 20f, 0f, 0f }, calibration.Data.Select(p => p.Y));
        }

        [Fact]
        public void CalibrationADC_CalibrateGivesThreeFloatCoefficientsLowestFirst()
        {
            var calibration = new CalibrationADC(0, new float[0], new float[0]);
            // With no points, Calibrate still gives three coefficients, all zero bytes.
            Assert.Equal(new byte[12], calibration.Calibrate());

            foreach (var x in new float[] { 100, 200, 300, 400, 500 })
                calibration.AddPoint(x, 2 + 3 * x + 0.5f * x * x);

            // The y values reach about 125 000, where a float holds only a few decimals. That is
            // why the constant is checked to 1 decimal and the squared term to 5.
            var bytes = calibration.Calibrate();
            Assert.Equal(12, bytes.Length);
            Assert.Equal(2f, BitConverter.ToSingle(bytes, 0), 1);
            Assert.Equal(3f, BitConverter.ToSingle(bytes, 4), 3);
            Assert.Equal(0.5f, BitConverter.ToSingle(bytes, 8), 5);
        }

        [Fact]
        public void Parameters_RadioIdsKeepTheirLengthInUpperCase()
        {
            // "00124b0001a2b3c4ff" has 18 characters and keeps its first 16; the 5-character PID
            // keeps 4. Both come back upper-cased.
            var parameters = new RadioParameters("00124b0001a2b3c4ff", "1a2b9");

            Assert.Equal("00124B0001A2B3C4", parameters.RadioEUI64);
            Assert.Equal("1A2B", parameters.RadioPID);
        }
    }
}
