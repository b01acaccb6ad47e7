/*
 * Declares what a device offers beyond the universal command set: three read-only burst settings
 * and a pair of overloads for each common command. The overload with typed arguments queues a
 * request. The List<byte> overload parses the matching reply and reports through its bool result
 * whether the data was long enough to use.
 */
using Hart.UniversalCommands;
using Hart.UniversalCommands.Enums;
using System.Collections.Generic;

namespace Hart.CommonCommands
{
    /// <summary>
    /// Extends IUniversalDevice, so a holder of this interface can issue both universal and common
    /// commands.
    /// </summary>
    public interface ICommonDevice : IUniversalDevice
    {
        /// <summary>
        /// Getters only: callers change these settings only by queuing command 103 and parsing its
        /// reply.
        /// </summary>
        byte BurstMessage { get; }
        uint BurstUpdatePeriodMs { get; }
        uint BurstMaximumUpdatePeriodMs { get; }
        bool C034_WritePVDempferValue(float value);
        bool C034_WritePVDempferValue(List<byte> data);
        bool C035_WritePVRangeValue(float lower, float upper);
        bool C035_WritePVRangeValue(List<byte> data);
        bool C036_SetPVUpperRange();
        bool C036_SetPVUpperRange(List<byte> data);
        bool C037_SetPVLowerRange();
        bool C037_SetPVLowerRange(List<byte> data);
        bool C040_SetFixedCurrentMode(float source);
        bool C040_SetFixedCurrentMode(List<byte> data);
        bool C041_PerformSelfTest();
        bool C041_PerformSelfTest(List<byte> data);
        bool C042_DeviceReset();
        bool C042_DeviceReset(List<byte> data);
        bool C044_WritePVUnits(UnitsCodes units);
        bool C044_WritePVUnits(List<byte> data);
        bool C045_TrimLoopCurrentZero(float realSource);
        bool C045_TrimLoopCurrentZero(List<byte> data);
        bool C046_TrimLoopCurrentGain(float realSource);
        bool C046_TrimLoopCurrentGain(List<byte> data);
        bool C047_WritePVTransferFunction(TransferFunction func);
        bool C047_WritePVTransferFunction(List<byte> data);
        bool C049_WritePrimaryVariableTransducerSerialNumber(int serial);
        bool C049_WritePrimaryVariableTransducerSerialNumber(List<byte> data);
        bool C050_ReadDynamicVariableAssignments();
        bool C050_ReadDynamicVariableAssignments(List<byte> data);
        bool C051_WriteDynamicVariableAssignments(int pv, int sv, int tv, int qv);
        bool C051_WriteDynamicVariableAssignments(List<byte> data);
        bool C052_SetDeviceVariableZero(DeviceVariable deviceVariable);
        bool C052_SetDeviceVariableZero(List<byte> data);
        /// <summary>
        /// Unlike the other commands, only the request overload is declared, so no reply parser for
        /// command 54 is reachable through this interface.
        /// </summary>
        bool C054_ReadDeviceVariableInformation(byte deviceVariable);
        bool C059_WriteNumberOfResponsePreambles(byte number);
        bool C059_WriteNumberOfResponsePreambles(List<byte> data);
        /// <summary>
        /// In CommonDevice both periods are taken in milliseconds and scaled to 1/32 ms on the
        /// wire.
        /// </summary>
        bool C103_WriteBurstPeriod(byte burstMsg, uint updatePeriod, uint maximumUpdatePeriod);
        bool C103_WriteBurstPeriod(List<byte> data);
        bool C100_WritePVAlarmCode(AlarmLevel code);
        bool C100_WritePVAlarmCode(List<byte> data);
    }
}
