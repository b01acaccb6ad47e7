/*
 * Builds request frames for a set of device commands and applies the device's replies to the
 * properties of the device model it extends. Each command has two overloads with the same number.
 * The typed overload packs its arguments into a byte payload, enqueues a Frame addressed with
 * GetLongAdress() on the inherited _sendMessages queue, and copies the queue length into
 * ProcessingCommandCount. The List<byte> overload takes the reply payload, checks its minimum
 * length and writes the decoded values into properties. All commands share one queue, so frames
 * keep the order in which requests were made. Reply handlers return false only on short or invalid
 * data, and in that case change nothing.
 */
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;

namespace Hart.CommonCommands
{
    using System.Collections.Generic;

    /// <summary>
    /// Adds the three burst settings below to UniversalDevice. Every other value written here, such
    /// as PVUnitsCode, SourceValue or the variable maps, is a member inherited from the base class.
    /// </summary>
    public class CommonDevice : UniversalDevice, ICommonDevice
    {
        #region properties
        /// <summary>
        /// Нумерация сообщения для быстрого обновления.
        /// </summary>
        protected byte _burstMessage;

        /// <summary>
        /// Скорость быстрого обновления сообщений. Единица - мсек. 
        /// </summary>
        protected uint _burstUpdatePeriodMs;

        /// <summary>
        /// Макимальное время быстрого обновления. По истечении этого времени будет выполняться нормальная скорость обновления.
        /// </summary>
        protected uint _burstMaximumUpdatePeriodMs;
        #endregion

        #region ICommonDevice implementation
        /// <summary>
        /// Нумерация сообщения для быстрого обновления.
        /// </summary>
        public byte BurstMessage
        {
            // Reads the value last decoded from a command 103 reply, or zero before any such
            // reply.
            get { return _burstMessage; }

            // The setter is protected, so outside code can change this only by passing a reply to
            // C103_WriteBurstPeriod(List<byte>).
            protected set
            {
                _burstMessage = value;
                // The notification names the property with a string literal, so a rename must
                // update this string as well.
                OnPropertyChanged("BurstMessage");
            }
        }


        /// <summary>
        /// Скорость быстрого обновления сообщений. Единица - мсек. 
        /// </summary>
        public uint BurstUpdatePeriodMs
        {
            get { return _burstUpdatePeriodMs; }
            protected set
            {
                _burstUpdatePeriodMs = value;
                // Raised on every assignment, even when the decoded value equals the stored one.
                OnPropertyChanged("BurstUpdatePeriodMs");
            }
        }


        /// <summary>
        /// Максимаьное время быстрого обновления. По истечении этого времени будет выполняться нормальная скорость обновления.
        /// </summary>
        public uint BurstMaximumUpdatePeriodMs
        {
            get { return _burstMaximumUpdatePeriodMs; }
            protected set
            {
                _burstMaximumUpdatePeriodMs = value;
                // Same string-literal rule as the other burst properties: the name passed here
                // must match the property name.
                OnPropertyChanged("BurstMaximumUpdatePeriodMs");
            }
        }


