/*
 * Maps enum values to and from their Description attribute text by reflection, and declares the
 * command, error and device identifier enums that this lookup reads. Values without a Description
 * fall back to their member names in both directions.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Modbus
{
    public static class Enums
    {
        /// <summary>
        /// Extension method: finds the enum field named like the value and returns its Description,
        /// else the name; an undefined value such as (ModbusError)7 has no matching field, so its
        /// number "7" is returned.
        /// </summary>
        public static string GetDescription(this Enum e)
        {
            return (e.GetType()
                      .GetTypeInfo()
                      .GetMember(e.ToString())
                      .FirstOrDefault(member => member.MemberType == MemberTypes.Field)
                      ?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                      .SingleOrDefault() as DescriptionAttribute)?.Description ?? e.ToString();
        }

        public static T GetValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            // T is only checked at run time; a non-enum type throws InvalidOperationException.
            if (!type.IsEnum) throw new InvalidOperationException();
            foreach (var field in type.GetFields())
                if (Attribute.GetCustomAttribute(field,
                    typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    // A field with a Description matches only by that text: asking ModbusError for
                    // "ME_ACKNOWLEDGE" fails, since its description is "ACKNOWLEDGE". Fields are
                    // tried in declaration order, so the first equal text wins.
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            // Comparison is exact and case-sensitive; no match throws ArgumentException.
            throw new ArgumentException("Not found.", nameof(description));
        }

        /// <summary>
        /// Byte values follow Modbus function codes, e.g. 0x03 read holding registers, 0x06 write
        /// single register, 0x10 write multiple registers.
        /// </summary>
        public enum ModbusCommandName : byte
        {
            [Description("Считать значение регистра(-ов)")] M_С_NAME_C3 = 0x03,
            [Description("Записать значение регистра")] M_С_NAME_C6 = 0x06,
            [Description("Записать значение регистров")] M_С_NAME_C16 = 0x10,
            [Description("Прочитать идентификацию устройства")] M_С_NAME_C17 = 0x11,
            [Description("Служебная команда 66")] M_С_NAME_C66 = 0x42,
            [Description("Служебная команда 67")] M_С_NAME_C67 = 0x43,
        }

        /// <summary>
        /// Numbers are Modbus exception codes; 7 and 9 have no member, so GetDescription returns
        /// them as digits.
        /// </summary>
        public enum ModbusError : byte
        {
            //Error codes
            [Description("Неверная ф-ция")] ME_ILLEGAL_FUNCTION = 1,
            [Description("Неверный адрес запроса")] ME_ILLEGAL_DATA_ADDRESS = 2,
            [Description("Неверное значение регистра")] ME_ILLEGAL_DATA_VALUE = 3,
            [Description("SERVER_DEVICE_FAILURE")] ME_SERVER_DEVICE_FAILURE = 4,
            [Description("ACKNOWLEDGE")] ME_ACKNOWLEDGE = 5,
            [Description("Устройство занято")] ME_SERVER_DEVICE_BUSY = 6,
            [Description("Ошибка четности")] ME_MEMORY_PARITY_ERROR = 8,
            [Description("GATEWAY_PATH_UNAVAILIBLE ")] ME_GATEWAY_PATH_UNAVAILIBLE = 10,
            [Description("GATEWAY_TARGET_DEVICE_FAILED_TO_RESPOND")] ME_GATEWAY_TARGET_DEVICE_FAILED_TO_RESPOND = 11,
            [Description("Доступ только на чтение")] ME_READ_ONLY_ERROR = 12,
            [Description("Доступ только заводом ищготовителем")] ME_ACCESS_DENIED = 13,
        }

        public enum ModbusDeviceID : uint
        {
            [Description("LoRa корпус Т, Ти")] M_ID_LORA_T_TI = 0xA460B2E3,

            [Description("ИД-F")] M_ID_ID_F = 0xE811EAE2,

            [Description("БС LoRa корпус Д")] M_ID_LORA_GATEWAY_D = 0x6AE15678,

            [Description("Калибратор ИД-S, Qмк")] M_ID_CALIBRATOR_S_QMK = 0x9B69D911,

            [Description("Модем ПИ-002М USB-LoRa")] M_PI002_USB_LORA_MODEM = 0xC87EF946,

            [Description("ПИ-001 RS485")] M_ID_ZENDAVO_TT106M = 0xFFFFFFFF
        }
    }
}
