/*
 * Turns button clicks into numbered field-bus commands on one device object, with results reaching
 * the screen through data binding. Assigning HartDevice wires the internal-parameter grid and the
 * calibration tables to that device, enables cross-thread updates of the bound collections and
 * sends a first batch of reads. After that, every handler casts the same object to
 * UniversalDevice, CommonDevice or SpecialDevice and calls one or more commands in sequence. Write
 * handlers parse all text inputs first inside a try block, so a parse failure shows a message box,
 * logs an error and sends nothing. Sensor zero and span trims run through a modal measurement
 * window that calls back into ReadRawPV and AdjustPV.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

using MainApp.Converters;

using Hart;
using Hart.CommonCommands;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;
using Hart.SpecialCommands;
using Xceed.Wpf.Toolkit.Primitives;
using Xceed.Wpf.Toolkit;
using MessageBox = System.Windows.MessageBox;

namespace MainApp.Forms
{
    public partial class PI001_UP_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Starts as a plain Device, but the handlers and the setter cast it to SpecialDevice and
        /// the other device classes, so a device of those types has to be assigned before any
        /// button is used.
        /// </summary>
        private Device _hd = new Device();
        /// <summary>
        /// Assigning a device primes the whole form: the internal-parameter grid gets the device's
        /// InternalParams, each of the four calibration tables gets its own lock, and then seven
        /// reads fill the tabs. The casts require a SpecialDevice whose calibrationADC has at least
        /// four entries; anything else throws here.
        /// </summary>
        public Device HartDevice
        {
            get { return _hd; }
            set
            {
                _hd = value;
                dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;
                // далее для возможности изменений из другого потока
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, _lock);
                // Index i of calibrationADC is paired with its own lock object, so another
                // calibration set would need its own lock field and its own line here.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                ((SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();
                ((UniversalDevice)_hd).C013_ReadTDD();
                ((UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((UniversalDevice)_hd).C014_ReadPVSensorInfo();
                ((UniversalDevice)_hd).C015_ReadDeviceInfo();
                ((SpecialDevice)_hd).C214_ReadSensorSettings();
            }
        }
        /// <summary>
        /// WPF takes these locks while it reads the synchronized collections, so code that changes
        /// those collections off the UI thread has to lock the same object.
        /// </summary>
        private object _lock = new object();
        private object _lockNothing = new object();
        private object _lockThermopair = new object();
        private object _lockCompenstion = new object();
        private object _lockResistance = new object();
        /// <summary>
        /// Index of the calibration table's current row; -1 means no row is current.
        /// </summary>
        private int calibrationADCSelectedRow = -1;

        public PI001_UP_Form()
        {
            InitializeComponent();
            // Polling addresses 0 to 63 are added in order, so an item's SelectedIndex equals its
            // address and BSetPollingAddr_Click can send the index directly.
            for (int i = 0; i < 64; i++)
            {
                ComboBoxItem it = new ComboBoxItem();
                it.Content = i.ToString();
                it.HorizontalAlignment = HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(it);
            }
            // The factory tab starts disabled and collapsed; nothing in this class turns it back
            // on.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Refreshes the general tab: tag, descriptor and date first, then the message.
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        /// <summary>
        /// Sends tag, descriptor and date in one command and the message in a second one. With no
        /// date picked the user is asked for one, and nothing is sent.
        /// </summary>
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            if (dpDate.SelectedDate == null)
            {
                MessageBox.Show("Выберете дату");
                return;
            }
            ((UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
            ((UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
        }

        /// <summary>
        /// Reads primary value, loop current and percent of range, then eight device variables
        /// requested by code in the listed order, then the PV sensor info.
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((UniversalDevice)HartDevice).C009_ReadDeviceVariablesWStatus(new byte[] { 246, 247, 248, 249,
                4, 5, 244, 245});
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// All three numbers and the transfer function are read before anything is sent, so bad
        /// text in any field leaves the device untouched. The writes then go out in the order
        /// range, damping, transfer function. The combo shows enum descriptions, which are mapped
        /// back to a TransferFunction value; an empty selection makes SelectedValue null and lands
        /// in the catch block.
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float lower = TextParser.GetFloat(tbPVLowerValue.Text);
                float upper = TextParser.GetFloat(tbPVUpperValue.Text);
                float dump = TextParser.GetFloat(tbPVDempferValue.Text);
                TransferFunction transferFunction = Enums.GetValueFromDescription<TransferFunction>(cbTransferFunction.SelectedValue.ToString());
                ((CommonDevice)HartDevice).C035_WritePVRangeValue(lower, upper);
                ((CommonDevice)HartDevice).C034_WritePVDempferValue(dump);
                ((CommonDevice)HartDevice).C047_WritePVTransferFunction(transferFunction);
            }
            catch (Exception ex)
            {
                // The user sees the exception text, while the log gets a fixed message naming the
                // operation; every write handler below follows the same pattern.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        /// <summary>
        /// The device takes its present measured value as the new lower range value; the form sends
        /// no number.
        /// </summary>
        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C037_SetPVLowerRange();
        }

        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C036_SetPVUpperRange();
        }

        /// <summary>
        /// Under the HART convention, a fixed current of 0 leaves fixed-current mode and lets the
        /// loop follow the measurement again.
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
        }

        /// <summary>
        /// The button Tag selects a fixed loop current in milliamperes: 5 gives 4, 6 gives 8, 7
        /// gives 12, 8 gives 16 and 9 gives 20, while 0 sends 0. Any other Tag matches no case and
        /// sends nothing.
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            switch (Convert.ToByte((sender as Button).Tag)) {
                case 0:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
                    break;
                case 5:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(4);
                    break;
                case 6:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(8);
                    break;
                case 7:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(12);
                    break;
                case 8:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(16);
                    break;
                case 9:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(20);
                    break;
            }
        }

        /// <summary>
        /// Any value the parser accepts is sent as the fixed current, including 0, which leaves
        /// fixed mode just like the disable button.
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float value = TextParser.GetFloat(tbSettedSource.Text);
                ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        /// <summary>
        /// The confirmation defaults to No, so pressing Enter on the dialog leaves the device
        /// untouched.
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно",
                "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (result == MessageBoxResult.Yes)
              ((SpecialDevice)HartDevice).C206_ResetToFactory();
        }

        /// <summary>
        /// The selected index is the address itself, 0 to 63. With nothing selected, an exception
        /// is thrown on purpose so that the shared message box and log path reports it.
        /// </summary>
        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    ((UniversalDevice)HartDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                }
                else
                {
                    throw new Exception("Номер канала");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        /// <summary>
        /// Accepts 0 to 16777215, the range of 24 bits. 16777216 is rejected by the check, while
        /// negative or non-numeric text already fails in Convert.ToUInt32. A value that passes
        /// always fits in int, so the cast does not change it.
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                uint a = Convert.ToUInt32(tbAssemblyNum.Text);
                if (a >= 16777216)
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)a);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// The combo index serves both as the CalibrationType value and as the index into
        /// calibrationADC, so the combo items, the enum order and the array order must match. The
        /// null checks let the handler run even when the later controls do not exist yet. The
        /// table, the temperature box and the point counter all switch to the chosen calibration
        /// set; the counter allows up to 10 points for CalibrationADCNothing and up to 5 for every
        /// other type.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)HartDevice).SelectedCalibrationADC = (CalibrationType)cbCalibrationADCType.SelectedIndex;
            if (nudCalibrationAdcCount != null) ((IntegerUpDown)nudCalibrationAdcCount).Maximum =
                ((SpecialDevice)HartDevice).SelectedCalibrationADC == CalibrationType.NOTHING ? 10 : 5;
            if (tbCalibrationADCTemperature != null)
            {
                tbCalibrationADCTemperature.DataContext = ((SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                tbCalibrationADCTemperature.UpdateLayout();
            }
            if (nudCalibrationAdcCount != null)
            {
                nudCalibrationAdcCount.DataContext = ((SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                nudCalibrationAdcCount.UpdateLayout();
            }
            if (dgCalibrationADC != null)
            {
                dgCalibrationADC.DataContext = ((SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                dgCalibrationADC.UpdateLayout();
            }
        }

        private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// CurrentItem is the row that has focus, which is not always the selected one; IndexOf
        /// returns -1 when it is null.
        /// </summary>
        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }
        #region ОТМЕТКИ_ВХОДА
        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C214_ReadSensorSettings();
        }

        /// <summary>
        /// Each of the three combos is checked first and an empty one returns with its own message
        /// before any parsing. Then the cable resistances are parsed, the combo descriptions are
        /// mapped back to enum values, and all five settings go out in one command.
        /// </summary>
        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            if (cbSensorType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете правильный тип ЧЭ");
                return;
            }
            if (cbSensorConnectionSheme.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете правильный тип подключения ЧЭ");
                return;
            }
            if (cbSensorMathType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете правильный тип мат. ф-ции для двух ЧЭ");
                return;
            }

            try
            {
                float r1 = TextParser.GetFloat(tbCableResistance1.Text);
                float r2 = TextParser.GetFloat(tbCableResistance2.Text);
                ((SpecialDevice)HartDevice).C215_WriteSensorSettings(Hart.UniversalCommands.Enums.GetValueFromDescription<SensorType>(cbSensorType.SelectedValue.ToString()),
                        Hart.UniversalCommands.Enums.GetValueFromDescription<SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()),
                        Hart.UniversalCommands.Enums.GetValueFromDescription<SensorMathType>(cbSensorMathType.SelectedValue.ToString()),
                        r1, r2);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
            }
        }
        #endregion
        #region ТОК_НА_СТРОКЕ
        /// <summary>
        /// Command 15 carries the alarm selection code and command 207 the high alarm current, so
        /// the loop-alarm fields are refreshed through both reads.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((SpecialDevice)HartDevice).C207_ReadLoopErrorHighValue();
        }

        /// <summary>
        /// The high alarm current is written before the alarm selection code. Both fields are read
        /// first, so a bad number or an empty selection stops both writes.
        /// </summary>
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float value = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                AlarmLevel alarmLevel = Hart.UniversalCommands.Enums.GetValueFromDescription<AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString());
                ((SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(value);
                ((CommonDevice)HartDevice).C100_WritePVAlarmCode(alarmLevel);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }

        /// <summary>
        /// On the bus the sensors are numbered 1 and 2, while the coefficient fields use the
        /// suffixes 0 and 1.
        /// </summary>
        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C216_ReadKVD(1);
            ((SpecialDevice)HartDevice).C216_ReadKVD(2);
        }

        /// <summary>
        /// All six coefficients and both calculation types are read before either write, and
        /// sensor 1 is written before sensor 2. All six values go through TextParser, which takes
        /// a comma or a point as the decimal separator.
        /// </summary>
        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double r1 = TextParser.GetDouble(tbKVDA0.Text);
                double r2 = TextParser.GetDouble(tbKVDB0.Text);
                double r3 = TextParser.GetDouble(tbKVDR0.Text);
                double r4 = TextParser.GetDouble(tbKVDA1.Text);
                double r5 = TextParser.GetDouble(tbKVDB1.Text);
                double r6 = TextParser.GetDouble(tbKVDR1.Text);
                SensorCalcType calcType0 = Hart.UniversalCommands.Enums.GetValueFromDescription<SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString());
                SensorCalcType calcType1 = Hart.UniversalCommands.Enums.GetValueFromDescription<SensorCalcType>(cbSensorCalcType1.SelectedValue.ToString());
                ((SpecialDevice)HartDevice).C217_WriteKVD(1, calcType0, r1, r2, r3);
                ((SpecialDevice)HartDevice).C217_WriteKVD(2, calcType1, r4, r5, r6);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }

        /// <summary>
        /// Works as a toggle on IsCJEnabled: switching compensation off asks for confirmation,
        /// defaulting to No, while switching it on happens at once. The measure tab and the factory
        /// calibration tab share this handler.
        /// </summary>
        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            if (((SpecialDevice)HartDevice).IsCJEnabled)
            {
                var result = MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства",
                    "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                    ((SpecialDevice)HartDevice).C218_SetCJ(false);
            }
            else
            {
                ((SpecialDevice)HartDevice).C218_SetCJ(true);
            }
        }
        #endregion
        #region КАЛИБРОВКА_ВНУТР
        private void BReadAtributeInternalParameter_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadAllAtributesInternalParams_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadInternalParamsCount_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadValueInternalParameter_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadAllValuesInternalParameter_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        #region КАЛИБРОВКА_ЗАВОД
        private void BCalibSetLoopOutput_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibrateSource_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads the loop current value, which the factory calibration tab uses.
        /// </summary>
        private void bCalibReadCurrent4Value_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C003_ReadCurrent4Value();
        }

        private void bCalibSetSensorType_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibWriteUID_Click(object sender, RoutedEventArgs e)
        {
        }

        private void dgInternalParams_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        /// <summary>
        /// The grid row index is used directly as an index into InternalParams.Data, which holds
        /// while the grid shows that collection in its own order. A read-only parameter cancels the
        /// edit before the cell opens.
        /// </summary>
        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            int row = e.Row.GetIndex();
            if ((((SpecialDevice)HartDevice).InternalParams.Data[row]).IsReadOnly)
            { e.Cancel = true; return; }
        }
        #endregion

        /// <summary>
        /// The sensor number is 1 or 2, matching the first-sensor and second-sensor buttons on both
        /// the measure tab and the factory tab.
        /// </summary>
        private void ResetAdjust(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(sensorNum);
        }

        private void bResetAdjust_Click(object sender, RoutedEventArgs e) { ResetAdjust(1); }
        private void bResetAdjustS2_Click(object sender, RoutedEventArgs e) { ResetAdjust(2); }
        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e) { ResetAdjust(1); }
        private void bResetAdjustS2Internal_Click(object sender, RoutedEventArgs e) { ResetAdjust(2); }

        /// <summary>
        /// Callback for the measurement window: asks the device for the raw reading of the given
        /// sensor.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// Callback for the measurement window: the raw reading and the reference value go to the
        /// zero command when IsZeroAdjust is true, otherwise to the span command, for the same
        /// sensor.
        /// </summary>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            if (IsZeroAdjust)
                ((SpecialDevice)HartDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
            else
                ((SpecialDevice)HartDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
        }

        /// <summary>
        /// Each adjust button opens the same modal window with a zero/span flag and a sensor
        /// number, gives it the device as DataContext and subscribes both callbacks to that window
        /// alone. Owning it by the main window keeps it above that window while ShowDialog blocks
        /// here until it closes.
        /// </summary>
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            var measureWindow = new UserCalibrationMeasure(true, 1);
            measureWindow.Owner = Application.Current.MainWindow;
            measureWindow.DataContext = HartDevice;
            measureWindow.ReadRawPV += new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            measureWindow.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            measureWindow.ShowDialog();
        }

        /// <summary>
        /// Zero trim of sensor 2; these are the same arguments bAdjustZeroS2_Click passes on the
        /// measure tab.
        /// </summary>
        private void bAdjustZeroS2Internal_Click(object sender, RoutedEventArgs e)
        {
            var measureWindow = new UserCalibrationMeasure(true, 2);
            measureWindow.Owner = Application.Current.MainWindow;
            measureWindow.DataContext = HartDevice;
            measureWindow.ReadRawPV += new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            measureWindow.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            measureWindow.ShowDialog();
        }

        /// <summary>
        /// Span trim of sensor 1, the same as bAdjustSpan_Click.
        /// </summary>
        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            var measureWindow = new UserCalibrationMeasure(false, 1);
            measureWindow.Owner = Application.Current.MainWindow;
            measureWindow.DataContext = HartDevice;
            measureWindow.ReadRawPV += new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            measureWindow.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            measureWindow.ShowDialog();
        }

        /// <summary>
        /// Span trim of sensor 2, the same as bAdjustSpanS2_Click.
        /// </summary>
        private void bAdjustSpanS2Internal_Click(object sender, RoutedEventArgs e)
        {
            var measureWindow = new UserCalibrationMeasure(false, 2);
            measureWindow.Owner = Application.Current.MainWindow;
            measureWindow.DataContext = HartDevice;
            measureWindow.ReadRawPV += new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            measureWindow.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            measureWindow.ShowDialog();
        }

        /// <summary>
        /// Zero trim of sensor 2 from the measure tab.
        /// </summary>
        private void bAdjustZeroS2_Click(object sender, RoutedEventArgs e)
        {
            var measureWindow = new UserCalibrationMeasure(true, 2);
            measureWindow.Owner = Application.Current.MainWindow;
            measureWindow.DataContext = HartDevice;
            measureWindow.ReadRawPV += new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            measureWindow.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            measureWindow.ShowDialog();
        }

        /// <summary>
        /// Span trim of sensor 2 from the measure tab.
        /// </summary>
        private void bAdjustSpanS2_Click(object sender, RoutedEventArgs e)
        {
            var measureWindow = new UserCalibrationMeasure(false, 2);
            measureWindow.Owner = Application.Current.MainWindow;
            measureWindow.DataContext = HartDevice;
            measureWindow.ReadRawPV += new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            measureWindow.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            measureWindow.ShowDialog();
        }

        /// <summary>
        /// Zero trim of sensor 1 from the measure tab.
        /// </summary>
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            var measureWindow = new UserCalibrationMeasure(true, 1);
            measureWindow.Owner = Application.Current.MainWindow;
            measureWindow.DataContext = HartDevice;
            measureWindow.ReadRawPV += new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            measureWindow.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            measureWindow.ShowDialog();
        }

        /// <summary>
        /// Span trim of sensor 1 from the measure tab.
        /// </summary>
        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            var measureWindow = new UserCalibrationMeasure(false, 1);
            measureWindow.Owner = Application.Current.MainWindow;
            measureWindow.DataContext = HartDevice;
            measureWindow.ReadRawPV += new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            measureWindow.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            measureWindow.ShowDialog();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Reads the additional device status in a single command.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
          ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        /// <summary>
        /// The password is an unsigned 32-bit number from 0 to 4294967295. Negative, fractional or
        /// non-numeric text throws in the conversion, so nothing is sent.
        /// </summary>
        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
          try
          {
            UInt32 pass = Convert.ToUInt32(tbDeviceAccessPassword.Text, System.Globalization.CultureInfo.InvariantCulture);
            ((SpecialDevice)HartDevice).C213_Write_WriteProtection(pass);
          }
          catch (Exception ex)
          {
            MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
          }
        }
        // перезагрузка устройства
        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
          // The restart needs confirmation, and the dialog defaults to No.
          var result = MessageBox.Show("Вы уверены что хотите перезапустить устройство ?",
              "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
          if (result == MessageBoxResult.Yes)
            ((CommonDevice)HartDevice).C042_DeviceReset();
        }

        private void bForceBootloader_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
