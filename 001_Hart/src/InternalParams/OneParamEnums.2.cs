/*
 * Names the data types an internal parameter can have, each stored as one byte from 0x00 to 0x08,
 * with display text attached through Description attributes.
 */
using System.ComponentModel;

namespace Hart.InternalParams
{
    public static class OneParamEnums
    {
        /// <summary>
        /// Byte backing lets a raw type byte be cast straight to a member. Values above 0x08 still
        /// cast but match no name.
        /// </summary>
        public enum Type :byte
        {
            [Description("Беззнаковое целое")] 
            INT_8 = 0x00,
            [Description("Беззнаковое целое")] 
            UINT_8 = 0x01,
            [Description("Беззнаковое целое")] 
            INT_16 = 0x02,
            [Description("Беззнаковое целое")] 
            UINT_16 = 0x03,
            [Description("Беззнаковое целое")] 
            INT_32 = 0x04,
            [Description("Беззнаковое целое")] 
            UINT_32 = 0x05,
            [Description("Беззнаковое целое")] 
            FLOAT = 0x06,
            [Description("Беззнаковое целое")] 
            POLY = 0x07,
            [Description("Беззнаковое целое")] 
            DOUBLE = 0x08,
        }
    }
}
