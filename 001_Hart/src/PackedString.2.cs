/*
 * Packs text four characters into three bytes at six bits per character, and unpacks such bytes
 * back into text. The string constructor prepares the ASCII bytes that ToPacked reads, and the
 * byte constructor prepares the packed bytes that ToString reads. Each object holds only the
 * buffer its own constructor filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Hart
{
    public class PackedString
    {
        byte[] ascii = null;
        byte[] packedAscii = null;

        /// <summary>
        /// Membership set for the string filter and lookup table that ToString indexes with each
        /// 6-bit value; it has 64 entries, so every 6-bit index is in range.
        /// </summary>
        readonly byte[] alphabet =
        {
            64, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90,
            91, 92,
            93, 94, 95, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55,
            56, 57, 58, 59,
            60, 61, 62, 63
        };

        public PackedString(string msg)
        {
            int len = msg.Length;
            // Length is rounded up to a multiple of four and the text is padded on the left with
            // spaces, e.g. 6 characters become 8 with two leading spaces.
            while (len%4 != 0)
                len++;
            var message = new StringBuilder(msg.ToUpper().PadLeft(len, ' '));

            //  фильтруем от неалфавитных символов
            for (int i = 0; i < message.Length; i++)
            {
                // The > 0x7F test comes first because casting a wider char to byte drops its high
                // bits and could land on a value in alphabet.
                if (message[i] > 0x7F || !alphabet.Contains((byte) message[i]))
                {
                    message[i] = ' ';
                }
				
            }
            ascii = Encoding.ASCII.GetBytes(message.ToString());
        }

        public PackedString(byte[] data)
        {
            int len = data.Length;
            // Length is rounded up to a multiple of three and the tail is filled with 63, so
            // ToString always reads whole three-byte groups.
            while (len%3 != 0)
                len++;
            packedAscii = new byte[len];
            for (int i = 0; i < packedAscii.Length; i++)
            {
                packedAscii[i] = 63;
            }

            Array.Copy(data, packedAscii, data.Length);
        }

        public byte[] ToPacked()
        {
            var res = new List<byte>();
            for (int i = 0; i < ascii.Length; i += 4)
            {
                // 4 байта в 3
                var x = BitConverter.GetBytes(((ascii[i + 0] & 0x3F) << 18) + ((ascii[i + 1] & 0x3F) << 12) +
                                              ((ascii[i + 2] & 0x3F) << 6) + ((ascii[i + 3] & 0x3F)));
                res.Add(x[2]);
                res.Add(x[1]);
                res.Add(x[0]);
            }
            return res.ToArray();
        }

        public override string ToString()
        {
            var res = "";           
            for (int i = 0; i < packedAscii.Length; i += 3)
            {
                var code = (packedAscii[i + 0] << 16) + (packedAscii[i + 1] << 8) + (packedAscii[i + 2]);
                var buf = new byte[4];

                // code fits in 24 bits, so shifting by 18 already leaves a value below 64 and
                // needs no mask.
                buf[0] = alphabet[(byte)( code >> 18 )];
                buf[1] = alphabet[ (byte) ((code >> 12) & 0x3F) ];
                buf[2] = alphabet[ (byte) ((code >> 6) & 0x3F) ];
                buf[3] = alphabet[ (byte) ((code >> 0) & 0x3F) ];

                res += Encoding.ASCII.GetString(buf);
            }
            return res;
        }
    }
}
