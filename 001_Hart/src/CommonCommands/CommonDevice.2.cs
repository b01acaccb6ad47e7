/*
 * Builds outgoing request frames and parses reply payloads for the common HART commands, extending
 * the universal device it derives from. Each command is a pair of overloads. The typed overload
 * packs its arguments into a payload, queues a Frame to the long address on the shared send queue,
 * and copies the queue length into ProcessingCommandCount. The List<byte> overload reads the reply
 * data into device properties. Reply parsers check a minimum length first and return false on
 * short data, leaving properties unchanged. Request builders only queue, so each returns true.
 */
using Hart.UniversalCommands;
using Hart.UniversalCommands.Enums;
using System;
using System.Collections.Generic;

namespace Hart.CommonCommands
{
    /// <summary>
    /// Holds the burst settings last reported by command 103. They are set only from a parsed
    /// reply, never by the request builder, so they show what the device answered rather than what
    /// was requested.
    /// </summary>
    public class CommonDevice : UniversalDevice, ICommonDevice
    {
        /// <summary>
        /// Backing fields. Assigning them directly skips the change notification the properties
        /// raise, so code here writes through the properties.
        /// </summary>
        protected byte _burstMessage;
        protected uint _burstUpdatePeriodMs;
        protected uint _burstMaximumUpdatePeriodMs;

        /// <summary>
        /// The setter is protected, so only the reply parsing in this class hierarchy changes the
        /// value. The name passed to OnPropertyChanged must match the property name for listeners
        /// that match by name.
        /// </summary>
        public byte BurstMessage { get => _burstMessage; 
            protected set
            {
                _burstMessage = value;
                OnPropertyChanged("BurstMessage");
            }
        }
        /// <summary>
        /// Milliseconds, already divided back from the 1/32 ms wire units by the command 103 reply
        /// parser.
        /// </summary>
        public uint BurstUpdatePeriodMs {
            get => _burstUpdatePeriodMs; protected set
            {
                _burstUpdatePeriodMs = value;
                OnPropertyChanged("BurstUpdatePeriodMs");
            }
        }
        /// <summary>
        /// Same units and update path as BurstUpdatePeriodMs.
        /// </summary>
        public uint BurstMaximumUpdatePeriodMs { get => _burstMaximumUpdatePeriodMs; protected set
            {
                _burstMaximumUpdatePeriodMs = value;
                OnPropertyChanged("BurstMaximumUpdatePeriodMs");
            }
        }