        /// <summary>
        /// Request for command 34. The payload is five bytes: the four bytes Converter.SetFloat
        /// produces for the damping value, then one zero byte. The reply handler reads only the
        /// first four of them.
        /// </summary>
        public bool C034_WritePVDempferValue(float value)
        {
            var data = new List<byte>();
            data.AddRange(Converter.SetFloat(value));
            data.Add(0);
            // The payload is copied into a new list for the frame, so the local list is not shared
            // with the queued Frame.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 34, new List<byte>(data)));
            // Mirrors the queue length after the enqueue. For example, with two frames already
            // waiting this becomes 3.
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Write Primary Variable Damping Value (Command 34)
        /// </summary>
        /// <param name="data">PVDampingValue[4]</param>
        /// <returns></returns>
        public bool C034_WritePVDempferValue(List<byte> data)
        {
            // Replies shorter than four bytes are rejected before PVDempferValue is touched; any
            // bytes after the fourth are ignored.
            if (data.Count < 4) return false;
            PVDempferValue = Converter.GetFloat(data.ToArray(), 0);
            return true;
        }

        /// <summary>
        /// Write Primary Variable Range Values (Command 35)
        /// </summary>
        /// <param name="lower">Lower PV value</param>
        /// <param name="upper">Upper PV value</param>
        /// <returns></returns>
        public bool C035_WritePVRangeValue(float lower, float upper)
        {
            var data = new List<byte>();
            // The units byte comes from the cached _pvUnitsCode, not from an argument, so it
            // reflects whatever units the model last held. Although the parameters are given as
            // lower, upper, the payload order is units, upper, lower.
            data.Add((byte)_pvUnitsCode);
            data.AddRange(Converter.SetFloat(upper));
            data.AddRange(Converter.SetFloat(lower));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 35, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Write Primary Variable Range Values (Command 35)
        /// </summary>
        /// <param name="data">UnitsCode[1], UpperPVValue[4], LowerPVValue[4]</param>
        /// <returns></returns>
        public bool C035_WritePVRangeValue(List<byte> data)
        {
            // The layout is units at offset 0, upper at offset 1 and lower at offset 5, which is 9
            // bytes in all. Anything shorter returns false and leaves all three properties
            // unchanged.
            if (data.Count < 9) return false;
            PVUnitsCode = (UnitsCodes)data[0];
            PVUpperValue = Converter.GetFloat(data.ToArray(), 1);
            // ToArray is called again for each float, so the list is copied once per field read.
            PVLowerValue = Converter.GetFloat(data.ToArray(), 5);
            return true;
        }

        /// <summary>
        /// Sets the primary variable upper range to equal the current primary varible value (Command 36)
        /// </summary>
        /// <returns></returns>
        public bool C036_SetPVUpperRange()
        {
            // Command 36 carries an empty payload; the device takes the new upper range from its
            // own current value.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 36, new List<byte> { }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Sets the primary variable upper range to equal to the current primary varible value (Command 36)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool C036_SetPVUpperRange(List<byte> data)
        {
            // Any reply, empty or not, is accepted, and no property changes.
            return true;
        }

        /// <summary>
        /// Sets the primary variable lower range to equal the current primary varible value (Command 37)
        /// </summary>
        /// <returns></returns>
        public bool C037_SetPVLowerRange()
        {
            // Command 37 is the lower-range counterpart of command 36 and also has an empty
            // payload.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 37, new List<byte> { }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Sets the primary variable lower range to equal to the current primary varible value (Command 37)
        /// </summary>
        /// <param name="data"></param>
        public bool C037_SetPVLowerRange(List<byte> data)
        {
            // Like the command 36 reply, this accepts any data and stores nothing.
            return true;
        }

        /// <summary>
        /// Set Fixed Current Source. Command (40)
        /// </summary>
        /// <param name="source">Const source [mA]</param>
        /// <returns></returns>
        public bool C040_SetFixedCurrentMode(float source)
        {
            var data = new List<byte>();
            // Unlike command 34, the payload is only the four float bytes, with no trailing byte.
            data.AddRange(Converter.SetFloat(source));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 40, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Set Fixed Current Source. Command (40)
        /// </summary>
        /// <param name="data">Source[4] in mA.</param>
        public bool C040_SetFixedCurrentMode(List<byte> data)
        {
            if (data.Count < 4) return false;
            // SourceValue is also written by the command 45 and 46 replies, so it holds whichever
            // of these three replies arrived last.
            SourceValue = Converter.GetFloat(data.ToArray(), 0);
            return true;
        }

        public bool C041_PerformSelfTest()
        {
            // Self-test is sent with an empty payload.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 41, new List<byte> { }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        public bool C041_PerformSelfTest(List<byte> data)
        {
            // The reply is accepted whatever it contains, and no state is updated.
            return true;
        }

        public bool C042_DeviceReset()
        {
            // Reset is sent with an empty payload; its reply handler below also stores nothing.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 42, new List<byte> { }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        public bool C042_DeviceReset(List<byte> data)
        {
            return true;
        }

        public bool C044_WritePVUnits(UnitsCodes units)
        {
            // The units enum is sent as its single byte value.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 44, new List<byte>() { (byte)units }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        public bool C044_WritePVUnits(List<byte> data)
        {
            // Only the first byte is used; an empty reply returns false.
            if (data.Count < 1) return false;
            PVUnitsCode = (UnitsCodes)data[0];
            return true;
        }

        /// <summary>
        /// Fix current output at 4 mA. Command (45)
        /// </summary>
        /// <param name="realSource">Source after trims in mA</param>
        /// <returns></returns>
        public bool C045_TrimLoopCurrentZero(float realSource)
        {
            // The trim value is sent as the bare four float bytes.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 45, new List<byte>(Converter.SetFloat(realSource))));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Fix current output at 4 mA. Command (45)
        /// </summary>
        /// <param name="data">Source [4]</param>
        /// <returns></returns>
        public bool C045_TrimLoopCurrentZero(List<byte> data)
        {
            if (data.Count < 4) return false;
            // The echoed value overwrites SourceValue, the same property commands 40 and 46 write.
            SourceValue = Converter.GetFloat(data.ToArray(), 0);
            return true;
        }

        /// <summary>
        /// Fix current output at 20 mA. Command (46)
        /// </summary>
        /// <param name="realSource">Source after trims in mA</param>
        /// <returns></returns>
        public bool C046_TrimLoopCurrentGain(float realSource)
        {
            // Same layout as command 45: four float bytes and nothing else.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 46, new List<byte>(Converter.SetFloat(realSource))));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Fix current output at 20 mA. Command (46)
        /// </summary>
        /// <param name="data">Source [4]</param>
        /// <returns></returns>
        public bool C046_TrimLoopCurrentGain(List<byte> data)
        {
            if (data.Count < 4) return false;
            // Also stored in SourceValue, so a later 40 or 45 reply replaces it.
            SourceValue = Converter.GetFloat(data.ToArray(), 0);
            return true;
        }

        public bool C047_WritePVTransferFunction(TransferFunction func)
        {
            // The transfer-function enum is sent as one byte.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 47, new List<byte>() { (byte)func }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        public bool C047_WritePVTransferFunction(List<byte> data)
        {
            if (data.Count < 1) return false;
            // The byte is cast to TransferFunction without a range check, so undefined values are
            // stored as they are.
            TransferFunction = (TransferFunction)data[0];
            return true;
        }

        /// <summary>
        /// Write Primary Variable Transducer Serial Number (Command 49)
        /// </summary>
        /// <param name="serial">Serial Number of the Transducer[3] (3-byte unsigned interger)</param>
        /// <returns></returns>
        public bool C049_WritePrimaryVariableTransducerSerialNumber(int serial)
        {
            var data = new List<byte>();
            // The serial is encoded in three bytes by Converter.SetUInt24.
            data.AddRange(Converter.SetUInt24(serial));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 49, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Write Primary Variable Transducer Serial Number (Command 49)
        /// </summary>
        /// <param name="data">Serial Number of the Transducer[3](3-byte unsigned integer)</param>
        /// <returns></returns>
        public bool C049_WritePrimaryVariableTransducerSerialNumber(List<byte> data)
        {
            if (data.Count < 3) return false;
            // The three-byte value from offset 0 is stored in SensorUID.
            SensorUID = (int)Converter.GetUint24(data.ToArray(), 0);
            return true;
        }

        /// <summary>
        /// Read Dynamic Variable Assignments (Command 50)
        /// </summary>
        /// <returns></returns>
        public bool C050_ReadDynamicVariableAssignments()
        {
            // Read request with an empty payload; its reply is decoded by the overload below.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 50, new List<byte>() { }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Read Dynamic Variable Assignments (Command 50)
        /// </summary>
        /// <param name="data">PVMap, SVMap, TVMap, QVMap [4]</param>
        /// <returns></returns>
        public bool C050_ReadDynamicVariableAssignments(List<byte> data)
        {
            if (data.Count < 4) return false;
            // Bytes 0 to 3 are stored in PVMap, SVMap, TVMap and QVMap in that order, so a
            // four-byte reply fills all four maps.
            PVMap = data[0];
            SVMap = data[1];
            TVMap = data[2];
            QVMap = data[3];
            return true;
        }

        public bool C051_WriteDynamicVariableAssignments(int pv, int sv, int tv, int qv)
        {
            var data = new List<byte>();
            // Each int is cast to byte, which keeps only the low 8 bits in the default unchecked
            // context. For example, 300 would be sent as 44.
            data.Add((byte)pv);
            data.Add((byte)sv);
            data.Add((byte)tv);
            data.Add((byte)qv);
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 51, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Write Dynamic Variable Assignments (Command 51)
        /// </summary>
        /// <param name="data">PVMap, SVMap, TVMap, QVMap [4]</param>
        /// <returns></returns>
        public bool C051_WriteDynamicVariableAssignments(List<byte> data)
        {
            // The write reply has the same four-byte layout as the read reply, so it is decoded by
            // the command 50 handler.
            return C050_ReadDynamicVariableAssignments(data);
        }

        public bool C052_SetDeviceVariableZero(DeviceVariable deviceVariable)
        {
            // Sends the one-byte code of the device variable to zero.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 52, new List<byte>() { (byte)deviceVariable }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        public bool C052_SetDeviceVariableZero(List<byte> data)
        {
            if (data.Count < 1) return false;
            // A first byte that is not a defined DeviceVariable value makes the reply invalid. A
            // valid reply still stores nothing.
            if (!System.Enum.IsDefined(typeof(DeviceVariable), data[0])) return false;
            return true;
        }

        public bool C053_WriteDeviceVariableUnits(int variableNum, UnitsCodes unit)
        {
            var data = new List<byte>();
            // The variable number is cast to byte and placed before the units code, giving a
            // two-byte payload.
            data.Add((byte)variableNum);
            data.Add((byte)unit);
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 53, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        public bool C053_WriteDeviceVariableUnits(List<byte> data)
        {
            if (data.Count < 2) return false;
            // Only variable numbers 0 to 7 map to a units property. Any other number stores
            // nothing, yet the method still returns true.
            switch (data[0])
            {
                case 0: V0UnitsCode = (UnitsCodes)data[1]; break;
                case 1: V1UnitsCode = (UnitsCodes)data[1]; break;
                case 2: V2UnitsCode = (UnitsCodes)data[1]; break;
                case 3: V3UnitsCode = (UnitsCodes)data[1]; break;
                case 4: V4UnitsCode = (UnitsCodes)data[1]; break;
                case 5: V5UnitsCode = (UnitsCodes)data[1]; break;
                case 6: V6UnitsCode = (UnitsCodes)data[1]; break;
                case 7: V7UnitsCode = (UnitsCodes)data[1]; break;
            }
            return true;
        }

        public bool C054_ReadDeviceVariableInformation(byte deviceVariable)
        {
            var data = new List<byte>();
            // The payload is the single variable code as given, with no check on its value.
            data.Add(deviceVariable);
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 54, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Sets the number of preambles required in the response message. (Command 59)
        /// </summary>
        /// <param name="number">The number of preambles in a response message.</param>
        /// <returns></returns>
        public bool C059_WriteNumberOfResponsePreambles(byte number)
        {
            var data = new List<byte>();
            // The preamble count is sent as one byte.
            data.Add(number);
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 59, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Gets the number of preambles required in the response message. (Command 59)
        /// </summary>
        /// <param name="data">Number of Response Preambles[1]</param>
        /// <returns></returns>
        public bool C059_WriteNumberOfResponsePreambles(List<byte> data)
        {
            if (data.Count < 1) return false;
            // The first reply byte replaces NumPreambules.
            NumPreambules = data[0];
            return true;
        }

        public bool C103_WriteBurstPeriod(byte burstMsg, uint updatePeriodMs, uint maximumUpdatePeriodMs)
        {
            var data = new List<byte>();
            data.Add(burstMsg);
            // Both periods go on the wire in units of 1/32 ms, so 1000 ms becomes 32000. The
            // payload is 1 + 4 + 4 bytes.
            data.AddRange(Converter.SetUInt(updatePeriodMs * 32));
            data.AddRange(Converter.SetUInt(maximumUpdatePeriodMs * 32));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 103, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        public bool C103_WriteBurstPeriod(List<byte> data)
        {
            // Needs the message byte plus two four-byte values, 9 bytes in all; shorter replies
            // change none of the burst properties.
            if (data.Count < 9) return false;
            BurstMessage = data[0];
            // The reply carries the periods in 1/32 ms as well.
            BurstUpdatePeriodMs = Converter.GetUint32(data.ToArray(), 1) / 32;
            BurstMaximumUpdatePeriodMs = Converter.GetUint32(data.ToArray(), 5) / 32;
            return true;
        }

        public bool C100_WritePVAlarmCode(AlarmLevel code)
        {
            // The alarm level is sent as one byte.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), 100, new List<byte>() { (byte)code }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        public bool C100_WritePVAlarmCode(List<byte> data)
        {
            if (data.Count < 1) return false;
            // Stored without a range check, so an undefined byte becomes an unnamed AlarmLevel
            // value.
            AlarmLevel = (AlarmLevel)data[0];
            return true;
        }

        #endregion
    }
}
