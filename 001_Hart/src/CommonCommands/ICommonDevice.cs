/*
 * Declares the contract a device model offers for this group of commands: read-only burst settings
 * plus one pair of methods per command. Each pair is meant to be used in turn. A caller first
 * invokes the typed overload to queue a request, then passes the reply payload bytes to the
 * List<byte> overload of the same command, which updates the model. Every method returns a bool:
 * the request overloads in CommonDevice always return true, and the reply overloads return false
 * on short or invalid data. Because the burst properties have only getters here, consumers can
 * observe them but change them only through replies.
 */
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;

namespace Hart.CommonCommands
{
    using System.Collections.Generic;

    /// <summary>
    /// Builds on IUniversalDevice, so the inherited device state that replies write into is part of
    /// this contract.
    /// </summary>
    public interface ICommonDevice : IUniversalDevice
    {
        #region properties
        /// <summary>
        /// Нумерация сообщения для быстрого обновления.
        /// </summary>
        byte BurstMessage { get; }

        /// <summary>
        /// Скорость быстрого обновления сообщений. Единица - мсек. 
        /// </summary>
        uint BurstUpdatePeriodMs { get; }

        /// <summary>
        /// Макимальное время быстрого обновления. По истечении этого времени будет выполняться нормальная скорость обновления.
        /// </summary>
        uint BurstMaximumUpdatePeriodMs { get; }
        #endregion

        #region commands
        /// <summary>
        /// Queues the command 34 request for a damping value. The implementation sends the float
        /// followed by one extra zero byte.
        /// </summary>
        bool C034_WritePVDempferValue(float value);

        /// <summary>
        /// Write Primary Variable Damping Value (Command 34)
        /// </summary>
        /// <param name="data">PVDampingValue[4]</param>
        /// <returns></returns>
        bool C034_WritePVDempferValue(List<byte> data);

        /// <summary>
        /// Write Primary Variable Range Values (Command 35)
        /// </summary>
        /// <param name="lower">Lower PV value</param>
        /// <param name="upper">Upper PV value</param>
        /// <returns></returns>
        bool C035_WritePVRangeValue(float lower, float upper);

        /// <summary>
        /// Write Primary Variable Range Values (Command 35)
        /// </summary>
        /// <param name="data">UnitsCode[1], UpperPVValue[4], LowerPVValue[4]</param>
        /// <returns></returns>
        bool C035_WritePVRangeValue(List<byte> data);

        /// <summary>
        /// Sets the primary variable upper range to equal the current primary varible value (Command 36)
        /// </summary>
        /// <returns></returns>
        bool C036_SetPVUpperRange();


        /// <summary>
        /// Sets the primary variable upper range to equal to the current primary varible value (Command 36)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        bool C036_SetPVUpperRange(List<byte> data);

        /// <summary>
        /// Sets the primary variable lower range to equal the current primary varible value (Command 37)
        /// </summary>
        /// <returns></returns>
        bool C037_SetPVLowerRange();

        /// <summary>
        /// Sets the primary variable lower range to equal to the current primary varible value (Command 37)
        /// </summary>
        /// <param name="data"></param>
        bool C037_SetPVLowerRange(List<byte> data);

        /// <summary>
        /// Set Fixed Current Source. Command (40)
        /// </summary>
        /// <param name="source">Const source [mA]</param>
        /// <returns></returns>
        bool C040_SetFixedCurrentMode(float source);

        /// <summary>
        /// Set Fixed Current Source. Command (40)
        /// </summary>
        /// <param name="data">Source[4] in mA.</param>
        bool C040_SetFixedCurrentMode(List<byte> data);

        /// <summary>
        /// Queues a self-test request that has no arguments.
        /// </summary>
        bool C041_PerformSelfTest();

        /// <summary>
        /// Takes the self-test reply; the implementation accepts any data and stores nothing.
        /// </summary>
        bool C041_PerformSelfTest(List<byte> data);

        /// <summary>
        /// Queues a device reset with no payload.
        /// </summary>
        bool C042_DeviceReset();

        /// <summary>
        /// Takes the reset reply; like the self-test reply, nothing is stored.
        /// </summary>
        bool C042_DeviceReset(List<byte> data);

        /// <summary>
        /// Queues a change of primary-variable units, sent as one byte.
        /// </summary>
        bool C044_WritePVUnits(UnitsCodes units);

        /// <summary>
        /// Applies the first reply byte as the new primary-variable units and fails on an empty
        /// list.
        /// </summary>
        bool C044_WritePVUnits(List<byte> data);

        /// <summary>
        /// Fix current output at 4 mA. Command (45)
        /// </summary>
        /// <param name="realSource">Source after trims in mA</param>
        /// <returns></returns>
        bool C045_TrimLoopCurrentZero(float realSource);

        /// <summary>
        /// Fix current output at 4 mA. Command (45)
        /// </summary>
        /// <param name="data">Source [4]</param>
        /// <returns></returns>
        bool C045_TrimLoopCurrentZero(List<byte> data);

