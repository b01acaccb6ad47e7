using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Hart;

namespace Hart.UniversalCommands
{
    /// <summary>
    /// Contract for one instrument on the bus; each Cxxx method sends one protocol command and
    /// returns whether it succeeded, filling the properties below from the reply.
    /// </summary>
    public interface IUniversalDevice
    {
        /// <summary>
        /// Retry count and answer timeout (ms) govern every queued command; NumberRetries bounds how
        /// many times an unanswered request is resent before CommandNonRecieved is raised.
        /// </summary>
        int NumberRetries { get; set; }
        int AnswerTimeOut { get; set; }
        int ProcessingCommandCount { get; set; }
        /// <summary>
        /// CallerMemberName lets a property setter call this with no argument and still pass its
        /// own name, so bound views refresh.
        /// </summary>
        void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string prop = "");

        byte Device_ID_H { get; }
        byte Device_ID_L { get; }
        /// <summary>
        /// Combines Device_ID_H and Device_ID_L into one value; any change to the byte order of the
        /// two halves must be mirrored here.
        /// </summary>
        ushort Device_ID { get; }
        byte NumPreambules { get; }
        byte HartVersion { get; }
        byte DeviceRevision { get; }
        byte SwVersion { get; }
        byte HwVersion { get; }
        byte FunctionFlag { get; }
        int UID { get; }
        byte MaxVariableCount { get; }
        short ConfigChangeCount { get; }
        /// <summary>
        /// Set through C006_WritePollingAdr, which accepts 0..63 or 255 per its parameter doc.
        /// </summary>
        int PollingAdress { get; set; }
        string TypeString { get; }
        //Paameter	Code	Длина, байт	Тип данных
        Enums.UnitsCodes PVUnitsCode { get; }//PV	Primary Variable Units Code	[UUU]	1	Код
        /// <summary>
        /// Units for PVUpperValue and PVLowerValue, which may differ from PVUnitsCode, so range
        /// values must not be shown with the PV units.
        /// </summary>
        Enums.UnitsCodes PVUpperLowerUnistCode { get; }
        Enums.UnitsCodes SVUnitsCode { get; }//SV	Secondary Variable Units Code	[UUU]	1	Код
        Enums.UnitsCodes TVUnitsCode { get; }//TV	Third Variable Units Code	[UUU]	1	Код
        Enums.UnitsCodes QVUnitsCode { get; }//QV	Quaternary Variable Units Code	[UUU]	1	Код
        Enums.UnitsCodes FVUnitsCode { get; }//FV	Fifth Variable Units Code	[UUU]	1	Код
        Enums.UnitsCodes V6UnitsCode { get; }//V6	Sixth Variable Units Code	[UUU]	1	Код
        Enums.UnitsCodes V7UnitsCode { get; }//V7	Seventh Variable Units Code	[UUU]	1	Код
        /// <summary>
        /// One units code shared by SensorMin, SensorMax and SensorSpan.
        /// </summary>
        Enums.UnitsCodes SensorUnitsCode { get; }//Sxx	Sensor N Units Code	[UUU]	1	Код
        Enums.ManufactorID Manufactor { get; }


        float PVValue { get; }
        float PVUpperValue { get; }
        float PVLowerValue { get; }
        float PVDempferValue { get; }
        float SVValue { get; }
        float TVValue { get; }
        float QVValue { get; }
        float FVValue { get; }
        float V6Value { get; }
        float V7Value { get; }
        float SourceValue { get; }
        float PercentRange { get; }
        string Message { get; }
        string Tag { get; }
        string LongTag { get; }
        string Description { get; }
        DateTime Date { get; }
        float SensorMin { get; }
        float SensorMax { get; }
        float SensorSpan { get; }
        int SensorUID { get; }

        #region на уровне признаков
        /// <summary>
        /// Boolean view of WriteProtect; write commands such as C017, C018, C019 and C022 depend on
        /// the device accepting writes.
        /// </summary>
        bool IsWriteProtect { get; }
        Enums.WriteProtect WriteProtect { get; }
        Enums.AlarmLevel AlarmLevel { get; }
        Enums.TransferFunction TransferFunction { get; }
        Enums.PrivateLabelDistributer PrivateLabelDistributer { get; }
        Enums.LoopCurrentMode LoopCurrentMode { get; }
        Enums.VariableClassisication PVClasification { get; }
        Enums.VariableClassisication SVClasification { get; }
        Enums.VariableClassisication TVClasification { get; }
        Enums.VariableClassisication QVClasification { get; }
        Enums.VariableClassisication FVClasification { get; }
        Enums.VariableClassisication V6Clasification { get; }
        Enums.VariableClassisication V7Clasification { get; }
        #endregion на уровне признаков

