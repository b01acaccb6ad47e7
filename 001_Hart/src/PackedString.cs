/*
 * Converts text to and from a packed form in which each character is a 6-bit index into a 64-entry
 * alphabet, four characters to three bytes. The string constructor prepares input for ToPacked and
 * the byte constructor prepares input for ToString; each method reads only the array its matching
 * constructor fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Hart
{
    public class PackedString
    {
        /// <summary>
        /// Holds uppercase ASCII whose length is a multiple of four and whose every byte is in the
        /// alphabet. Each alphabet entry sits at the index equal to its own code &amp; 0x3F ('@'
        /// 0x40 gives 0, ' ' 0x20 gives 32), so ToPacked can use the low six bits directly.
        /// </summary>
        private byte[] ascii;
        private byte[] packedAscii;

        //ISA table.
        private readonly byte[] alphabet = { (byte)'@', (byte)'A', (byte)'B', (byte)'C', (byte)'D', (byte)'E', (byte)'F',
                                    (byte)'G', (byte)'H', (byte)'I', (byte)'J', (byte)'K', (byte)'L', (byte)'M',
                                    (byte)'N', (byte)'O', (byte)'P', (byte)'Q', (byte)'R', (byte)'S', (byte)'T',
                                    (byte)'U', (byte)'V', (byte)'W', (byte)'X', (byte)'Y', (byte)'Z', (byte)'[',
                                    (byte)'\\', (byte)']', (byte)'^', (byte)'_', (byte)' ', (byte)'!', (byte)'"',
                                    (byte)'#', (byte)'$', (byte)'%', (byte)'&', (byte)'\'', (byte)'(', (byte)')',
                                    (byte)'*', (byte)'+', (byte)',', (byte)'-', (byte)'.', (byte)'/', (byte)'0',
                                    (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7',
                                    (byte)'8', (byte)'9', (byte)':', (byte)';', (byte)'<', (byte)'=', (byte)'>',
                                    (byte)'?'};

        public PackedString(string msg)
        {
            int strLen = msg.Length;

            // Rounds up to whole groups of four, e.g. "abcde" (5) becomes length 8 and, padded on
            // the left, "   ABCDE".
            while (strLen % 4 != 0)
            {
                strLen++;
            }

            StringBuilder builder = new StringBuilder(msg.ToUpper().PadLeft(strLen, ' '));
            for (int i = 0; i < builder.Length; i++)
            {
                //If this char isn't from spec, space it out.
                if (builder[i] > 0x7F || !alphabet.Contains((byte)builder[i]))
                {
                    builder[i] = ' ';
                }
            }

            ascii = Encoding.ASCII.GetBytes(builder.ToString());
        }

        public PackedString(byte[] data)
        {
            int length = data.Length;

            while (length % 3 != 0)
            {
                length++;
            }

            packedAscii = new byte[length];

            // Bytes beyond the end of data keep the filler value 63 after the copy below.
            for (int i = 0; i < packedAscii.Length; i++)
            {
                packedAscii[i] = 63;
            }

            Array.Copy(data, packedAscii, data.Length);
        }

        public byte[] ToPacked()
        {
            List<byte> packed = new List<byte>();

            for (int i = 0; i < ascii.Length; i += 4)
            {
                // Four 6-bit codes form one 24-bit value, e.g. "ABCD" gives
                // (1<<18)+(2<<12)+(3<<6)+4 = 0x0420C4. On a little-endian machine seg[0] is the
                // lowest byte, so the adds below emit 04 20 C4, most significant first.
                byte[] seg = BitConverter.GetBytes((((ascii[i] & 0x3F) << 18) + ((ascii[i + 1] & 0x3F) << 12) + ((ascii[i + 2] & 0x3F) << 6) + (ascii[i + 3] & 0x3F)));

                packed.Add(seg[2]);
                packed.Add(seg[1]);
                packed.Add(seg[0]);
            }

            return packed.ToArray();
        }

        public override string ToString()
        {
            string msg = "";

            for (int i = 0; i < packedAscii.Length; i += 3)
            {
                // Reverses ToPacked: three bytes rebuild the 24-bit value and each 6-bit slice
                // indexes the alphabet, so 04 20 C4 decodes to "ABCD". The value is below 2^24, so
                // seg >> 18 never exceeds 63.
                int seg = (packedAscii[i] << 16) + (packedAscii[i + 1] << 8) + packedAscii[i + 2];

                byte[] piece = new byte[4]
                {
                    alphabet[((byte)(seg >> 18))],
                    alphabet[((byte)((seg >> 12) & 0x3F))],
                    alphabet[((byte)((seg >> 6) & 0x3F))],
                    alphabet[((byte)(seg & 0x3F))],
                };

                msg += System.Text.Encoding.ASCII.GetString(piece);
            }

            return msg;
        }
    }
}
