/*
 * Builds PI-002 request commands and parses their replies into the device properties. Each HIDnnn_
 * builder returns a Command for AddCommand. The same-named overload taking a Command is the parser
 * that Dispatch finds for that reply: it returns false on an error status and otherwise fills
 * properties from fixed byte offsets. Archive reading is a loop: StartReadingArchive queues block
 * 0, and each HID008 reply appends its records and queues the next block, until an empty block, an
 * erased record, an error or StopReadingArchive ends it.
 */
using System;
using static HIDDevice.Params.Enums;

namespace HIDDevice
{
    /// <summary>
    /// Запросы HID000..HID012 и разбор их ответов. Время (местное) передаётся как uint32 LE - секунды от 01.01.1970.
    /// </summary>
    public partial class Device
    {
        /// <summary>
        /// Размер записи архива: время(uint32), влажность, температура, точка росы, давление, температура АЦП (float).
        /// </summary>
        public const int ArchiveRecordSize = 24;
        /// <summary>
        /// Время записи стёртой (пустой) ячейки архива.
        /// </summary>
        public const uint ArchiveEmptyTime = 0xFFFFFFFF;

        /// <summary>
        /// When true, erased records are skipped instead of ending the read. _archiveBlock is the
        /// number of the last block requested.
        /// </summary>
        private bool _isReadAllArchive;
        private ushort _archiveBlock;

        public Command HID000_GetDeviceInfo() => new Command(PI002_Commands.HID000_GET_DEVICE_INFO, null);

        /// <summary>
        /// Тип(sbyte), заводской номер(int32), версия ПО(2 байта), версия платы(2 байта), CRC ПО(uint16), CRC метрологической части(uint16).
        /// </summary>
        public bool HID000_GetDeviceInfo(Command msg)
        {
            // On an error status, the properties keep their old values.
            if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR) return false;
            SerialNumber = BitConverter.ToInt32(msg.Data, 1);
            // Bytes 5 and 6 are major and minor. For example, 2 and 15 give "2.15".
            FWVersion = string.Format("{0}.{1}", msg.Data[5], msg.Data[6]);
            HWVersion = string.Format("{0}.{1}", msg.Data[7], msg.Data[8]);
            // For example, a stored 0x1A2B becomes "1A2B".
            FWCRC = BitConverter.ToUInt16(msg.Data, 9).ToString("X4");
            FWMetrologCRC = BitConverter.ToUInt16(msg.Data, 11).ToString("X4");
            // The type byte is read as sbyte, so values 128..255 become negative enum values.
            PI002Type = (PI002Type)(sbyte)msg.Data[0];
            return true;
        }

        public Command HID001_GetDeviceStatus() => new Command(PI002_Commands.HID001_GET_DEVICE_STATUS, null);