        /// <summary>
        /// The payload is five bytes: the four-byte float from Converter.SetFloat followed by a
        /// zero byte.
        /// </summary>
        public bool C034_WritePVDempferValue(float value)
        {
            var data = new List<byte>();
            data.AddRange(Converter.SetFloat(value));
            data.Add(0x00);
            // new List<byte>(data) copies the payload, so later changes to data do not reach the
            // queued frame.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.WritePVDomping, new List<byte>(data)));
            // Counts every frame still waiting, this one included. For example, it reads 3 if two
            // frames were already queued.
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Reads the float at offset 0. Bytes past the first four are ignored.
        /// </summary>
        public bool C034_WritePVDempferValue(List<byte> data)
        {
            if (data.Count >= 4)
            {
                PVDempferValue = Converter.GetFloat(data.ToArray(), 0);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// The wire order is units byte, upper, then lower, even though the parameters are given
        /// lower first. The units come from the current _pvUnitsCode, giving a 9-byte payload.
        /// </summary>
        public bool C035_WritePVRangeValue(float lower, float upper)
        {
            var data = new List<byte>();
            data.Add((byte)_pvUnitsCode);
            data.AddRange(Converter.SetFloat(upper));
            data.AddRange(Converter.SetFloat(lower));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.WritePVRange, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Mirrors the request layout: byte 0 is units, bytes 1–4 are upper and bytes 5–8 are
        /// lower, so 9 bytes are required.
        /// </summary>
        public bool C035_WritePVRangeValue(List<byte> data)
        {
            if (data.Count >= 9)
            {
                PVUnitsCode = (UnitsCodes)data[0];
                PVUpperValue = Converter.GetFloat(data.ToArray(), 1);
                PVLowerValue = Converter.GetFloat(data.ToArray(), 5);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Sends an empty payload; no value is passed from the caller.
        /// </summary>
        public bool C036_SetPVUpperRange()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.SetPVUpperRange, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Returns true whatever data holds, so a reply to this command updates no property.
        /// </summary>
        public bool C036_SetPVUpperRange(List<byte> data)
        {
            return true;
        }
        /// <summary>
        /// Empty payload, like command 36.
        /// </summary>
        public bool C037_SetPVLowerRange()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.SetPVLowerRange, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Returns true for any data and changes no state.
        /// </summary>
        public bool C037_SetPVLowerRange(List<byte> data)
        {
            return true;
        }
        /// <summary>
        /// The payload is only the four-byte float.
        /// </summary>
        public bool C040_SetFixedCurrentMode(float source)
        {
            var data = new List<byte>();
            data.AddRange(Converter.SetFloat(source));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.SetFixedCurrentOutput, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Stores the echoed float in SourceValue. Commands 45 and 46 write the same property.
        /// </summary>
        public bool C040_SetFixedCurrentMode(List<byte> data)
        {
            if (data.Count >= 4)
            {
                SourceValue = Converter.GetFloat(data.ToArray(), 0);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Empty payload.
        /// </summary>
        public bool C041_PerformSelfTest()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.PerformSelftTest, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Returns true for any data and changes no state.
        /// </summary>
        public bool C041_PerformSelfTest(List<byte> data)
        {
            return true;
        }
        /// <summary>
        /// Empty payload.
        /// </summary>
        public bool C042_DeviceReset()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.PerformDeviceReset, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Returns true for any data and changes no state.
        /// </summary>
        public bool C042_DeviceReset(List<byte> data)
        {
            return true;
        }
        /// <summary>
        /// The enum value is cast to a single payload byte.
        /// </summary>
        public bool C044_WritePVUnits(UnitsCodes units)
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.WritePVUnits, new List<byte>() {(byte)units }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Byte 0 is cast back to UnitsCodes without a range check, so an unlisted code is stored
        /// as a numeric enum value.
        /// </summary>
        public bool C044_WritePVUnits(List<byte> data)
        {
            if (data.Count >= 1)
            {
                PVUnitsCode = (UnitsCodes)data[0];
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// The payload is the four bytes from Converter.SetFloat and nothing else.
        /// </summary>
        public bool C045_TrimLoopCurrentZero(float realSource)
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.TrimLoopCurrentZero, new List<byte>(Converter.SetFloat(realSource))));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Writes SourceValue, the same property as commands 40 and 46, so whichever reply was
        /// parsed last wins.
        /// </summary>
        public bool C045_TrimLoopCurrentZero(List<byte> data)
        {
            if (data.Count >= 4)
            {
                SourceValue = Converter.GetFloat(data.ToArray(), 0);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Same layout as command 45.
        /// </summary>
        public bool C046_TrimLoopCurrentGain(float realSource)
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.TrimLoopCurrentGain, new List<byte>(Converter.SetFloat(realSource))));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Overwrites SourceValue, shared with commands 40 and 45.
        /// </summary>
        public bool C046_TrimLoopCurrentGain(List<byte> data)
        {
            if (data.Count >= 4)
            {
                SourceValue = Converter.GetFloat(data.ToArray(), 0);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// The enum value is cast to a single payload byte.
        /// </summary>
        public bool C047_WritePVTransferFunction(TransferFunction func)
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.WritePVTransferFunciton, new List<byte>() { (byte)func }));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Byte 0 is cast to the enum without a range check.
        /// </summary>
        public bool C047_WritePVTransferFunction(List<byte> data)
        {
            if (data.Count >= 1)
            {
                TransferFunction = (UniversalCommands.Enums.TransferFunction)data[0];
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// The serial is packed into three bytes by Converter.SetUInt24.
        /// </summary>
        public bool C049_WritePrimaryVariableTransducerSerialNumber(int serial)
        {
            var data = new List<byte>();
            data.AddRange(Converter.SetUInt24(serial));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.WritePrimaryVariableTransducerSerialNumber, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Needs three bytes. A 24-bit value always fits in int, so the cast cannot change its
        /// sign.
        /// </summary>
        public bool C049_WritePrimaryVariableTransducerSerialNumber(List<byte> data)
        {
            if (data.Count >= 3)
            {
                SensorUID = (int)(Converter.GetUint24(data.ToArray(), 0));
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Empty request; the reply carries the four mapping bytes.
        /// </summary>
        public bool C050_ReadDynamicVariableAssignments()
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.ReadDynamicVariableAssignments, new List<byte>()));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// The four bytes map, in order, to PV, SV, TV and QV.
        /// </summary>
        public bool C050_ReadDynamicVariableAssignments(List<byte> data)
        {
            if (data.Count >= 4)
            {
                PVMap = data[0];
                SVMap = data[1];
                TVMap = data[2];
                QVMap = data[3];
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Each int is cast to byte, which keeps only the low 8 bits in an unchecked context. For
        /// example, 257 is sent as 1.
        /// </summary>
        public bool C051_WriteDynamicVariableAssignments(int pv, int sv, int tv, int qv)
        {
            var data = new List<byte>();
            data.Add((byte)pv);
            data.Add((byte)sv);
            data.Add((byte)tv);
            data.Add((byte)qv);
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.WriteDynamicVariableAssignments, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// The reply has the same four-byte layout as command 50, so it reuses that parser.
        /// </summary>
        public bool C051_WriteDynamicVariableAssignments(List<byte> data)
        {
            return C050_ReadDynamicVariableAssignments(data);
        }

        public bool C052_SetDeviceVariableZero(DeviceVariable deviceVariable)
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.SetDeviceVariableZero, new List<byte>() {(byte)deviceVariable}));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Only checks that the first byte names a defined DeviceVariable member. It stores
        /// nothing, and returns false for empty data or an unknown code.
        /// </summary>
        public bool C052_SetDeviceVariableZero(List<byte> data)
        {
            if (data.Count >= 1)
            {
                if (Enum.IsDefined(typeof(DeviceVariable), data[0]))
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Builds the request only; the payload is the single device-variable byte.
        /// </summary>
        public bool C054_ReadDeviceVariableInformation(byte deviceVariable)
        {
            var data = new List<byte>();
            data.Add(deviceVariable);
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.ReadDeviceVariableInformation, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// One-byte payload holding the requested preamble count.
        /// </summary>
        public bool C059_WriteNumberOfResponsePreambles(byte number)
        {
            var data = new List<byte>();
            data.Add((number));
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.WriteNumberOfResponsePreambles, new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Stores the echoed count in NumPreambules.
        /// </summary>
        public bool C059_WriteNumberOfResponsePreambles(List<byte> data)
        {
            if (data.Count >= 1)
            {
                NumPreambules = data[0];
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The payload is 9 bytes: the message byte, then two four-byte periods. The command number
        /// is the literal 103, not a CommandByte member.
        /// </summary>
        public bool C103_WriteBurstPeriod(byte burstMsg, uint updatePeriodMs, uint maximumUpdatePeriodMs)
        {
            var data = new List<byte>();
            data.Add(burstMsg);
            // Periods go on the wire in units of 1/32 ms, so each value is multiplied by 32. For
            // example, 1000 ms is sent as 32000.
            data.AddRange(Hart.Converter.SetUInt((uint)updatePeriodMs * 32));
            // In an unchecked context, a period above 134217727 ms overflows when multiplied by 32
            // and wraps. For example, 134217728 ms is sent as 0.
            data.AddRange(Hart.Converter.SetUInt((uint)maximumUpdatePeriodMs * 32));
            _sendMessages.Enqueue(new Frame(GetLongAdress(),
                103, 
                new List<byte>(data)));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Needs all 9 bytes: one message byte and two four-byte periods.
        /// </summary>
        public bool C103_WriteBurstPeriod(List<byte> data)
        {
            if (data.Count >= 9)
            {
                BurstMessage = data[0];
                // Dividing by 32 undoes the multiplication used when writing, converting 1/32 ms
                // units back to milliseconds.
                BurstUpdatePeriodMs = Converter.GetUint32(data.ToArray(), 1) / 32;
                // Integer division truncates, so a raw 32031 reads back as 1000 ms.
                BurstMaximumUpdatePeriodMs = Converter.GetUint32(data.ToArray(), 5) / 32;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The alarm level is cast to a single payload byte.
        /// </summary>
        public bool C100_WritePVAlarmCode(AlarmLevel code)
        {
            _sendMessages.Enqueue(new Frame(GetLongAdress(), (byte)CommandByte.WritePVAlarmCode, new List<byte>(){(byte)code}));
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }
        /// <summary>
        /// Byte 0 is cast to AlarmLevel without checking it is a defined member.
        /// </summary>
        public bool C100_WritePVAlarmCode(List<byte> data)
        {
            if (data.Count >= 1)
            {
                AlarmLevel = (AlarmLevel)data[0];
                return true;
            }
            else
                return false;
        }
    }
}
