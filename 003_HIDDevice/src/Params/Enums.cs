/*
 * Defines the enumerations for device model, sensor type, sensor variant, status and error bit
 * masks, command codes and command results. Each member can carry a DescriptionAttribute display
 * text. GetDescription turns a member into that text, falling back to the member name.
 * GetValueFromDescription does the reverse by scanning the enum's fields for a matching text or,
 * for members without a description, a matching name. Both helpers work only by reflection over
 * the attributes declared here and share no state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace HIDDevice.Params
{
    static public class Enums
    {
        /// <summary>
        /// Backed by sbyte so that UNKNOWN can be -1, with the known models taking 0 through 5.
        /// UNKNOWN and END share one description, so GetValueFromDescription with that text returns
        /// whichever of the two fields reflection yields first.
        /// </summary>
        public enum PI002Type : sbyte
        {
            [Description("Неизвестное устройство")] UNKNOWN = -1,
            [Description("ПИ-002/1М")] PI002_1 = 0,
            [Description("ПИ-002/2М")] PI002_2 = 1,
            [Description("ПИ-002/3М")] PI002_3 = 2,
            [Description("ПИ-002/4М")] PI002_4 = 3,
            [Description("ПИ-002/11 ZigBee")] PI002_11Z = 4,
            [Description("ПИ-002/11 868МГц")] PI002_11R = 5,
            [Description("Неизвестное устройство")] END = 6
        }
        /// <summary>
        /// Values are implicit and follow declaration order, running from PI002_1 = 0 to XKE = 18,
        /// then G_305 = 19, up to PV_TYPE_50_4280_UKV7 = 36. Inserting or reordering a member
        /// shifts the number of every later one.
        /// </summary>
        public enum PVType : byte
        {
            [Description("Компенсация ХС")] PI002_1,
            [Description("50М")] M50,
            [Description("100М")] M100,
            [Description("50П")] P50,
            [Description("100П")] P100,
            [Description("500П")] P500,
            [Description("1000П")] P1000,
            [Description("Pt50")] Pt50,
            [Description("Pt100")] Pt100,
            [Description("Pt500")] Pt500,
            [Description("Pt1000")] Pt1000,
            [Description("ТП ХК (L)")] XKL,
            [Description("ТП GК (J)")] GKJ,
            [Description("ТП HH (N)")] HHN,
            [Description("ТП ХA (K)")] XAK,
            [Description("ТП PP (S)")] PPS,
            [Description("ТП PP (R)")] PPR,
            [Description("ТП MК (T)")] MKT,
            [Description("ТП ХК (E)")] XKE,
            // Sensor types listed by PI002_3 (PVTypeList); no description, so the name is shown.
            G_305, G_100Pt, G_100M, Cu_50, Cu_100, P_306, P_350Pt, P_350M, SP, RvGv,
            // Sensor types listed by PI002_4 (PVTypeList).
            PV_TYPE_10K_UKV1, PV_TYPE_100_UKV1, PV_TYPE_10K_950_950_6000_UKV7, PV_TYPE_10K_950_950_6065_UKV7,
            PV_TYPE_10K_930_1000_6170_UKV7, PV_TYPE_10K_920_1000_6280_UKV7, PV_TYPE_10K_900_1000_6280_UKV7,
            PV_TYPE_50_4280_UKV7
        }
        public enum SensorType : byte
        {
            [Description("Базовый")] DEFAULT,
            [Description("С давлением")] WITH_PRESSURE
        }
        
        /// <summary>
        /// Each condition has one bit, and OK means no bits are set. The type has no
        /// FlagsAttribute, so a combined value such as 0b00000110 gives "6" from ToString, and
        /// GetDescription then returns "6".
        /// </summary>
        public enum DeviceStatusFlags : byte
        {
            [Description("OK")] OK = 0b00000000,
            [Description("Not OK")] OK2 = 0b00000001,
            [Description("ЧЭ измерения влажности в насыщении")] HumiditySaturated = 0b00000010,
            [Description("ЧЭ измерения температуры в насыщении")] TemperatureSaturated = 0b00000100,
            [Description("ЧЭ измерения давления в насыщении")] PressureSaturated = 0b00001000,
            [Description("Защита от записи")] WriteProtect = 0b00010000,
            [Description("Радиосвязь неустановлена")] RadioNotConnected = 0b00100000,
            [Description("Устройство заряжается")] IsCharging = 0b01000000,
            [Description("Устройство неисправно, см. статусы ошибок")] Malfuunction = 0b10000000
        }

        /// <summary>
        /// Sixteen single-bit masks, 1 &lt;&lt; 0 through 1 &lt;&lt; 15, fill the ushort exactly,
        /// with CRC = 32768 as the top bit. As with the status byte, a combination of bits has no
        /// description of its own.
        /// </summary>
        public enum ErrorStatusFlags : ushort
        {
            [Description("OK")] OK = 0,
            [Description("Сенсор не подключен")] OK2 = 1 << 0,
            [Description("Короткое замыкание в сенсоре")] SensorSC = 1 << 1,
            [Description("Ошибка в конфигурации сенсора")] SensorConfig = 1 << 2,
            [Description("Ошибка в калибровочных даннных сенсора")] SensorCalibration = 1 << 3,
            [Description("Ошибка сенсора влажности и температуры")] SensorHumidityTemperature = 1 << 4,
            [Description("Ошибка сенсора давления")] SensorPressure = 1 << 5,
            [Description("Первичный преобразователь замкнут")] PV_SC = 1 << 6,
            [Description("Первичный преобразователь в обрыве")] PV_OB = 1 << 7,
            [Description("Вторичный преобразовател замкнут")] SV_SC = 1 << 8,
            [Description("Вторичный преобразователь в обрыве")] SV_OB = 1 << 9,
            [Description("Ошибка часов реального времени")] Undefined = 1 << 10,
            [Description("Ошибка радиомодуля")] Radio = 1 << 11,
            [Description("Ошибка встроееного архива измерений")] Archive = 1 << 12,
            [Description("Ошибка аккумулятора")] Accum = 1 << 13,
            [Description("Ошибка АЦП")] ADC = 1 << 14,
            [Description("Ошибка контрольной суммы ПО")] CRC = 1 << 15
        }

        /// <summary>
        /// Members number from 0, so HID013_SET_FIXED_SENSOR is 13 and COMMAND_END is 14.
        /// COMMAND_END has no description, so GetDescription returns its name.
        /// </summary>
        public enum PI002_Commands
        {
            [Description("Получить информацию об устройстве")] HID000_GET_DEVICE_INFO,
            [Description("Получить статус устройства")] HID001_GET_DEVICE_STATUS,
            [Description("Получить информацию об ошибках")] HID002_GET_ERROR_STATUS,
            [Description("Получить информацию о сенсоре")] HID003_GET_SENSOR_INFO,
            [Description("Записать пароль доступа")] HID004_WRITE_ACCES_PASSWORD,
            [Description("Прочитать/Изменить переменную")] HID005_VARIABLE,
            [Description("Запросить время устройства")] HID006_READ_TIME,
            [Description("Записать данные времени в устройство")] HID007_WRITE_TIME,
            [Description("Прочитать блок архива")] HID008_READ_ARCHIVE_BLOCK,
            [Description("Сбросить усредненные показания измерений")] HID009_RESET_MEASURE,
            [Description("Перезапустить устройство")] HID010_RESET_DEVICE,
            [Description("Провести самотестирование")] HID011_SELF_TEST,
            [Description("Сбросить настройки на заводские")] HID012_RESET_TO_FACTORY,
            [Description("Привязка сенсора к устройству")] HID013_SET_FIXED_SENSOR,

            COMMAND_END
        }

        /// <summary>
        /// Result codes are numbered 0 to 6 in declaration order, with HID_ERROR_NO_ERROR as 0.
        /// </summary>
        public enum PI002_CommandsStatus
        {
            [Description("Ошибок не обнаружено")] HID_ERROR_NO_ERROR,
            [Description("Неправильный выбор")] HID_ERROR_INVALID_SELECTION,
            [Description("Недостаточно данных")] HID_ERROR_TOO_FEW_DATA_BYTES_RCVD,
            [Description("Параметры защищены от внесения изменений")] HID_ERROR_IN_WRITE_PROTECTED_MODE,
            [Description("Доступ запрещен")] HID_ERROR_ACCES_DENIED,
            [Description("Устройство занято")] HID_ERROR_BUSY,
            [Description("Команда не реализована")] HID_ERROR_COMMAND_NOT_IMPLEMENTED
        }

        /// <summary>
        /// Looks up the field named by e.ToString() and reads its DescriptionAttribute. An
        /// undefined number or a combination of bits has no field of that name, so GetMember finds
        /// nothing, the chain ends in null, and the method returns the ToString() text itself.
        /// </summary>
        public static string GetDescription(this Enum e)
        {
            var attribute = e.GetType()?.GetTypeInfo()
                ?.GetMember(e.ToString())
                ?.FirstOrDefault(member => member.MemberType == MemberTypes.Field)
                ?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                ?.SingleOrDefault() as DescriptionAttribute;

            return attribute?.Description ?? e.ToString();
        }

        /// <summary>
        /// Matching is exact and case-sensitive. A field with a description matches only on its
        /// text, never its name, while a field without one, such as PVType.G_305, matches on its
        /// name. The first match found is returned.
        /// </summary>
        public static T GetValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            // Any T that is not an enum fails here, before the scan.
            if (!type.IsEnum) throw new InvalidOperationException();
            foreach (var field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field,
                    typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            }
            // Reached when no field's text or name matches.
            throw new ArgumentException("Not found.", nameof(description));
        }
    }
}