        /// <summary>
        /// Статус(byte, DeviceStatusFlags), заряд аккумулятора(byte, %).
        /// </summary>
        public bool HID001_GetDeviceStatus(Command msg)
        {
            if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR) return false;
            StatusDevice = msg.Data[0];
            // Both flags are masked out of the same status byte that is also kept whole in
            // StatusDevice.
            IsWriteProtect = (msg.Data[0] & (byte)DeviceStatusFlags.WriteProtect) != 0;
            BatteryIsCharging = (msg.Data[0] & (byte)DeviceStatusFlags.IsCharging) != 0;
            BatteryPercent = msg.Data[1];
            return true;
        }

        public Command HID002_GetErrorStatus() => new Command(PI002_Commands.HID002_GET_ERROR_STATUS, null);

        /// <summary>
        /// Статусы ошибок(uint16, ErrorStatusFlags).
        /// </summary>
        public bool HID002_GetErrorStatus(Command msg)
        {
            if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR) return false;
            StatusErrors = BitConverter.ToUInt16(msg.Data, 0);
            return true;
        }

        public Command HID003_GetSensorInfo() => new Command(PI002_Commands.HID003_GET_SENSOR_INFO, null);

        /// <summary>
        /// Тип сенсора(byte), заводской номер(int32), база данных(uint16), CRC(uint16), дата калибровки(время).
        /// </summary>
        public bool HID003_GetSensorInfo(Command msg)
        {
            if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR) return false;
            SensorType = (SensorType)msg.Data[0];
            SensorSerialNumber = BitConverter.ToInt32(msg.Data, 1);
            SensorDB = BitConverter.ToUInt16(msg.Data, 5);
            SensorCRC = BitConverter.ToUInt16(msg.Data, 7);
            // The calibration date uses the same uint32 seconds format as the clock, starting at
            // byte 9.
            SensorCalibrationDate = ToDateTime(msg.Data, 9);
            return true;
        }

        /// <summary>
        /// Пароль доступа: CRC-32 пароля (int32).
        /// </summary>
        public Command HID004_WriteAccessPassword(int crc) => new Command(PI002_Commands.HID004_WRITE_ACCES_PASSWORD, BitConverter.GetBytes(crc));

        public Command HID006_ReadTime() => new Command(PI002_Commands.HID006_READ_TIME, null);

        public bool HID006_ReadTime(Command msg)
        {
            if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR) return false;
            PI002Time = ToDateTime(msg.Data, 0);
            return true;
        }

        public Command HID007_WriteTime(DateTime time)
            => new Command(PI002_Commands.HID007_WRITE_TIME, BitConverter.GetBytes((uint)new DateTimeOffset(DateTime.SpecifyKind(time, DateTimeKind.Utc)).ToUnixTimeSeconds()));

        /// <summary>
        /// Блок архива с номером block(uint16).
        /// </summary>
        public Command HID008_ReadArchiveBlock(ushort block) => new Command(PI002_Commands.HID008_READ_ARCHIVE_BLOCK, BitConverter.GetBytes(block));

        /// <summary>
        /// Номер блока(uint16), число записей(byte), записи по ArchiveRecordSize байт.
        /// Блок без записей - конец памяти архива. Стёртая запись - конец данных: чтение
        /// останавливается, если не задано читать весь архив.
        /// </summary>
        public bool HID008_ReadArchiveBlock(Command msg)
        {
            // Block replies that arrive after StopReadingArchive are ignored and reported as
            // success.
            if (!_isNeedReadArchiveBlock) return true;
            if (msg.CommandStatus != PI002_CommandsStatus.HID_ERROR_NO_ERROR)
            {
                StopReadingArchive();
                return false;
            }
            // The block number in bytes 0..1 is not checked against the block requested.
            int count = msg.Data[2];
            for (int i = 0; i < count; i++)
            {
                // Records start after the 3-byte header. For example, record 2 starts at 3 + 2 *
                // 24 = 51, with humidity at 55.
                int offset = 3 + i * ArchiveRecordSize;
                if (BitConverter.ToUInt32(msg.Data, offset) == ArchiveEmptyTime)
                {
                    // When reading the whole archive, an erased record is skipped, and reading
                    // goes on to the end of memory.
                    if (_isReadAllArchive) continue;
                    StopReadingArchive();
                    return true;
                }
                ArchiveRecords.Add(new ArchiveRecord
                {
                    Time = ToDateTime(msg.Data, offset),
                    SerialNumber = SerialNumber,
                    Humidity = BitConverter.ToSingle(msg.Data, offset + 4),
                    Temperature = BitConverter.ToSingle(msg.Data, offset + 8),
                    TemperatureDP = BitConverter.ToSingle(msg.Data, offset + 12),
                    Pressure = BitConverter.ToSingle(msg.Data, offset + 16),
                    TemperatureADC = BitConverter.ToSingle(msg.Data, offset + 20)
                });
            }
            // A block with no records is the end of archive memory. Otherwise, the next block
            // number is queued.
            if (count == 0)
                StopReadingArchive();
            else
                AddCommand(HID008_ReadArchiveBlock(++_archiveBlock));
            return true;
        }

        public Command HID009_ResetMeasure() => new Command(PI002_Commands.HID009_RESET_MEASURE, null);

        public Command HID010_ResetDevice() => new Command(PI002_Commands.HID010_RESET_DEVICE, null);

        public Command HID011_SelfTest() => new Command(PI002_Commands.HID011_SELF_TEST, null);

        public Command HID012_ResetToFactory() => new Command(PI002_Commands.HID012_RESET_TO_FACTORY, null);

        /// <summary>
        /// Прочитать архив с начала. readAll = false - остановиться на конце данных.
        /// </summary>
        public void StartReadingArchive(bool readAll)
        {
            _isReadAllArchive = readAll;
            _archiveBlock = 0;
            // Records from an earlier read are cleared before block 0 is requested.
            ArchiveRecords.Clear();
            _isNeedReadArchiveBlock = true;
            IsArchiveReading = true;
            AddCommand(HID008_ReadArchiveBlock(_archiveBlock));
        }

        public void StopReadingArchive()
        {
            // Clearing this flag makes HID008 replies still in flight be ignored.
            _isNeedReadArchiveBlock = false;
            IsArchiveReading = false;
        }

        /// <summary>
        /// This returns the stored seconds as the time with Kind Unspecified, without conversion.
        /// For example, 86400 reads as 02.01.1970 00:00.
        /// </summary>
        private static DateTime ToDateTime(byte[] data, int offset)
            => DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToUInt32(data, offset)).DateTime;
    }
}
