/*
 * Code-behind for a WPF user control that operates a device through the Hart command classes. On
 * construction it fills the polling-address list and hides the factory tab. Once a device object
 * is assigned through HartDevice, it binds the internal-parameter and ADC-calibration collections
 * and sends a series of read commands. Each button handler reads text or combo-box input, parses
 * it, and casts HartDevice to UniversalDevice, CommonDevice or SpecialDevice to call a numbered
 * command method. Most write handlers catch parse and command failures, then show and log them.
 * Zero and span adjustment open a modal UserCalibrationMeasure dialog that calls back into
 * ReadRawPV and AdjustPV through delegates.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MainApp.Forms
{
    using Converters;
    using Hart;
    using Hart.UniversalCommands;
    using Hart.SpecialCommands;
    using CommonCommands = Hart.CommonCommands;
    using SpecialCommands = Hart.SpecialCommands;
    using UniversalCommands = Hart.UniversalCommands;
    using static Hart.UniversalCommands.Enums;

    /// <summary>
    /// Логика взаимодействия для PI001_UP_Form.xaml
    /// </summary>
    public partial class PI001_UP_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// InitializeComponent runs first because the loop and the tab settings below use fields it
        /// creates.
        /// </summary>
        public PI001_UP_Form()
        {
            InitializeComponent();

            // Adds items 0 to 63 in order, so each item's index equals the address it shows;
            // BSetPollingAddr_Click relies on this and sends SelectedIndex as the address byte.
            for (byte addr = 0; addr < 64; addr++)
            {
                var cb = new ComboBoxItem();
                cb.Content = addr.ToString();
                cb.HorizontalAlignment = HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(cb);
            }

            // factory
            tabFactory.IsEnabled = false;
            // The factory tab starts both disabled and collapsed, so it is neither reachable nor
            // visible until some other code changes these two properties.
            tabFactory.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Until the setter runs, HartDevice returns this default Device, and the handlers below
        /// cast whatever it holds.
        /// </summary>
        private Device _hd = new Device();
        /// <summary>
        /// The assigned object must be castable to SpecialDevice and UniversalDevice, or the casts
        /// in the setter throw InvalidCastException. Its calibrationADC must hold at least four
        /// entries, indices 0 to 3.
        /// </summary>
        public Device HartDevice
        {
            get { return _hd; }
            set
            {
                // The field is stored before anything else because the lines below read the device
                // back through HartDevice. After binding, the setter sends C210, then C013, C001,
                // C002, C014 and C015, then C214, so the form is filled from the device right
                // after assignment.
                _hd = value;

                // Binding the grid to the new device's InternalParams replaces whatever the
                // previous device supplied.
                dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;
                // EnableCollectionSynchronization makes WPF take _lock whenever it reads this
                // collection, so the collection may be changed off the UI thread by code that
                // locks the same object.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, _lock);

                // Each of the four calibration collections gets its own lock object, so work on
                // one set does not hold up access to another.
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
        
        private object _lock = new object();
        /// <summary>
        /// _lock guards InternalParams.Data; the next four guard calibrationADC entries 0 to 3, in
        /// that order.
        /// </summary>
        private object _lockNothing = new object();
        private object _lockThermopair = new object();
        private object _lockCompenstion = new object();
        private object _lockResistance = new object();

        /// <summary>
        /// Index of the current row of dgCalibrationADC, with -1 meaning no row; it is set in
        /// DgCalibrationADC_SelectionChanged.
        /// </summary>
        private int calibrationADCSelectedRow = -1;
        #region general handlers
        /// <summary>
        /// Sends C013 and then C012 with no input from the form.
        /// </summary>
        void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }
        /// <summary>
        /// With no date picked the user is asked for one, and nothing is sent.
        /// </summary>
        void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            // SelectedDate is nullable, and this check keeps the (DateTime) cast below from
            // throwing. Tag, description and date go out in one C018 call, and the message follows
            // separately with C017.
            if (dpDate.SelectedDate == null)
            {
                MessageBox.Show("Выберете дату");
                return;
            }
            ((UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, (DateTime)dpDate.SelectedDate);
            ((UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
        }
        #endregion
        #region measure handlers
        /// <summary>
        /// Sends four read commands in sequence. The C009 call passes a fixed list of eight byte
        /// codes.
        /// </summary>
        void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((UniversalDevice)HartDevice).C009_ReadDeviceVariablesWStatus(new byte[] { 246, 247, 248, 249, 4, 5, 244, 245 });
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Reloads the same C015 and C014 data that the setter reads on assignment.
        /// </summary>
        void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }
        void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            // All three numbers are parsed before any command is sent, so a bad entry in any field
            // shows the error and sends nothing.
            try
            {
                float PVLower = TextParser.GetFloat(tbPVLowerValue.Text);
                float PVUpper = TextParser.GetFloat(tbPVUpperValue.Text);
                float PVDempfer = TextParser.GetFloat(tbPVDempferValue.Text);
                ((CommonCommands.CommonDevice)HartDevice).C035_WritePVRangeValue(PVLower, PVUpper);
                ((CommonCommands.CommonDevice)HartDevice).C034_WritePVDempferValue(PVDempfer);
                ((CommonCommands.CommonDevice)HartDevice).C047_WritePVTransferFunction(Enums.GetValueFromDescription<UniversalCommands.Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString()));
            }
            catch (Exception error)
            {
                // The catch also covers the commands and the enum lookup. The lookup is evaluated
                // as the argument of the third call, so by then C035 and C034 have already been
                // sent.
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }
        /// <summary>
        /// Takes no value from the form and sends C037 as is; the next handler does the same with
        /// C036.
        /// </summary>
        void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonCommands.CommonDevice)HartDevice).C037_SetPVLowerRange();
        }
        void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonCommands.CommonDevice)HartDevice).C036_SetPVUpperRange();
        }
        #endregion
        #region fixed source handlers
        /// <summary>
        /// Same effect as the fixed-source button whose Tag is 0: C040 with 0.
        /// </summary>
        void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
        }
        /// <summary>
        /// The button's Tag picks the value: 0 → 0, 5 → 4, 6 → 8, 7 → 12, 8 → 16, 9 → 20. Tags 1 to
        /// 4, or any other byte, send nothing. For example, Tag "7" converts to 7 and sends C040
        /// with 12.
        /// </summary>
        void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // Convert.ToByte turns a null Tag into 0, so an untagged button acts like Tag 0.
            // Non-numeric text or a value above 255 throws, and this handler has no catch.
            byte tag = Convert.ToByte(((Button)sender).Tag);
            switch (tag)
            {
                case 0:
                    ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
                    break;
                // Tags 1 to 4 reach a bare break, so those buttons send no command.
                case 1:
                case 2:
                case 3:
                case 4:
                    break;
                case 9:
                    ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(20);
                    break;
                case 5:
                    ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(4);
                    break;
                case 6:
                    ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(8);
                    break;
                case 7:
                    ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(12);
                    break;
                case 8:
                    ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(16);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The typed value goes to C040 unchanged; no range check is made here.
        /// </summary>
        void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float setting = TextParser.GetFloat(tbSettedSource.Text);
                ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(setting);
            }
            catch (Exception error)
            {
                // Shown and logged for a bad number or a failing command; when parsing fails,
                // nothing is sent.
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }
        #endregion
        #region special handlers
        void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The default button is No, so pressing Enter does not reset; only an explicit Yes
            // sends C206.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((SpecialDevice)HartDevice).C206_ResetToFactory();
            }
        }

        /// <summary>
        /// SelectedIndex equals the address because the constructor added items 0 to 63 in order;
        /// for example, index 63 sends byte 63.
        /// </summary>
        void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // -1 means no item is selected. The throw routes that case into the same message
                // box and log entry used for a failing command, with the exception text as the
                // message.
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    ((UniversalCommands.UniversalDevice)HartDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                }
                else
                {
                    throw new Exception("Номер канала");
                }
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }
        /// <summary>
        /// Accepts 0 to 16777215, the largest value that fits in 24 bits.
        /// </summary>
        void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 uses the current culture and throws on empty text, non-digits
                // or a negative number, all of which end in the catch.
                uint assemblyNum = Convert.ToUInt32(tbAssemblyNum.Text);
                // 16777216 is 2^24, so 16777215 passes and 16777216 is rejected. Staying below
                // 2^24 also keeps the cast to int below from changing the value.
                if (assemblyNum >= 16777216)
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }
                ((UniversalCommands.UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)assemblyNum);
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }
        #endregion
        #region factory

        /// <summary>
        /// Switches which calibration set the three calibration controls show. The selected index
        /// sets SelectedCalibrationADC (cast through byte to CalibrationType) and also picks
        /// calibrationADC[index] as their DataContext.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)HartDevice).SelectedCalibrationADC = ((CalibrationType)(byte)cbCalibrationADCType.SelectedIndex);
            // Each control is checked for null, so this handler can run before these controls
            // exist.
            if (tbCalibrationADCTemperature != null)
            {
                tbCalibrationADCTemperature.DataContext = ((SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                // UpdateLayout forces an immediate layout pass, so the control is laid out with
                // the new DataContext before the handler returns.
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

        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IndexOf returns -1 when CurrentItem is null or not among the items, which keeps -1
            // meaning "no row".
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C214_ReadSensorSettings();
        }

        /// <summary>
        /// The three combo boxes are checked in order; the first one without a selection shows its
        /// prompt and stops, so at most one prompt appears per click.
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
                // Both cable resistances are parsed before the single C215 call, which carries
                // sensor type, connection scheme, math type and both resistances together.
                float cableResistance1 = TextParser.GetFloat(tbCableResistance1.Text);
                float cableResistance2 = TextParser.GetFloat(tbCableResistance2.Text);
                ((SpecialDevice)HartDevice).C215_WriteSensorSettings(Enums.GetValueFromDescription<SensorType>(cbSensorType.SelectedValue.ToString()), Enums.GetValueFromDescription<SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()), Enums.GetValueFromDescription<SensorMathType>(cbSensorMathType.SelectedValue.ToString()), cableResistance1, cableResistance2);
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
            }
        }
        /// <summary>
        /// Sends C015, the same read the setter uses for device info.
        /// </summary>
        void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
        }
        void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The high-error current is parsed first. C208 is then sent before C100, so if the
                // alarm-level lookup throws, C208 has already gone out.
                float HighErrorValue = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                ((SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(HighErrorValue);
                ((CommonCommands.CommonDevice)HartDevice).C100_WritePVAlarmCode(Enums.GetValueFromDescription<AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }

        #region cvd handlers
        /// <summary>
        /// Sensors are numbered 1 and 2 in the commands, and sensor 1 is read before sensor 2.
        /// </summary>
        void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialCommands.SpecialDevice)HartDevice).C216_ReadKVD(1);
            ((SpecialCommands.SpecialDevice)HartDevice).C216_ReadKVD(2);
        }
        void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All six coefficients are parsed as double before either C217 write, so a bad
                // entry sends nothing. Fields with suffix 0 go to sensor 1, and fields with suffix
                // 1 go to sensor 2.
                double KVD0_A = TextParser.GetDouble(tbKVDA0.Text);
                double KVD0_B = TextParser.GetDouble(tbKVDB0.Text);
                double KVD0_R = TextParser.GetDouble(tbKVDR0.Text);
                // Sensor 2 fields are parsed the same way as the sensor 1 fields.
                double KVD1_A = TextParser.GetDouble(tbKVDA1.Text);
                double KVD1_B = TextParser.GetDouble(tbKVDB1.Text);
                double KVD1_R = TextParser.GetDouble(tbKVDR1.Text);
                ((SpecialDevice)HartDevice).C217_WriteKVD(1, Enums.GetValueFromDescription<SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), KVD0_A, KVD0_B, KVD0_R);
                ((SpecialDevice)HartDevice).C217_WriteKVD(2, Enums.GetValueFromDescription<SensorCalcType>(cbSensorCalcType1.SelectedValue.ToString()), KVD1_A, KVD1_B, KVD1_R);
            }
            catch(Exception error)
            {
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }
        #endregion
        /// <summary>
        /// Works as a toggle driven by the device object's IsCJEnabled. When it is true, disabling
        /// needs a Yes in a confirmation whose default is No; when it is false, enabling is sent at
        /// once without asking.
        /// </summary>
        void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            if (((SpecialDevice)HartDevice).IsCJEnabled)
            {
                if (MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    ((SpecialCommands.SpecialDevice)HartDevice).C218_SetCJ(false);
                }
            }
            else
            {
                ((SpecialCommands.SpecialDevice)HartDevice).C218_SetCJ(true);
            }

        }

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

        private void BCalibSetLoopOutput_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bCalibrateSource_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {

        }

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

        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The row index is used directly on InternalParams.Data, so grid rows must stay in the
            // same order as that collection. For a read-only entry, the edit is cancelled before
            // the cell opens.
            int editingRowIndex = e.Row.GetIndex();

            if (((SpecialDevice)HartDevice).InternalParams.Data[editingRowIndex].IsReadOnly)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Every caller shown passes 1 or 2, and the number goes straight into C205.
        /// </summary>
        private void ResetAdjust(int sensorNum)
        {
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).C205_ResetSensorAdjust(sensorNum);
        }

        /// <summary>
        /// bResetAdjust and bResetAdjustInternal both reset sensor 1; the two S2 handlers below
        /// reset sensor 2.
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ResetAdjust(1);
        }

        private void bResetAdjustS2_Click(object sender, RoutedEventArgs e)
        {
            ResetAdjust(2);
        }

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ResetAdjust(1);
        }

        private void bResetAdjustS2Internal_Click(object sender, RoutedEventArgs e)
        {
            ResetAdjust(2);
        }

        /// <summary>
        /// Handed to UserCalibrationMeasure as its ReadRawPVHandler, so the dialog requests raw
        /// readings through C204 for its sensor.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// Handed over as the AdjustHandler. IsZeroAdjust chooses C202 for zero or C203 for span,
        /// and raw and etalon go out with the sensor number.
        /// </summary>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            if (IsZeroAdjust)
            {
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
            }
            else
            {
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
            }
        }


        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            // Opens a modal dialog owned by the main window for zero adjustment of sensor 1. The
            // dialog binds to HartDevice and calls back through the two delegates, and ShowDialog
            // blocks this handler until the dialog closes.
            UserCalibrationMeasure w = new UserCalibrationMeasure(true, 1);
            w.Owner = Application.Current.MainWindow;
            w.DataContext = HartDevice;
            w.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV);
            w.Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV);
            w.ShowDialog();
        }

        private void bAdjustZeroS2Internal_Click(object sender, RoutedEventArgs e)
        {
            // Same dialog setup with zero adjustment for sensor 2.
            UserCalibrationMeasure w = new UserCalibrationMeasure(true, 2);
            w.Owner = Application.Current.MainWindow;
            w.DataContext = HartDevice;
            w.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV);
            w.Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV);
            w.ShowDialog();
        }

        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            // Same dialog setup with span adjustment for sensor 1.
            UserCalibrationMeasure w = new UserCalibrationMeasure(false, 1);
            w.Owner = Application.Current.MainWindow;
            w.DataContext = HartDevice;
            w.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV);
            w.Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV);
            w.ShowDialog();
        }

        private void bAdjustSpanS2Internal_Click(object sender, RoutedEventArgs e)
        {
            // Same dialog setup with span adjustment for sensor 2.
            UserCalibrationMeasure w = new UserCalibrationMeasure(false, 2);
            w.Owner = Application.Current.MainWindow;
            w.DataContext = HartDevice;
            w.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV);
            w.Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV);
            w.ShowDialog();
        }

        private void bAdjustZeroS2_Click(object sender, RoutedEventArgs e)
        {
            // Same arguments as bAdjustZeroS2Internal_Click: zero, sensor 2.
            UserCalibrationMeasure w = new UserCalibrationMeasure(true, 2);
            w.Owner = Application.Current.MainWindow;
            w.DataContext = HartDevice;
            w.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV);
            w.Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV);
            w.ShowDialog();
        }

        private void bAdjustSpanS2_Click(object sender, RoutedEventArgs e)
        {
            // Same arguments as bAdjustSpanS2Internal_Click: span, sensor 2.
            UserCalibrationMeasure w = new UserCalibrationMeasure(false, 2);
            w.Owner = Application.Current.MainWindow;
            w.DataContext = HartDevice;
            w.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV);
            w.Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV);
            w.ShowDialog();
        }

        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            // Same arguments as bAdjustZeroInternal_Click: zero, sensor 1.
            UserCalibrationMeasure w = new UserCalibrationMeasure(true, 1);
            w.Owner = Application.Current.MainWindow;
            w.DataContext = HartDevice;
            w.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV);
            w.Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV);
            w.ShowDialog();
        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            // Same arguments as bAdjustSpanInternal_Click: span, sensor 1.
            UserCalibrationMeasure w = new UserCalibrationMeasure(false, 1);
            w.Owner = Application.Current.MainWindow;
            w.DataContext = HartDevice;
            w.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV);
            w.Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV);
            w.ShowDialog();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Sends C048 with no input from the form.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }



        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed with the invariant culture, unlike the assembly number. Any value from 0
                // to 4294967295 is accepted; negative or larger numbers throw OverflowException,
                // which the catch handles.
                uint password = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C213_Write_WriteProtection(password);
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }

        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // The default button is No, so C042 is sent only after an explicit Yes.
            if (System.Windows.MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
            {
                ((Hart.CommonCommands.CommonDevice)HartDevice).C042_DeviceReset();
            }
        }

        private void bForceBootloader_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
