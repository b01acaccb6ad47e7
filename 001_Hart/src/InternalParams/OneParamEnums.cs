/*
 * Holds the enum that lists the value types a single parameter can have. The values are
 * byte-backed and numbered 0 to 8 in declaration order, from INT_8 to DOUBLE, and each carries a
 * Description attribute for display.
 */
namespace Hart.InternalParams
{
    using System.ComponentModel;

    /// <summary>
    /// Перечисления для класса OneParam. 
    /// </summary>
    public static class OneParamEnums
    {
        /// <summary>
        /// The byte backing means the value can be stored or sent as a single byte. Reordering
        /// members changes their numbers.
        /// </summary>
        public enum Type : byte
        {
            [Description("Знаковое целое")]
            INT_8,
            /// <summary>
            /// Беззнаковое целое
            /// </summary>
            [Description("Беззнаковое целое")]
            UINT_8,
            [Description("Знаковое целое")]
            INT_16,
            /// <summary>
            /// Беззнаковое целое
            /// </summary>
            [Description("Беззнаковое целое")]
            UINT_16,
            [Description("Знаковое целое")]
            INT_32,
            /// <summary>
            /// Беззнаковое целое
            /// </summary>
            [Description("Беззнаковое целое")]
            UINT_32,
            [Description("Число с плавающей точкой")]
            FLOAT,
            [Description("Беззнаковое целое")]
            POLY,
            [Description("Число с плавающей точкой двойной точности")]
            DOUBLE,
        }
    }
}
