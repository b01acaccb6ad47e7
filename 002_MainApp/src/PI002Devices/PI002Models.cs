using System;
using HIDDevice.Params;

namespace MainApp.PI002Devices
{
    /// <summary>
    /// Выбор класса прибора по типу, который сообщил ответ HID000.
    /// </summary>
    public static class PI002Models
    {
        /// <summary>
        /// A module reporting PI002_2 (/2М) is served by the class whose ClassPi002Type is PI002_1.
        /// </summary>
        public static bool IsModel(Type type, Enums.PI002Type pi002Type)
        {
            return (byte)type.GetField("ClassPi002Type").GetValue(null) ==
                   (byte)((pi002Type == Enums.PI002Type.PI002_2) ? Enums.PI002Type.PI002_1 : pi002Type);
        }
    }
}
