/*
 * Converts between byte arrays and numbers for a big-endian wire format. Readers copy a
 * fixed-width slice starting at index into a scratch buffer. Unless a reader is named NonReverse,
 * it reverses that slice before BitConverter reads it, so on a little-endian host the first byte
 * is the most significant. The Set methods do the same in the other direction, turning host-order
 * bytes from BitConverter.GetBytes into most-significant-first output. NonReverse readers keep
 * host byte order, and a slice that runs past the end of buf makes Array.Copy throw.
 */
using System;
using System.Linq;
using System.Text;

namespace Hart
{
    public static class Converter
    {
        public static byte[] Swap(byte[] buf)
        {
            // Returns a new reversed array and leaves buf untouched, which is why callers assign
            // the result back.
            return buf.Reverse().ToArray();
        }

        /// <summary>
        /// Чтение 4 байтового флоата
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static float GetFloat(byte[] buf, int index)
        {
            var buffer = new byte[4];
            Array.Copy(buf, index, buffer, 0, 4);
            buffer = Swap(buffer);
            return BitConverter.ToSingle(buffer, 0);
        }

        /// <summary>
        /// Reads two bytes at index, most significant first on a little-endian host, e.g. 0x01 0x02
        /// gives 258.
        /// </summary>
        public static UInt16 GetUint16(byte[] buf, int index)
        {
            var buffer = new byte[2];
            Array.Copy(buf, index, buffer, 0, 2);
            buffer = Swap(buffer);
            return BitConverter.ToUInt16(buffer, 0);
        }

        /// <summary>
        /// Same slice as GetUint16 but read in host order, so 0x01 0x02 gives 513 on a
        /// little-endian host.
        /// </summary>
        public static UInt16 GetUint16NonReverse(byte[] buf, int index)
        {
            var buffer = new byte[2];
            Array.Copy(buf, index, buffer, 0, 2);

            return BitConverter.ToUInt16(buffer, 0);
        }

        public static UInt32 GetUint32(byte[] buf, int index)
        {
            var buffer = new byte[4];
            Array.Copy(buf, index, buffer, 0, 4);
            buffer = Swap(buffer);
            return BitConverter.ToUInt32(buffer, 0);
        }

        public static UInt32 GetUint24(byte[] buf, int index)
        {
            var buffer = new byte[4];
            // Byte 0 stays zero and the three input bytes go to positions 1 to 3, so after
            // reversal the zero is the high byte: input 0x01 0x02 0x03 reads as 0x010203 (66051).
            buffer[0] = 0;
            Array.Copy(buf, index, buffer, 1, 3);
            buffer = Swap(buffer);
            return BitConverter.ToUInt32(buffer, 0);
        }

        public static UInt32 GetUint32NonReverse(byte[] buf, int index)
        {
            var buffer = new byte[4];
            Array.Copy(buf, index, buffer, 0, 4);

            return BitConverter.ToUInt32(buffer, 0);
        }

        public static double GetDouble(byte[] buf, int index)
        {
            var buffer = new byte[8];
            Array.Copy(buf, index, buffer, 0, 8);
            buffer = Swap(buffer);
            return BitConverter.ToDouble(buffer, 0);
        }

        

        public static float GetFloatNonReverse(byte[] buf, int index)
        {
            var buffer = new byte[4];
            Array.Copy(buf, index, buffer, 0, 4);
            return BitConverter.ToSingle(buffer, 0);
        }

        /// <summary>
        /// Упаковать 4 байтову флоат через буфер
        /// </summary>
        /// <param name="value"></param>
        public static void SetFloat(float value, byte[] buffer, int index)
        {
            // index is a local copy, so the caller's index does not advance; four bytes land at
            // index to index+3, and buffer must have room for them.
            var buf = Swap(BitConverter.GetBytes(value));

            foreach (var b in buf)
                buffer[index++] = b;
        }

        /// <summary>
        /// Упаковать 4 байтовый флоат
        /// </summary>
        /// <param name="value"></param>
        public static byte[] SetFloat(float value)
        {
            var buf = BitConverter.GetBytes(value);
            Array.Reverse(buf);
            return buf;
        }

		/// <summary>
		/// Four bytes, most significant first on a little-endian host, e.g. 1 becomes 00 00 00 01.
		/// </summary>
		public static byte[] SetInt(int value)
		{
			var buf = BitConverter.GetBytes(value);
			Array.Reverse(buf);
			return buf;
		}

		public static byte[] SetUInt16(ushort value)
        {
            var buf = BitConverter.GetBytes(value);
            Array.Reverse(buf);
            return buf;
        }

        public static byte[] SetInt16(short value)
        {
            var buf = BitConverter.GetBytes(value);
            Array.Reverse(buf);
            return buf;
        }

        public static byte[] SetUInt24(int value)
        {
            // Takes the three low bytes of the host-order value and reverses them, so on a
            // little-endian host 0x010203 becomes 0x01 0x02 0x03 and any top byte is dropped.
            var t = BitConverter.GetBytes(value);
            var buf = new byte[3];
            Array.Copy(t, buf, 3);
			Array.Reverse(buf);
            return buf;
        }

        public static byte[] SetUInt(uint value)
        {
	        var buf = BitConverter.GetBytes(value);
	        Array.Reverse(buf);
	        return buf;
        }

	    public static byte[] SetDouble(Double value)
	    {
		    var buf = BitConverter.GetBytes(value);
		    Array.Reverse(buf);
		    return buf;
	    }
    }
}