        /// <summary>
        /// Fix current output at 20 mA. Command (46)
        /// </summary>
        /// <param name="realSource">Source after trims in mA</param>
        /// <returns></returns>
        bool C046_TrimLoopCurrentGain(float realSource);

        /// <summary>
        /// Fix current output at 20 mA. Command (46)
        /// </summary>
        /// <param name="data">Source [4]</param>
        /// <returns></returns>
        bool C046_TrimLoopCurrentGain(List<byte> data);

        /// <summary>
        /// Queues a new transfer function, sent as one byte.
        /// </summary>
        bool C047_WritePVTransferFunction(TransferFunction func);

        /// <summary>
        /// Applies the first reply byte as the transfer function and fails on an empty list.
        /// </summary>
        bool C047_WritePVTransferFunction(List<byte> data);

        /// <summary>
        /// Write Primary Variable Transducer Serial Number (Command 49)
        /// </summary>
        /// <param name="serial">Serial Number of the Transducer[3] (3-byte unsigned interger)</param>
        /// <returns></returns>
        bool C049_WritePrimaryVariableTransducerSerialNumber(int serial);

        /// <summary>
        /// Write Primary Variable Transducer Serial Number (Command 49)
        /// </summary>
        /// <param name="data">Serial Number of the Transducer[3](3-byte unsigned integer)</param>
        /// <returns></returns>
        bool C049_WritePrimaryVariableTransducerSerialNumber(List<byte> data);

        /// <summary>
        /// Read Dynamic Variable Assignments (Command 50)
        /// </summary>
        /// <returns></returns>
        bool C050_ReadDynamicVariableAssignments();

        /// <summary>
        /// Read Dynamic Variable Assignments (Command 50)
        /// </summary>
        /// <param name="data">PVMap, SVMap, TVMap, QVMap [4]</param>
        /// <returns></returns>
        bool C050_ReadDynamicVariableAssignments(List<byte> data);

        /// <summary>
        /// Queues new assignments for the four dynamic variables. Each int is narrowed to one byte
        /// in the implementation.
        /// </summary>
        bool C051_WriteDynamicVariableAssignments(int pv, int sv, int tv, int qv);

        /// <summary>
        /// Write Dynamic Variable Assignments (Command 51)
        /// </summary>
        /// <param name="data">PVMap, SVMap, TVMap, QVMap [4]</param>
        /// <returns></returns>
        bool C051_WriteDynamicVariableAssignments(List<byte> data);

       
        /// <summary>
        /// Queues a zeroing request for one device variable, sent as one byte.
        /// </summary>
        bool C052_SetDeviceVariableZero(DeviceVariable deviceVariable);
      
        /// <summary>
        /// Checks that the reply names a defined DeviceVariable; no state is updated either way.
        /// </summary>
        bool C052_SetDeviceVariableZero(List<byte> data);
      
        /// <summary>
        /// Queues new units for a device variable, with the number first and the units code second.
        /// </summary>
        bool C053_WriteDeviceVariableUnits(int variableNum, UnitsCodes unit);
  
        /// <summary>
        /// Applies the units to one of variables 0 to 7. Other numbers are accepted but store
        /// nothing.
        /// </summary>
        bool C053_WriteDeviceVariableUnits(List<byte> data);

        /// <summary>
        /// Queues an information request for one device variable. It is the only command here with
        /// a single overload.
        /// </summary>
        bool C054_ReadDeviceVariableInformation(byte deviceVariable);

        /// <summary>
        /// Sets the number of preambles required in the response message. (Command 59)
        /// </summary>
        /// <param name="number">The number of preambles in a response message.</param>
        /// <returns></returns>
        bool C059_WriteNumberOfResponsePreambles(byte number);

        /// <summary>
        /// Gets the number of preambles required in the response message. (Command 59)
        /// </summary>
        /// <param name="data">Number of Response Preambles[1]</param>
        /// <returns></returns>
        bool C059_WriteNumberOfResponsePreambles(List<byte> data);

        /// <summary>
        /// The implementation takes both periods in milliseconds and divides each by 32 before
        /// sending.
        /// </summary>
        bool C103_WriteBurstPeriod(byte burstMsg, uint updatePeriod, uint maximumUpdatePeriod);

        /// <summary>
        /// Decodes the burst message and both periods from a 9-byte reply, multiplying each period
        /// by 32.
        /// </summary>
        bool C103_WriteBurstPeriod(List<byte> data);

        /// <summary>
        /// Queues a new alarm level, sent as one byte.
        /// </summary>
        bool C100_WritePVAlarmCode(AlarmLevel code);

        /// <summary>
        /// Applies the first reply byte as the alarm level and fails on an empty list.
        /// </summary>
        bool C100_WritePVAlarmCode(List<byte> data);

        #endregion
    }
}
