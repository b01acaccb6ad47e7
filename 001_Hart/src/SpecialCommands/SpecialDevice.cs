/*
 * Device-specific commands 201-252 and 64768-64773 of the transmitters, with the state they read
 * and write. As in CommonDevice, the typed overload packs its arguments in order (enum, bool,
 * byte and sensor number as one byte, float/double/uint big-endian through Converter), enqueues
 * a Frame addressed with GetLongAdress() and returns true at once; the List<byte> overload takes
 * the reply data and writes the decoded values into properties. A read's reply has the layout of
 * the matching write's request. The reply overloads of 202-205, 210, 216 and 217 are virtual:
 * the device classes of the program decode their own layouts there.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Hart.CommonCommands;
using Hart.InternalParams;
using HIDDevice;
using static Hart.UniversalCommands.Enums;

namespace Hart.SpecialCommands
{
    /// <summary>
    /// Every typed request goes through Send, so its true only means the frame was queued. The
    /// decoded values appear in the properties later, once a reply is handed to the matching
    /// List&lt;byte&gt; overload. All setters but SelectedCalibrationADC's are protected, so
    /// outside callers change device state only by sending commands.
    /// </summary>
    public class SpecialDevice : CommonDevice
    {
        #region properties
        private ushort _fwCRC;
        public ushort FWCRC { get { return _fwCRC; } protected set { _fwCRC = value; OnPropertyChanged(); } }
        private ushort _fwMetrologCRC;
        public ushort FW_MetrologCRC { get { return _fwMetrologCRC; } protected set { _fwMetrologCRC = value; OnPropertyChanged(); } }
        private OutputType _outputType;
        public OutputType OutputType { get { return _outputType; } protected set { _outputType = value; OnPropertyChanged(); } }
        private bool _isCanChangeSensor;
        public bool IsCanChangeSensor { get { return _isCanChangeSensor; } protected set { _isCanChangeSensor = value; OnPropertyChanged(); } }
        private bool _isNoTrims;
        public bool IsNoTrims { get { return _isNoTrims; } protected set { _isNoTrims = value; OnPropertyChanged(); } }
        private bool _isNoTrimsUser;
        public bool IsNoTrimsUser { get { return _isNoTrimsUser; } protected set { _isNoTrimsUser = value; OnPropertyChanged(); } }

        /// <summary>
        /// The three square-root parameters are filled together from reply bytes 0, 1 and 2 by the
        /// 201 decoder, which the 221 write reply also uses.
        /// </summary>
        private byte _sqrtLinear, _sqrtCutOff, _sqrtHyst;
        public byte SqrtLinear { get { return _sqrtLinear; } protected set { _sqrtLinear = value; OnPropertyChanged(); } }
        public byte SqrtCutOff { get { return _sqrtCutOff; } protected set { _sqrtCutOff = value; OnPropertyChanged(); } }
        public byte SqrtHyst { get { return _sqrtHyst; } protected set { _sqrtHyst = value; OnPropertyChanged(); } }

        /// <summary>
        /// Only the span coefficient has a starting value, 1; the zero coefficient starts at 0. No
        /// command in this class writes either one, so they change only through derived classes.
        /// </summary>
        private float _rawPV, _coefficientZero1, _coefficientSpan1 = 1f;
        /// <summary>
        /// Значение сенсора без подстройки (204)
        /// </summary>
        public float RawPV { get { return _rawPV; } protected set { _rawPV = value; OnPropertyChanged(); } }
        public float CoefficientZero1 { get { return _coefficientZero1; } protected set { _coefficientZero1 = value; OnPropertyChanged(); } }
        public float CoefficientSpan1 { get { return _coefficientSpan1; } protected set { _coefficientSpan1 = value; OnPropertyChanged(); } }

        /// <summary>
        /// Set from the 4-byte float of a 207 reply; a 208 write reply refreshes it the same way.
        /// </summary>
        private float _loopErrorHightValue;
        /// <summary>
        /// Ток аналогового выхода при высоком уровне ошибки, мА
        /// </summary>
        public float LoopErrorHightValue { get { return _loopErrorHightValue; } protected set { _loopErrorHightValue = value; OnPropertyChanged(); } }

        /// <summary>
        /// Type, connection scheme and math function come from the first three bytes of a 214 or
        /// 215 reply. SensorMathType is also overwritten by the 244 and 245 replies.
        /// </summary>
        private SensorType _sensorType;
        public SensorType SensorType { get { return _sensorType; } protected set { _sensorType = value; OnPropertyChanged(); } }
        private SensorConnectionScheme _sensorConnectionScheme;
        public SensorConnectionScheme SensorConnectionScheme { get { return _sensorConnectionScheme; } protected set { _sensorConnectionScheme = value; OnPropertyChanged(); } }
        private SensorMathType _sensorMathType;
        public SensorMathType SensorMathType { get { return _sensorMathType; } protected set { _sensorMathType = value; OnPropertyChanged(); } }
        /// <summary>
        /// Updated only when a 214 or 215 reply carries 11 or more bytes, so after a short reply
        /// they keep whatever an earlier reply left.
        /// </summary>
        private float _cableResistance1, _cableResistance2;
        public float CableResistance1 { get { return _cableResistance1; } protected set { _cableResistance1 = value; OnPropertyChanged(); } }
        public float CableResistance2 { get { return _cableResistance2; } protected set { _cableResistance2 = value; OnPropertyChanged(); } }

        /// <summary>
        /// The 216 decoder fills one of the two sets per reply, chosen by the reply's sensor byte.
        /// </summary>
        private SensorCalcType _sensorCalcType0, _sensorCalcType1;
        private double _kvdA0, _kvdB0, _kvdR0, _kvdA1, _kvdB1, _kvdR1;
        /// <summary>
        /// Коэффициенты КВД первого (0) и второго (1) сенсора
        /// </summary>
        public SensorCalcType SensorCalcType0 { get { return _sensorCalcType0; } protected set { _sensorCalcType0 = value; OnPropertyChanged(); } }
        public double KVDA0 { get { return _kvdA0; } protected set { _kvdA0 = value; OnPropertyChanged(); } }
        public double KVDB0 { get { return _kvdB0; } protected set { _kvdB0 = value; OnPropertyChanged(); } }
        public double KVDR0 { get { return _kvdR0; } protected set { _kvdR0 = value; OnPropertyChanged(); } }
        public SensorCalcType SensorCalcType1 { get { return _sensorCalcType1; } protected set { _sensorCalcType1 = value; OnPropertyChanged(); } }
        public double KVDA1 { get { return _kvdA1; } protected set { _kvdA1 = value; OnPropertyChanged(); } }
        public double KVDB1 { get { return _kvdB1; } protected set { _kvdB1 = value; OnPropertyChanged(); } }
        public double KVDR1 { get { return _kvdR1; } protected set { _kvdR1 = value; OnPropertyChanged(); } }

        private bool _isCJEnabled;
        /// <summary>
        /// Компенсация ХС ТП включена (218)
        /// </summary>
        public bool IsCJEnabled { get { return _isCJEnabled; } protected set { _isCJEnabled = value; OnPropertyChanged(); } }
        /// <summary>
        /// Set from a 222 or 223 reply; only a byte of exactly 1 gives true.
        /// </summary>
        private bool _sensorMalfunctionBit;
        public bool SensorMalfunctionBit { get { return _sensorMalfunctionBit; } protected set { _sensorMalfunctionBit = value; OnPropertyChanged(); } }
        /// <summary>
        /// The loop filter is kept as the raw byte from a 225 or 226 reply, with no scaling.
        /// </summary>
        private byte _loopFilter;
        public byte LoopFilter { get { return _loopFilter; } protected set { _loopFilter = value; OnPropertyChanged(); } }
        private float _peakMinValue, _peakMaxValue;
        /// <summary>
        /// Пиковый детектор: наименьшее и наибольшее значение PV (227)
        /// </summary>
        public float PeakMinValue { get { return _peakMinValue; } protected set { _peakMinValue = value; OnPropertyChanged(); } }
        public float PeakMaxValue { get { return _peakMaxValue; } protected set { _peakMaxValue = value; OnPropertyChanged(); } }

        /// <summary>
        /// The PV pair is written by 229 replies and the SV pair by 237 replies; both use a mode
        /// byte followed by a float.
        /// </summary>
        private DeviceVariableCommand _pvSimulationCommand, _svSimulationCommand;
        private float _pvSimulationValue, _svSimulationValue;
        public DeviceVariableCommand PVSimulationCommand { get { return _pvSimulationCommand; } protected set { _pvSimulationCommand = value; OnPropertyChanged(); } }
        public float PVSimulationValue { get { return _pvSimulationValue; } protected set { _pvSimulationValue = value; OnPropertyChanged(); } }
        public DeviceVariableCommand SVSimulationCommand { get { return _svSimulationCommand; } protected set { _svSimulationCommand = value; OnPropertyChanged(); } }
        public float SVSimulationValue { get { return _svSimulationValue; } protected set { _svSimulationValue = value; OnPropertyChanged(); } }

        /// <summary>
        /// The scaling limits and their type come from 232/233 replies. Density correction is a
        /// separate 4-byte float from 234/235 replies.
        /// </summary>
        private float _scalingMin, _scalingMax, _densityCorrection;
        private ScalingType _scalingType;
        public float ScalingMin { get { return _scalingMin; } protected set { _scalingMin = value; OnPropertyChanged(); } }
        public float ScalingMax { get { return _scalingMax; } protected set { _scalingMax = value; OnPropertyChanged(); } }
        public ScalingType ScalingType { get { return _scalingType; } protected set { _scalingType = value; OnPropertyChanged(); } }
        public float DensityCorrection { get { return _densityCorrection; } protected set { _densityCorrection = value; OnPropertyChanged(); } }

        /// <summary>
        /// Filled from a 242 or 243 reply: the mode byte, then the fixed value as a float at offset
        /// 1.
        /// </summary>
        private CJMode _cjMode;
        private float _cjFixedValue;
        public CJMode CJMode { get { return _cjMode; } protected set { _cjMode = value; OnPropertyChanged(); } }
        public float CJFixedValue { get { return _cjFixedValue; } protected set { _cjFixedValue = value; OnPropertyChanged(); } }

        /// <summary>
        /// Each 246 or 247 reply updates only one of these flags, chosen by its trimpot-type byte.
        /// </summary>
        private bool _trimZeroActiveUser, _trimSpanActiveUser;
        public bool TrimZeroActiveUser { get { return _trimZeroActiveUser; } protected set { _trimZeroActiveUser = value; OnPropertyChanged(); } }
        public bool TrimSpanActiveUser { get { return _trimSpanActiveUser; } protected set { _trimSpanActiveUser = value; OnPropertyChanged(); } }

        /// <summary>
        /// The operational time is a 4-byte unsigned value read from offset 0 of a 64771 reply.
        /// </summary>
        private uint _operationalTime;
        public uint OperationalTime { get { return _operationalTime; } protected set { _operationalTime = value; OnPropertyChanged(); } }

        /// <summary>
        /// Настройки сенсоров 0 и 1 (238-241, 64768, 64770)
        /// </summary>
        public SensorChannel[] Sensors { get; } = { new SensorChannel(), new SensorChannel() };

        /// <summary>
        /// Таблицы калибровки АЦП, по номеру Enums.CalibrationType; 7 и 8 - последние таблицы формы PI001_UP_ISO
        /// </summary>
        public CalibrationADC[] calibrationADC { get; } = { new CalibrationADC(), new CalibrationADC(), new CalibrationADC(), new CalibrationADC(), new CalibrationADC(), new CalibrationADC(), new CalibrationADC(), new CalibrationADC(), new CalibrationADC() };

        /// <summary>
        /// Unlike the device-state properties, this setter is public, and no command in this class
        /// reads or writes it.
        /// </summary>
        private CalibrationType _selectedCalibrationADC;
        public CalibrationType SelectedCalibrationADC { get { return _selectedCalibrationADC; } set { _selectedCalibrationADC = value; OnPropertyChanged(); } }

        /// <summary>
        /// Точки температурной компенсации (температура, значение)
        /// </summary>
        public ObservableCollection<CalibrationPair> CalibrationTemperature { get; } = new ObservableCollection<CalibrationPair>();

        /// <summary>
        /// This property is get-only, so the same InternalParams instance stays for the device's
        /// lifetime and only its Data collection changes.
        /// </summary>
        public InternalParams InternalParams { get; } = new InternalParams();

        /// <summary>
        /// Таблицы пользовательской линеаризации, по номеру Enums.UserCorrectionType
        /// </summary>
        public UserCorrection[] UserCorrection { get; } = { new UserCorrection(), new UserCorrection(), new UserCorrection() };
        #endregion

        /// <summary>
        /// Nothing is transmitted here; the frame is only enqueued. Every typed command overload
        /// returns this true unchanged, whether or not the device later answers.
        /// </summary>
        private bool Send(int command, List<byte> data)
        {
            // The destination address is taken from GetLongAdress() at the moment the request is
            // built.
            _sendMessages.Enqueue(new Frame(GetLongAdress(), command, data));
            // Set to the queue length right after the enqueue; two requests queued back to back
            // leave it at 2 unless something dequeues in between.
            ProcessingCommandCount = _sendMessages.Count;
            return true;
        }

        /// <summary>
        /// Concatenates the parts in argument order into one new list, which fixes the field order
        /// of each request. For example, Pack(Byte(1), SetFloat(a), SetFloat(b)) yields 1 + 4 + 4 =
        /// 9 bytes with the sensor number first.
        /// </summary>
        private static List<byte> Pack(params IEnumerable<byte>[] parts)
        {
            var data = new List<byte>();
            foreach (var part in parts) data.AddRange(part);
            return data;
        }

        /// <summary>
        /// true is sent as 1 and false as 0. This matches the == 1 tests in the reply decoders,
        /// where any byte other than 1 reads back as false.
        /// </summary>
        private static byte[] Byte(bool value) { return new[] { (byte)(value ? 1 : 0) }; }
        /// <summary>
        /// The cast keeps only the low eight bits, so enum values and sensor numbers above 255
        /// wrap; for example, 257 goes out as 1.
        /// </summary>
        private static byte[] Byte(int value) { return new[] { (byte)value }; }

        #region commands
        /// <summary>
        /// A read request carries no data bytes.
        /// </summary>
        public bool C201_ReadSqrtParams() { return Send(201, new List<byte>()); }

        /// <param name="data">точка линейности, отсечка, гистерезис</param>
        public bool C201_ReadSqrtParams(List<byte> data)
        {
            // A reply of fewer than three bytes returns false and leaves all three properties
            // untouched; bytes after the third are ignored.
            if (data.Count < 3) return false;
            SqrtLinear = data[0];
            SqrtCutOff = data[1];
            SqrtHyst = data[2];
            return true;
        }

        /// <summary>
        /// The request is the sensor byte, then the raw and reference floats: 9 bytes. The next
        /// overload omits the sensor byte and sends 8 bytes.
        /// </summary>
        public bool C202_AdjustSensorZero(int sensorNum, float raw, float etalon) { return Send(202, Pack(Byte(sensorNum), Converter.SetFloat(raw), Converter.SetFloat(etalon))); }
        public bool C202_AdjustSensorZero(float raw, float etalon) { return Send(202, Pack(Converter.SetFloat(raw), Converter.SetFloat(etalon))); }
        /// <summary>
        /// The base reply handler ignores the data and reports success; derived classes may
        /// override it to decode their own reply.
        /// </summary>
        public virtual bool C202_AdjustSensorZero(List<byte> data) { return true; }

        /// <summary>
        /// This has the same 9-byte and 8-byte request shapes as 202, but for the span point
        /// instead of the zero point.
        /// </summary>
        public bool C203_AdjustSensorSpan(int sensorNum, float raw, float etalon) { return Send(203, Pack(Byte(sensorNum), Converter.SetFloat(raw), Converter.SetFloat(etalon))); }
        public bool C203_AdjustSensorSpan(float raw, float etalon) { return Send(203, Pack(Converter.SetFloat(raw), Converter.SetFloat(etalon))); }
        public virtual bool C203_AdjustSensorSpan(List<byte> data) { return true; }

        /// <summary>
        /// The request is the single sensor byte.
        /// </summary>
        public bool C204_GetRawSensor(int sensorNum) { return Send(204, Pack(Byte(sensorNum))); }

        /// <param name="data">номер сенсора, значение[4]</param>
        public virtual bool C204_GetRawSensor(List<byte> data)
        {
            // The reply needs the sensor byte plus four value bytes. The sensor byte at offset 0
            // is skipped, so a reading for either sensor lands in the single RawPV.
            if (data.Count < 5) return false;
            RawPV = Converter.GetFloat(data.ToArray(), 1);
            return true;
        }

        /// <summary>
        /// The sensor byte is sent with this overload and omitted by the next one.
        /// </summary>
        public bool C205_ResetSensorAdjust(int sensorNum) { return Send(205, Pack(Byte(sensorNum))); }
        public bool C205_ResetSensorAdjust() { return Send(205, new List<byte>()); }
        public virtual bool C205_ResetSensorAdjust(List<byte> data) { return true; }

        /// <summary>
        /// The reset request carries no data, and the reply overload below ignores whatever comes
        /// back.
        /// </summary>
        public bool C206_ResetToFactory() { return Send(206, new List<byte>()); }
        public bool C206_ResetToFactory(List<byte> data) { return true; }

        public bool C207_ReadLoopErrorHighValue() { return Send(207, new List<byte>()); }

        /// <param name="data">ток[4], мА</param>
        public bool C207_ReadLoopErrorHighValue(List<byte> data)
        {
            // A reply shorter than one float returns false and keeps the previous value.
            if (data.Count < 4) return false;
            LoopErrorHightValue = Converter.GetFloat(data.ToArray(), 0);
            return true;
        }

        /// <summary>
        /// The value goes out as a single 4-byte float.
        /// </summary>
        public bool C208_WriteLoopErrorHighValue(float value) { return Send(208, Pack(Converter.SetFloat(value))); }
        /// <summary>
        /// The write reply has the read reply's layout, so the 207 decoder handles it and refreshes
        /// the property with the value echoed back.
        /// </summary>
        public bool C208_WriteLoopErrorHighValue(List<byte> data) { return C207_ReadLoopErrorHighValue(data); }

        public bool C210_ReadDeviceAdditionalInfo() { return Send(210, new List<byte>()); }

        /// <param name="data">CRC ПО[2], CRC метрологической части[2], тип выхода; далее своё у каждого устройства</param>
        public virtual bool C210_ReadDeviceAdditionalInfo(List<byte> data)
        {
            // The first five bytes are common to all devices: two 16-bit CRCs at offsets 0 and 2,
            // and the output type at offset 4. A 4-byte reply fails without touching any property.
            if (data.Count < 5) return false;
            FWCRC = Converter.GetUint16(data.ToArray(), 0);
            FW_MetrologCRC = Converter.GetUint16(data.ToArray(), 2);
            OutputType = (OutputType)data[4];
            return true;
        }

        /// <summary>
        /// The password goes out as a 4-byte unsigned value, and the reply is not decoded.
        /// </summary>
        public bool C213_Write_WriteProtection(uint password) { return Send(213, Pack(Converter.SetUInt(password))); }
        public bool C213_Write_WriteProtection(List<byte> data) { return true; }

        public bool C214_ReadSensorSettings() { return Send(214, new List<byte>()); }

        /// <param name="data">тип ЧЭ, схема подключения, мат. ф-ция двух ЧЭ[, сопротивление линии 1[4], 2[4]]</param>
        public bool C214_ReadSensorSettings(List<byte> data)
        {
            // Three bytes are the minimum; with fewer, the method returns false and no property
            // changes.
            if (data.Count < 3) return false;
            SensorType = (SensorType)data[0];
            SensorConnectionScheme = (SensorConnectionScheme)data[1];
            SensorMathType = (SensorMathType)data[2];
            // The resistances are decoded only when both floats are present: 3 + 4 + 4 = 11 bytes.
            // A reply of 3 to 10 bytes updates the three enums and leaves the previous resistances
            // in place.
            if (data.Count >= 11)
            {
                CableResistance1 = Converter.GetFloat(data.ToArray(), 3);
                CableResistance2 = Converter.GetFloat(data.ToArray(), 7);
            }
            return true;
        }

        /// <summary>
        /// The short form sends 3 bytes, matching the shortest reply that 214 accepts.
        /// </summary>
        public bool C215_WriteSensorSettings(SensorType type, SensorConnectionScheme scheme, SensorMathType math)
        {
            return Send(215, Pack(Byte((int)type), Byte((int)scheme), Byte((int)math)));
        }

        /// <summary>
        /// The long form appends both cable resistances, 11 bytes in all, matching the reply length
        /// at which 214 decodes them.
        /// </summary>
        public bool C215_WriteSensorSettings(SensorType type, SensorConnectionScheme scheme, SensorMathType math, float cableResistance1, float cableResistance2)
        {
            return Send(215, Pack(Byte((int)type), Byte((int)scheme), Byte((int)math), Converter.SetFloat(cableResistance1), Converter.SetFloat(cableResistance2)));
        }

        public bool C215_WriteSensorSettings(List<byte> data) { return C214_ReadSensorSettings(data); }

        /// <summary>
        /// The request is the sensor byte; the next overload sends no data.
        /// </summary>
        public bool C216_ReadKVD(int sensorNum) { return Send(216, Pack(Byte(sensorNum))); }
        public bool C216_ReadKVD() { return Send(216, new List<byte>()); }

        /// <param name="data">номер сенсора (1, 2), тип расчета, A[8], B[8], R0[8]</param>
        public virtual bool C216_ReadKVD(List<byte> data)
        {
            // A reply needs 26 bytes: the sensor byte, the calculation type, and three 8-byte
            // doubles at offsets 2, 10 and 18.
            if (data.Count < 26) return false;
            var buf = data.ToArray();
            // Only a sensor byte of 2 selects the second set. A 1, or any other value such as 0 or
            // 3, fills the first set; for example, a reply starting with 0x02 writes KVDA1 from
            // bytes 2 to 9.
            if (data[0] == 2)
            {
                SensorCalcType1 = (SensorCalcType)data[1];
                KVDA1 = Converter.GetDouble(buf, 2);
                KVDB1 = Converter.GetDouble(buf, 10);
                KVDR1 = Converter.GetDouble(buf, 18);
            }
            else
            {
                SensorCalcType0 = (SensorCalcType)data[1];
                KVDA0 = Converter.GetDouble(buf, 2);
                KVDB0 = Converter.GetDouble(buf, 10);
                KVDR0 = Converter.GetDouble(buf, 18);
            }
            return true;
        }

        /// <summary>
        /// The request is 26 bytes: the sensor byte, the type byte and three doubles, the same
        /// layout the 216 reply has.
        /// </summary>
        public bool C217_WriteKVD(int sensorNum, SensorCalcType calcType, double a, double b, double r0)
        {
            return Send(217, Pack(Byte(sensorNum), Byte((int)calcType), Converter.SetDouble(a), Converter.SetDouble(b), Converter.SetDouble(r0)));
        }

        /// <summary>
        /// Without the sensor byte the request is 25 bytes.
        /// </summary>
        public bool C217_WriteKVD(SensorCalcType calcType, double a, double b, double r0)
        {
            return Send(217, Pack(Byte((int)calcType), Converter.SetDouble(a), Converter.SetDouble(b), Converter.SetDouble(r0)));
        }

        /// <summary>
        /// This calls C216_ReadKVD virtually, so an override of the 216 decoder also decides how
        /// this reply is decoded unless this method is overridden as well.
        /// </summary>
        public virtual bool C217_WriteKVD(List<byte> data) { return C216_ReadKVD(data); }

        public bool C218_SetCJ(bool enable) { return Send(218, Pack(Byte(enable))); }

        public bool C218_SetCJ(List<byte> data)
        {
            // An empty reply returns false. Otherwise only a first byte of exactly 1 enables the
            // flag, so a byte of 2 reads as false.
            if (data.Count < 1) return false;
            IsCJEnabled = data[0] == 1;
            return true;
        }

        /// <summary>
        /// The three bytes are sent in the same order the 201 reply returns them.
        /// </summary>
        public bool C221_WriteSqrtParams(byte linear, byte cutOff, byte hyst) { return Send(221, new List<byte> { linear, cutOff, hyst }); }
        public bool C221_WriteSqrtParams(List<byte> data) { return C201_ReadSqrtParams(data); }

        public bool C222_ReadSensorMalfunctionBit() { return Send(222, new List<byte>()); }

        public bool C222_ReadSensorMalfunctionBit(List<byte> data)
        {
            if (data.Count < 1) return false;
            // Only a byte of exactly 1 sets the bit; any other value clears it.
            SensorMalfunctionBit = data[0] == 1;
            return true;
        }

        public bool C223_WriteSensorMalfunctionBit(bool value) { return Send(223, Pack(Byte(value))); }
        public bool C223_WriteSensorMalfunctionBit(List<byte> data) { return C222_ReadSensorMalfunctionBit(data); }

        /// <summary>
        /// The request is 8 bytes: the lower limit, then the upper limit.
        /// </summary>
        public bool C224_WriteForcePVRangeValue(float lower, float upper) { return Send(224, Pack(Converter.SetFloat(lower), Converter.SetFloat(upper))); }

        /// <param name="data">нижний предел[4], верхний предел[4]</param>
        public bool C224_WriteForcePVRangeValue(List<byte> data)
        {
            // Both limits go into PVLowerValue and PVUpperValue, which are inherited from
            // CommonDevice, so this reply overwrites the range values stored there.
            if (data.Count < 8) return false;
            PVLowerValue = Converter.GetFloat(data.ToArray(), 0);
            PVUpperValue = Converter.GetFloat(data.ToArray(), 4);
            return true;
        }

        public bool C225_ReadLoopFilter() { return Send(225, new List<byte>()); }

        public bool C225_ReadLoopFilter(List<byte> data)
        {
            // The first reply byte is stored as it is; bytes after it are ignored.
            if (data.Count < 1) return false;
            LoopFilter = data[0];
            return true;
        }

        /// <summary>
        /// The request is the single filter byte, the same layout the 225 reply has.
        /// </summary>
        public bool C226_WriteLoopFilter(byte value) { return Send(226, new List<byte> { value }); }
        public bool C226_WriteLoopFilter(List<byte> data) { return C225_ReadLoopFilter(data); }

        public bool C227_ReadPeakDetector() { return Send(227, new List<byte>()); }

        /// <param name="data">минимум[4], максимум[4]</param>
        public bool C227_ReadPeakDetector(List<byte> data)
        {
            // The reply has two floats: the minimum at offset 0 and the maximum at offset 4.
            // Anything shorter than 8 bytes is rejected.
            if (data.Count < 8) return false;
            PeakMinValue = Converter.GetFloat(data.ToArray(), 0);
            PeakMaxValue = Converter.GetFloat(data.ToArray(), 4);
            return true;
        }

        /// <summary>
        /// The reset request has no data, and its reply is not decoded.
        /// </summary>
        public bool C228_ResetPeakDetector() { return Send(228, new List<byte>()); }
        public bool C228_ResetPeakDetector(List<byte> data) { return true; }

        /// <summary>
        /// The request is the mode byte followed by the simulated value as a float, 5 bytes.
        /// </summary>
        public bool C229_SetPVSimulationValue(DeviceVariableCommand command, float value) { return Send(229, Pack(Byte((int)command), Converter.SetFloat(value))); }

        /// <param name="data">режим, значение[4]</param>
        public bool C229_SetPVSimulationValue(List<byte> data)
        {
            // The mode is at offset 0 and the value at offset 1; a reply shorter than 5 bytes
            // changes neither.
            if (data.Count < 5) return false;
            PVSimulationCommand = (DeviceVariableCommand)data[0];
            PVSimulationValue = Converter.GetFloat(data.ToArray(), 1);
            return true;
        }

        public bool C232_ReadScalingParams() { return Send(232, new List<byte>()); }

        /// <param name="data">минимум[4], максимум[4], единица</param>
        public bool C232_ReadScalingParams(List<byte> data)
        {
            // The reply is 9 bytes: the minimum and maximum floats at offsets 0 and 4, then the
            // scaling-type byte at offset 8.
            if (data.Count < 9) return false;
            ScalingMin = Converter.GetFloat(data.ToArray(), 0);
            ScalingMax = Converter.GetFloat(data.ToArray(), 4);
            ScalingType = (ScalingType)data[8];
            return true;
        }

        /// <summary>
        /// The request layout matches the 232 reply, so the 233 reply can reuse that decoder.
        /// </summary>
        public bool C233_WriteScalingParams(float min, float max, ScalingType type) { return Send(233, Pack(Converter.SetFloat(min), Converter.SetFloat(max), Byte((int)type))); }
        public bool C233_WriteScalingParams(List<byte> data) { return C232_ReadScalingParams(data); }

        public bool C234_ReadDensityCorrection() { return Send(234, new List<byte>()); }

        public bool C234_ReadDensityCorrection(List<byte> data)
        {
            // The reply is one float at offset 0; anything shorter returns false.
            if (data.Count < 4) return false;
            DensityCorrection = Converter.GetFloat(data.ToArray(), 0);
            return true;
        }

        public bool C235_WriteDensityCorrection(float value) { return Send(235, Pack(Converter.SetFloat(value))); }
        public bool C235_WriteDensityCorrection(List<byte> data) { return C234_ReadDensityCorrection(data); }

        /// <summary>
        /// This read is sent with no data, and the reply handler below accepts any reply without
        /// decoding it.
        /// </summary>
        public bool C236_ReadSvSensorSettings() { return Send(236, new List<byte>()); }
        public bool C236_ReadSvSensorSettings(List<byte> data) { return true; }

        /// <summary>
        /// This has the same 5-byte mode-and-value layout as 229, but updates the SV simulation
        /// properties instead of the PV ones.
        /// </summary>
        public bool C237_SetSVSimulationValue(DeviceVariableCommand command, float value) { return Send(237, Pack(Byte((int)command), Converter.SetFloat(value))); }

        public bool C237_SetSVSimulationValue(List<byte> data)
        {
            if (data.Count < 5) return false;
            SVSimulationCommand = (DeviceVariableCommand)data[0];
            SVSimulationValue = Converter.GetFloat(data.ToArray(), 1);
            return true;
        }

        /// <summary>
        /// The request is 17 bytes: the sensor byte, min and max as signed 32-bit values, then span
        /// and UID as unsigned 32-bit values. This is the layout C239 decodes.
        /// </summary>
        public bool C238_WriteSensorInfo(int sensorNum, int min, int max, uint span, uint uid)
        {
            return Send(238, Pack(Byte(sensorNum), Converter.SetInt(min), Converter.SetInt(max), Converter.SetUInt(span), Converter.SetUInt(uid)));
        }

        public bool C238_WriteSensorInfo(List<byte> data) { return C239_ReadSensorInfo(data); }

        public bool C239_ReadSensorInfo(int sensorNum) { return Send(239, Pack(Byte(sensorNum))); }

        /// <param name="data">номер сенсора, минимум[4], максимум[4], мин. диапазон[4], серийный номер[4]</param>
        public bool C239_ReadSensorInfo(List<byte> data)
        {
            // Here sensor numbers are 0-based and only 0 and 1 are accepted, because the byte
            // indexes Sensors directly. Compare 216, where 2 means the second sensor.
            if (data.Count < 17 || data[0] > 1) return false;
            var buf = data.ToArray();
            var sensor = Sensors[data[0]];
            // Min and max are read with the unsigned decoder and cast to int. The unchecked cast
            // turns values above 0x7FFFFFFF negative; for example, 0xFFFFFFFB becomes -5.
            sensor.InfoMin = (int)Converter.GetUint32(buf, 1);
            sensor.InfoMax = (int)Converter.GetUint32(buf, 5);
            sensor.InfoSpan = Converter.GetUint32(buf, 9);
            sensor.InfoUID = Converter.GetUint32(buf, 13);
            return true;
        }

        /// <summary>
        /// The request is 8 bytes: sensor, type, scheme and calculation-type bytes, then the cable
        /// resistance as a float.
        /// </summary>
        public bool C240_WriteSensorSettings(int sensorNum, SensorType type, SensorResistanceConnectionScheme scheme, SensorCalcType calcType, float cableResistance)
        {
            return Send(240, Pack(Byte(sensorNum), Byte((int)type), Byte((int)scheme), Byte((int)calcType), Converter.SetFloat(cableResistance)));
        }

        public bool C240_WriteSensorSettings(List<byte> data) { return C241_ReadSensorSettings(data); }

        public bool C241_ReadSensorSettings(int sensorNum) { return Send(241, Pack(Byte(sensorNum))); }

        /// <param name="data">номер сенсора, тип ЧЭ, схема подключения, тип расчета, сопротивление линии[4]</param>
        public bool C241_ReadSensorSettings(List<byte> data)
        {
            // The reply needs 4 bytes of settings plus the float at offset 4, and a sensor byte of
            // 0 or 1.
            if (data.Count < 8 || data[0] > 1) return false;
            var sensor = Sensors[data[0]];
            sensor.Type = (SensorType)data[1];
            sensor.ConnectionScheme = (SensorResistanceConnectionScheme)data[2];
            sensor.CalcType = (SensorCalcType)data[3];
            sensor.CableResistance = Converter.GetFloat(data.ToArray(), 4);
            return true;
        }

        /// <summary>
        /// The request is the mode byte plus the fixed value as a float, the layout the 243 reply
        /// has.
        /// </summary>
        public bool C242_WriteCJSettings(CJMode mode, float fixedValue) { return Send(242, Pack(Byte((int)mode), Converter.SetFloat(fixedValue))); }
        public bool C242_WriteCJSettings(List<byte> data) { return C243_ReadCJSettings(data); }

        public bool C243_ReadCJSettings() { return Send(243, new List<byte>()); }

        /// <param name="data">режим, фиксированное значение[4]</param>
        public bool C243_ReadCJSettings(List<byte> data)
        {
            // A reply shorter than 5 bytes leaves both CJMode and CJFixedValue unchanged.
            if (data.Count < 5) return false;
            CJMode = (CJMode)data[0];
            CJFixedValue = Converter.GetFloat(data.ToArray(), 1);
            return true;
        }

        public bool C244_ReadMathFunction() { return Send(244, new List<byte>()); }

        public bool C244_ReadMathFunction(List<byte> data)
        {
            // This writes the same SensorMathType property that 214 fills, so whichever reply
            // arrives last wins.
            if (data.Count < 1) return false;
            SensorMathType = (SensorMathType)data[0];
            return true;
        }

        /// <summary>
        /// Запись мат. функции двух сенсоров: пара к 244, как 246/247 и 251/252
        /// </summary>
        public bool C245_WriteMathFunction(SensorMathType mode) { return Send(245, Pack(Byte((int)mode))); }
        public bool C245_WriteMathFunction(List<byte> data) { return C244_ReadMathFunction(data); }

        /// <summary>
        /// The request is the trimpot-type byte.
        /// </summary>
        public bool C246_ReadTrimpot(TrimPotType type) { return Send(246, Pack(Byte((int)type))); }

        /// <param name="data">подстроечный резистор, активен у пользователя</param>
        public bool C246_ReadTrimpot(List<byte> data)
        {
            if (data.Count < 2) return false;
            // Only TRIMPOT_SPAN selects the span flag; any other type byte updates the zero flag.
            if ((TrimPotType)data[0] == TrimPotType.TRIMPOT_SPAN)
                TrimSpanActiveUser = data[1] == 1;
            else
                TrimZeroActiveUser = data[1] == 1;
            return true;
        }

        /// <summary>
        /// The request is the type byte and the flag byte, the same layout the 246 reply has.
        /// </summary>
        public bool C247_WriteTrimpot(TrimPotType type, bool userActive) { return Send(247, Pack(Byte((int)type), Byte(userActive))); }
        public bool C247_WriteTrimpot(List<byte> data) { return C246_ReadTrimpot(data); }

        public bool C248_ReadUserCorrectionTable(UserCorrectionType type) { return Send(248, Pack(Byte((int)type))); }

        /// <param name="data">таблица, число точек, точки (X[4], Y[4])</param>
        public bool C248_ReadUserCorrectionTable(List<byte> data)
        {
            // This rejects a table index outside UserCorrection and any reply shorter than the
            // 2-byte header plus eight bytes per declared point. For example, 3 points need 2 + 3
            // * 8 = 26 bytes.
            if (data.Count < 2 || data[0] >= UserCorrection.Length || data.Count < 2 + data[1] * 8) return false;
            var table = UserCorrection[data[0]];
            var buf = data.ToArray();
            // The count comes from reply byte 1. Point i then reads X at 2 + 8i and Y at 6 + 8i,
            // so point 1 reads X at offset 10 and Y at offset 14.
            table.Count = data[1];
            for (int i = 0; i < table.Count; i++)
            {
                table.Points[i].X = Converter.GetFloat(buf, 2 + i * 8);
                table.Points[i].Y = Converter.GetFloat(buf, 6 + i * 8);
            }
            return true;
        }

        /// <summary>
        /// This sends the table held in UserCorrection, so its points and Count must be set there
        /// before the call. The request is laid out like the 248 reply: table, count, then X and Y
        /// for each point.
        /// </summary>
        public bool C249_WriteUserCorrectionTable(UserCorrectionType type)
        {
            // The enum value indexes the array directly, so it must be 0, 1 or 2.
            var table = UserCorrection[(int)type];
            var data = Pack(Byte((int)type), Byte(table.Count));
            for (int i = 0; i < table.Count; i++)
                data.AddRange(Pack(Converter.SetFloat(table.Points[i].X), Converter.SetFloat(table.Points[i].Y)));
            return Send(249, data);
        }

        public bool C249_WriteUserCorrectionTable(List<byte> data) { return C248_ReadUserCorrectionTable(data); }

        /// <summary>
        /// The request is the table byte and the point index byte.
        /// </summary>
        public bool C250_ReadUserCorrectionRawValue(UserCorrectionType type, int point) { return Send(250, Pack(Byte((int)type), Byte(point))); }

        /// <param name="data">таблица, номер точки, значение[4]</param>
        public bool C250_ReadUserCorrectionRawValue(List<byte> data)
        {
            // The table byte is bounds-checked here; the point byte is checked further down. The
            // 4-byte value starts at offset 2.
            if (data.Count < 6 || data[0] >= UserCorrection.Length) return false;
            var table = UserCorrection[data[0]];
            table.CurrentMeasured = Converter.GetFloat(data.ToArray(), 2);
            // The measured value always goes into CurrentMeasured, and the point index into
            // ReadIndex.
            table.ReadIndex = data[1];
            // The value is copied into the point's X only when the index is below Points.Count. If
            // Points holds 5 entries, an index of 5 updates only CurrentMeasured and ReadIndex.
            if (data[1] < table.Points.Count)
                table.Points[data[1]].X = table.CurrentMeasured;
            return true;
        }

        public bool C251_ReadUserCorrectionState(UserCorrectionType type) { return Send(251, Pack(Byte((int)type))); }

        /// <param name="data">таблица, включена</param>
        public bool C251_ReadUserCorrectionState(List<byte> data)
        {
            if (data.Count < 2 || data[0] >= UserCorrection.Length) return false;
            // Only a state byte of exactly 1 enables the table.
            UserCorrection[data[0]].IsEnabled = data[1] == 1;
            return true;
        }

        /// <summary>
        /// The write request has the layout of the 251 reply, so the 252 reply reuses that decoder.
        /// </summary>
        public bool C252_WriteUserCorrectionState(UserCorrectionType type, bool enabled) { return Send(252, Pack(Byte((int)type), Byte(enabled))); }
        public bool C252_WriteUserCorrectionState(List<byte> data) { return C251_ReadUserCorrectionState(data); }

        public bool C64768_ReadDriftSettings(int sensorNum) { return Send(64768, Pack(Byte(sensorNum))); }

        /// <param name="data">номер сенсора, режим, правило сигнализации, уставка[4]</param>
        public bool C64768_ReadDriftSettings(List<byte> data)
        {
            // The reply is 7 bytes: sensor, mode and alarm-rule bytes, then the set point as a
            // float at offset 3. The sensor byte must be 0 or 1.
            if (data.Count < 7 || data[0] > 1) return false;
            var sensor = Sensors[data[0]];
            sensor.DriftMode = (DriftMode)data[1];
            sensor.DriftAlarmRule = (DriftAlarmRule)data[2];
            sensor.DriftSetPoint = Converter.GetFloat(data.ToArray(), 3);
            return true;
        }

        public bool C64770_ReadDriftDiagnostic(int sensorNum) { return Send(64770, Pack(Byte(sensorNum))); }

        /// <param name="data">номер сенсора, состояние</param>
        public bool C64770_ReadDriftDiagnostic(List<byte> data)
        {
            // The status byte goes into the channel picked by the 0-based sensor byte.
            if (data.Count < 2 || data[0] > 1) return false;
            Sensors[data[0]].DriftStatus = (DriftStatus)data[1];
            return true;
        }

        public bool C64771_ReadOperationalTime() { return Send(64771, new List<byte>()); }

        /// <param name="data">время наработки[4]</param>
        public bool C64771_ReadOperationalTime(List<byte> data)
        {
            // A reply shorter than 4 bytes keeps the previous operational time.
            if (data.Count < 4) return false;
            OperationalTime = Converter.GetUint32(data.ToArray(), 0);
            return true;
        }

        /// <summary>
        /// The page number is sent as one byte, so pages above 255 wrap.
        /// </summary>
        public bool C64772_ReadEventLogPage(int page) { return Send(64772, Pack(Byte(page))); }

        /// <summary>
        /// The reset is sent with no data, and its reply is accepted without being decoded.
        /// </summary>
        public bool C64773_ResetEventLog() { return Send(64773, new List<byte>()); }
        public bool C64773_ResetEventLog(List<byte> data) { return true; }
        #endregion
    }

    /// <summary>
    /// Таблица калибровки АЦП: точки (АЦП, эталон), их число и температура калибровки
    /// </summary>
    public class CalibrationADC : HIDDevice.CalibrationADC
    {
        /// <summary>
        /// Returns the base class's Data on every get, so this is only another name for that
        /// collection.
        /// </summary>
        public ObservableCollection<CalibrationPair> CalibrationAdcData { get { return Data; } }
    }

    /// <summary>
    /// Внутренние параметры устройства
    /// </summary>
    public class InternalParams
    {
        /// <summary>
        /// The collection starts empty, and nothing in SpecialDevice adds to it.
        /// </summary>
        public ObservableCollection<OneParam> Data { get; } = new ObservableCollection<OneParam>();
    }

    public class OneParam
    {
        public OneParamEnums.Type Type { get; set; }
        public bool IsReadOnly { get; set; }
    }

    /// <summary>
    /// Настройки одного сенсора
    /// </summary>
    public class SensorChannel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns the value and raises PropertyChanged on every set, even when the new value
        /// equals the old one. Re-decoding an unchanged reply therefore still notifies listeners.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string prop = "")
        {
            field = value;
            // CallerMemberName supplies the calling property's name, so each setter reports itself
            // without a string literal.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Type, scheme, calculation type and cable resistance are filled by 241/240 replies. The
        /// Info fields come from 239/238 replies, drift settings from 64768 replies, and drift
        /// status from 64770 replies.
        /// </summary>
        private SensorType _type;
        private SensorResistanceConnectionScheme _connectionScheme;
        private SensorCalcType _calcType;
        private float _cableResistance, _driftSetPoint;
        private int _infoMin, _infoMax;
        private uint _infoSpan, _infoUID;
        private DriftMode _driftMode;
        private DriftAlarmRule _driftAlarmRule;
        private DriftStatus _driftStatus;

        public SensorType Type { get { return _type; } set { Set(ref _type, value); } }
        public SensorResistanceConnectionScheme ConnectionScheme { get { return _connectionScheme; } set { Set(ref _connectionScheme, value); } }
        public SensorCalcType CalcType { get { return _calcType; } set { Set(ref _calcType, value); } }
        public float CableResistance { get { return _cableResistance; } set { Set(ref _cableResistance, value); } }
        public int InfoMin { get { return _infoMin; } set { Set(ref _infoMin, value); } }
        public int InfoMax { get { return _infoMax; } set { Set(ref _infoMax, value); } }
        public uint InfoSpan { get { return _infoSpan; } set { Set(ref _infoSpan, value); } }
        public uint InfoUID { get { return _infoUID; } set { Set(ref _infoUID, value); } }
        public DriftMode DriftMode { get { return _driftMode; } set { Set(ref _driftMode, value); } }
        public DriftAlarmRule DriftAlarmRule { get { return _driftAlarmRule; } set { Set(ref _driftAlarmRule, value); } }
        public float DriftSetPoint { get { return _driftSetPoint; } set { Set(ref _driftSetPoint, value); } }
        public DriftStatus DriftStatus { get { return _driftStatus; } set { Set(ref _driftStatus, value); } }
    }
}