        #region на уровне битов
        /// <summary>
        /// Status returned with the last reply; the int fields in this region are per-bit status
        /// words from command 48.
        /// </summary>
        ResponseStatus StatusDevice { get; }
        int FinalAssemblyNumber { get; }
        int StatusDeviceSpecific0 { get; }
        int StatusDeviceSpecific1 { get; }
        int StatusDeviceSpecific2 { get; }
        int StatusDeviceSpecific3 { get; }
        int StatusDeviceSpecific4 { get; }
        int StatusDeviceSpecific5 { get; }
        int StatusDeviceOperatingMode { get; }
        int StatusDeviceExtended { get; }
        int StatusStandardized0 { get; }
        #endregion на уровне битов

        #region Справочник по командам
        /// Read Unique Identifier (Universal): 0(0) 
        bool C000_ReadUnicIdentifier();
        bool C000_ReadUnicIdentifierLong();
        /// <summary>
        /// Overloads taking List&lt;byte&gt; parse a reply payload already received, so the same
        /// decoding serves both live polling and replayed or batched frames.
        /// </summary>
        bool C000_ReadUnicIdentifier(List<byte> data);
        ///Чтение переменной первого уровня
        bool C001_ReadPrimaryVariable();//1, 13
        bool C001_ReadPrimaryVariable(List<byte> data);
        ///Чтение токового выхода прибора в процентах от диапазона
        bool C002_ReadCurrentPercent();//2, 13
        bool C002_ReadCurrentPercent(List<byte> data);
        ///чтение текущего значения выходного тока прибора
        bool C003_ReadCurrent4Value();//3, 13
        bool C003_ReadCurrent4Value(List<byte> data);
        ///Write polling byte
        /// <param name="polling">число 0..63 или 255</param>
        bool C006_WritePollingAdr(byte polling);
        bool C006_WritePollingAdr(List<byte> data);
        bool C007_ReadLoopConf();//7, 0
        bool C007_ReadLoopConf(List<byte> data);
        ///Read Dynamic Variables's Classifications
        bool C008_ReadDynVarClass();//8, 23
        bool C008_ReadDynVarClass(List<byte> data);
        ///Опрос одновременно до 4-х измеряемых переменных
        /// <param name="variables">Массив кодов возвращаемых переменных, до 4-х</param>
        bool C009_ReadDeviceVariablesWStatus(byte[] variables);//9
        bool C009_ReadDeviceVariablesWStatus(List<byte> data);
        bool C011_ReadUniqIdentifierWithTag();
        ///Чтение сообщения
        bool C012_ReadMessage();//12
        bool C012_ReadMessage(List<byte> data);
        bool C013_ReadTDD();//13
        bool C013_ReadTDD(List<byte> data);
        bool C014_ReadPVSensorInfo();//14, 16
        bool C014_ReadPVSensorInfo(List<byte> data);
        bool C015_ReadDeviceInfo();//15,  1 + 26
        bool C015_ReadDeviceInfo(List<byte> data);
        ///<summary>Read Final Assembly Number, cmd = 16</summary>
        bool C016_ReadFinalAssemblyNum();//16, 3
        bool C016_ReadFinalAssemblyNum(List<byte> data);
        /// <summary>
        /// Message field is 24 bytes on the wire, so longer text cannot be sent whole.
        /// </summary>
        bool C017_WriteMessage(string message);//17, 24
        bool C017_WriteMessage(List<byte> data);
        /// <summary>
        /// Tag, description and date share one 21-byte frame written together; changing one
        /// requires resending the other two.
        /// </summary>
        bool C018_WriteTDD(string tag, string description, DateTime date);//18, 21
        bool C018_WriteTDD(List<byte> data);
        bool C019_WriteAssemblyNum(int assemblyNum);//19, 24
        bool C019_WriteAssemblyNum(List<byte> data);
        bool C020_ReadLongTag();//20, 32
        bool C020_ReadLongTag(List<byte> data);
        /* Команда 21 (Read Unique Identifier Associated With Long Tag)*/
        bool C021_ReadUniqIdentifierWithLongTag();//21, 25
        /* Команда 22 (Write Long Tag)*/
        bool C022_WriteLongTag(string longTag);//22, 32
        bool C022_WriteLongTag(List<byte> data);
        //Команда 48 (Read Additional Device Status)
        bool C048_ReadAdditionalDeviceStatus();//48
        bool C048_ReadAdditionalDeviceStatus(List<byte> data);
        #endregion Справочник по командам
    }
}
