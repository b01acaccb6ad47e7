/*
 * Drives the settings page of a HART temperature transmitter: each button handler casts the shared
 * HartDevice to UniversalDevice, CommonDevice or SpecialDevice and issues one or more numbered
 * HART commands, while the page's bindings show the values those commands leave on the device
 * object. Assigning HartDevice is the required first step: it binds the grids, registers lock
 * objects so device-owned collections can be updated off the UI thread, runs an initial batch of
 * reads, and shows or hides parts of the page by device revision. Write handlers parse text fields
 * first and run the commands inside try blocks that report failures in a message box and the log.
 * Zero and span adjustment goes through a modal UserCalibrationMeasure dialog that calls back into
 * ReadRawPV and AdjustPV.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;
using Hart.CommonCommands;
using Hart.SpecialCommands;
using Hart;
using System.Globalization;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_UP_OLD_Form.xaml
    /// </summary>
    public partial class PI001_UP_OLD_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// The assigned object is cast to SpecialDevice, UniversalDevice and CommonDevice, so it
        /// must derive from all three, or an InvalidCastException escapes the setter. The order
        /// matters: bindings and collection synchronization are set up before the read commands
        /// run, so data those commands put into the collections reaches the grids.
        /// </summary>
        public Device HartDevice
        {
            get { return _hd; }
            set
            {
                _hd = value;

                // The internal-parameter grid binds to the device's InternalParams object;
                // dgInternalParams_BeginningEdit relies on its rows being in the same order as
                // InternalParams.Data.
                dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;

                // EnableCollectionSynchronization lets WPF take the given lock when it reads these
                // collections, so they can be changed from a non-UI thread without cross-thread
                // exceptions; each collection gets its own lock object.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, _lock);
                // Indexes 0 to 5 of calibrationADC are each paired with a dedicated lock; the
                // calibration grid later switches between these same six collections by combo box
                // index.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);
                // Only the first user-correction table is synchronized, matching the grid and
                // point counter bound to UserCorrection[0] below.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).UserCorrection[0].Points, _lockReviseSensor1);

                ((SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();

                ((UniversalDevice)_hd).C013_ReadTDD();

                ((UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((UniversalDevice)_hd).C014_ReadPVSensorInfo();
                ((UniversalDevice)_hd).C015_ReadDeviceInfo();

                ((SpecialDevice)_hd).C214_ReadSensorSettings();
                ((SpecialDevice)_hd).C207_ReadLoopErrorHighValue();

                // Command 222 is read only from revision 2 on; older devices skip it during this
                // initial read.
                if (((UniversalDevice)_hd).DeviceRevision >= 2)
                {
                    ((SpecialDevice)_hd).C222_ReadSensorMalfunctionBit();
                }

                // The PV simulation group is collapsed in XAML and becomes visible only for
                // revision 3 or higher.
                if (((UniversalDevice)_hd).DeviceRevision >= 3)
                {
                    gbSimulationPV.Visibility = Visibility.Visible;
                }

                // The linearization tab needs both the AppArgs.IsLinearEnabled flag and revision 4
                // or higher; otherwise it stays collapsed.
                if (AppArgs.IsLinearEnabled && ((UniversalDevice)_hd).DeviceRevision >= 4)
                {
                    tabRevise.Visibility = Visibility.Visible;
                }

                // Both the points grid and the point counter show UserCorrection[0], whichever
                // sensor the linearization combo box selects.
                dgRevisePoints.DataContext = ((SpecialDevice)_hd).UserCorrection[0];
                nudRevisePointCount.DataContext = ((SpecialDevice)_hd).UserCorrection[0];

            }
        }
        /// <summary>
        /// Until the HartDevice setter runs, this holds a plain Device instance.
        /// </summary>
        private Device _hd = new Device();

        /// <summary>
        /// Lock for InternalParams.Data; the fields below are the per-collection locks handed to
        /// EnableCollectionSynchronization in the HartDevice setter, one per collection.
        /// </summary>
        private object _lock = new object();
        private object _lockNothing = new object();
        private object _lockThermopair = new object();
        private object _lockCompenstion = new object();
        private object _lockResistance = new object();
        private object _lockPressure = new object();
        private object _lockCorrection = new object();
        private object _lockReviseSensor1 = new object();

        /// <summary>
        /// Runs before HartDevice is assigned, so it only prepares controls and sends no commands.
        /// </summary>
        public PI001_UP_OLD_Form()
        {
            InitializeComponent();

            // Fills the polling-address list with 0 to 63 in order, so an item's index equals the
            // address it shows; BSetPollingAddr_Click relies on this and sends SelectedIndex
            // directly.
            for (int i=0; i<64; i ++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = i.ToString();
                item.HorizontalAlignment = HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(item);
            }

            // The factory tab is both disabled and collapsed here, so its handlers cannot be
            // reached from this page.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reads tag, descriptor and date (command 13) and then the message (command 12).
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        /// <summary>
        /// With no date selected the user is asked for one and nothing is sent. Tag, descriptor
        /// and date go out first (command 18), then the message (command 17).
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
        /// Refreshes the primary variable (command 1), the loop current with percent of range
        /// (command 2) and the sensor limits (command 14).
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// All three numbers and the transfer function are read before any command is sent, so a
        /// bad number or no selected transfer function aborts the write with nothing changed on
        /// the device.
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Example: lower 0 and upper 100 give a 0 to 100 range, sent as one command 35
                // with both values.
                float tempLow = Converters.TextParser.GetFloat(tbPVLowerValue.Text);
                float tempUp = Converters.TextParser.GetFloat(tbPVUpperValue.Text);
                float damper = Converters.TextParser.GetFloat(tbPVDempferValue.Text);
                var transferFunction = Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString());

                ((CommonDevice)HartDevice).C035_WritePVRangeValue(tempLow, tempUp);
                ((CommonDevice)HartDevice).C034_WritePVDempferValue(damper);
                ((CommonDevice)HartDevice).C047_WritePVTransferFunction(transferFunction);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        /// <summary>
        /// Commands 37 and 36 make the device take its current measured value as the lower or upper
        /// range value; no value is sent from the page.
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
        /// Sending 0 mA with command 40 takes the loop out of fixed current mode, as the HART
        /// command defines.
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0f);
        }

        /// <summary>
        /// Each fixed-current button carries a Tag code that maps to a current: 5 to 4 mA, 6 to 8,
        /// 7 to 12, 8 to 16, 9 to 20, and 0 to 0 (leave fixed mode). Example: the button with Tag
        /// "7" gives Convert.ToByte("7") = 7, so 12 mA is sent.
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds a string from XAML; Convert.ToByte parses it, and a Tag matching no case
            // falls through the switch and sends nothing.
            byte tag = Convert.ToByte((sender as Button).Tag);
            switch (tag)
            {
                case 0:
                    {
                        ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0f);
                        break;
                    }
                case 5:
                    {
                        ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(4f);
                        break;
                    }
                case 6:
                    {
                        ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(8f);
                        break;
                    }
                case 7:
                    {
                        ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(12f);
                        break;
                    }
                case 8:
                    {
                        ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(16f);
                        break;
                    }
                case 9:
                    {
                        ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(20f);
                        break;
                    }
            }
        }

        /// <summary>
        /// Sends whatever current the user typed; a value that does not parse is reported and
        /// nothing is sent.
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float value = Converters.TextParser.GetFloat(tbSettedSource.Text);

                ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's default answer is No, so pressing Enter does not reset; command 206 is
            // sent only on an explicit Yes.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", 
                "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((SpecialDevice)HartDevice).C206_ResetToFactory();
            }
        }

        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex -1 means no address is chosen; it is turned into an exception so
                // it takes the same message-and-log path as other failures.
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
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 rejects non-numeric text with FormatException and negative or
                // too-large text with OverflowException, both caught below.
                uint assembly = Convert.ToUInt32(tbAssemblyNum.Text);

                // The assembly number must fit in 24 bits: 1 << 24 is 16777216, so 16777215 is
                // accepted and 16777216 is rejected before the (int) cast.
                if (assembly >= (1 << 24))
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }

                ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)assembly);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        #region FACTORY

        #region CALIBRATION

        //// АЦП
        private int calibrationADCSelectedRow = -1;

        /// <summary>
        /// SelectedIndex is used both as the CalibrationType and as the index into calibrationADC,
        /// so list order must match the enum and the six collections; SelectedIndex -1 would make
        /// the indexer throw.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)HartDevice).SelectedCalibrationADC = (CalibrationType)cbCalibrationADCType.SelectedIndex;

            // The null checks cover the event firing while XAML is still loading, before the
            // controls declared after the combo box exist.
            if (nudCalibrationAdcCount != null)
            {
                // Sensor correction allows up to 10 calibration points; every other type allows 5.
                nudCalibrationAdcCount.Maximum = ((SpecialDevice)HartDevice).SelectedCalibrationADC == CalibrationType.C_CORRECTION ? 10 : 5;
            }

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
        /// Stores the row index of the grid's current item in calibrationADCSelectedRow; IndexOf
        /// yields -1 when there is no current item.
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

        #endregion

        #region SENSOR

        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C214_ReadSensorSettings();
        }

        /// <summary>
        /// Each of the three combo boxes must have a selection before anything is sent; the first
        /// missing one shows its message and the handler returns.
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

            // The selected texts are turned back into enum values by their descriptions, so the
            // combo box texts must equal the enum descriptions or GetValueFromDescription fails
            // and the error is reported below.
            try
            {
                ((SpecialDevice)HartDevice).C215_WriteSensorSettings(
                    GetValueFromDescription<SensorType>(cbSensorType.SelectedValue.ToString()),
                    GetValueFromDescription<SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()),
                    GetValueFromDescription<SensorMathType>(cbSensorMathType.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
            }
        }

        #endregion

        #region LOOP

        /// <summary>
        /// Command 15 supplies the alarm selection code for cbLoopAlarmLevel; command 222 supplies
        /// the sensor-malfunction flag and command 207 the high alarm current.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((SpecialDevice)HartDevice).C222_ReadSensorMalfunctionBit();

            ((SpecialDevice)HartDevice).C207_ReadLoopErrorHighValue();
        }

        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsing runs first, so bad text or no selected level stops the handler before
                // any of the three writes.
                float currentValue = Converters.TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                AlarmLevel alarmLevel = GetValueFromDescription<AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString());

                ((SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(currentValue);
                ((CommonDevice)HartDevice).C100_WritePVAlarmCode(alarmLevel);

                // IsChecked is a nullable bool; the cast throws when the box is in its
                // indeterminate state, after the high current and alarm code are already written.
                bool isMalf = (bool)cbIsSensorMalfunctionBit.IsChecked;
                ((SpecialDevice)HartDevice).C223_WriteSensorMalfunctionBit(isMalf);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка",MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }

        #endregion

        #region KVD

        /// <summary>
        /// Reads the coefficient set stored under sensor number 1.
        /// </summary>
        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C216_ReadKVD((byte)1);
        }

        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Only the controls suffixed 0 are read here, and they are written to the device
                // as sensor number 1 with command 217.
                double a = Converters.TextParser.GetDouble(tbKVDA0.Text);
                double b = Converters.TextParser.GetDouble(tbKVDB0.Text);
                double r = Converters.TextParser.GetDouble(tbKVDR0.Text);


                ((SpecialDevice)HartDevice).C217_WriteKVD((byte)1, GetValueFromDescription<SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), a, b, r);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }

        }

        /// <summary>
        /// Toggles cold-junction compensation from the cached IsCJEnabled flag; both the
        /// measure-tab and calibration-tab buttons use this handler. Disabling asks for
        /// confirmation with No as default, while enabling is sent at once.
        /// </summary>
        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            if (((SpecialDevice)HartDevice).IsCJEnabled)
            {

                if (MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства",
                    "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    ((SpecialDevice)HartDevice).C218_SetCJ(false);
                }
            }
            else
            {
                ((SpecialDevice)HartDevice).C218_SetCJ(true);
            }
        }
        #endregion

        #region InternalParameters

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

        private void BCalibSetLoopOutput_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void bCalibrateSource_Click(object sender, RoutedEventArgs e)
        {
 
        }

        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region FACTORYCALIBRATION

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
        /// Blocks editing of read-only internal parameters by cancelling the edit before the cell
        /// enters edit mode.
        /// </summary>
        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The row index is used directly as an index into InternalParams.Data, which holds
            // only while the grid shows Data in its own order.
            int index = e.Row.GetIndex();

            if (((SpecialDevice)HartDevice).InternalParams.Data[index].IsReadOnly)
            {
                e.Cancel = true;
            }
        }
        #endregion

        /// <summary>
        /// Clears the sensor adjustment for sensor 1.
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1 /*sensorNum*/);
        }

        /// <summary>
        /// Callback given to the calibration dialog so it can ask for the raw sensor value of the
        /// given sensor with command 204.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// Callback given to the calibration dialog: with IsZeroAdjust set, raw and etalon go to
        /// the zero adjustment (command 202), otherwise to the span adjustment (command 203).
        /// </summary>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            if (IsZeroAdjust)
                ((SpecialDevice)HartDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
            else
                ((SpecialDevice)HartDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
        }

        #region  EXPERT CALIBRATION PV

        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets the device as DataContext plus the two callbacks, so every command
            // it sends goes through ReadRawPV and AdjustPV with the sensor number it was built
            // with.
            UserCalibrationMeasure calibrationMeasure = new UserCalibrationMeasure(IsZeroTarget: true, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            // ShowDialog is modal: the page is blocked until the adjustment dialog closes.
            calibrationMeasure.ShowDialog();
        }

        /// <summary>
        /// Same dialog as the zero adjustment, built with IsZeroTarget false, so AdjustPV routes
        /// its result to command 203.
        /// </summary>
        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure calibrationMeasure = new UserCalibrationMeasure(IsZeroTarget: false, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            calibrationMeasure.ShowDialog();
        }

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }

        #endregion

        #region Обычная настройка

        /// <summary>
        /// The ordinary measure-tab buttons build the same dialog as the factory tab, also for
        /// sensor 1.
        /// </summary>
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure calibrationMeasure = new UserCalibrationMeasure(IsZeroTarget: true, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            calibrationMeasure.ShowDialog();
        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure calibrationMeasure = new UserCalibrationMeasure(IsZeroTarget: false, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            calibrationMeasure.ShowDialog();
        }
        #endregion

        /// <summary>
        /// Updates tab contents when the user switches tabs, using version data already read from
        /// the device.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that bubbles up from inner selectors such as
            // combo boxes, data grids and the nested factory tabs; only changes raised by the top
            // TabControl itself are handled.
            if (e.OriginalSource == tabControlGeneral)
            {
                if (tabSpecial.IsSelected)
                {
                    // Hidden rather than Collapsed, so the peak detector group keeps its layout
                    // space on revisions below 2.
                    gbPeakDetector.Visibility = ((UniversalDevice)HartDevice).DeviceRevision >= 2 ? Visibility.Visible : Visibility.Hidden;
                }

                if (tabSource.IsSelected)
                {
                    // The malfunction-bit check box depends on SwVersion, while the initial read
                    // in the setter depends on DeviceRevision.
                    cbIsSensorMalfunctionBit.Visibility = ((UniversalDevice)HartDevice).SwVersion >= 2 ? Visibility.Visible : Visibility.Hidden;
                }

                if (tabRevise.IsSelected)
                {
                    // Hardware version 2 or higher allows 10 linearization points, older hardware
                    // 5; for example, HwVersion 1 caps the counter at 5.
                    if(((UniversalDevice)_hd).HwVersion >= 2)
                    {
                        nudRevisePointCount.Maximum = 10; 
                    }
                    else
                    {
                        nudRevisePointCount.Maximum = 5;
                    }

                    // The tooltip shows the permitted point range, for example "от 1 до 10" when
                    // Minimum is 1 and Maximum is 10.
                    nudRevisePointCount.ToolTip = $"от {nudRevisePointCount.Minimum} до {nudRevisePointCount.Maximum}";
                }
            }
        }

        /// <summary>
        /// Command 48 reads the additional status bytes shown by the status LED controls.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed with the invariant culture; any value from 0 to 4294967295 is accepted,
                // and other text throws and is reported below.
                uint password = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);

                ((SpecialDevice)HartDevice).C213_Write_WriteProtection(password);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // Like the factory reset, the restart needs an explicit Yes, because No is the default
            // button.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", 
                "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((CommonDevice)HartDevice).C042_DeviceReset();
            }
        }

        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C227_ReadPeakDetector();
        }

        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C228_ResetPeakDetector();
        }

        /// <summary>
        /// The typed value is sent with the FixedValue device-variable code through command 229.
        /// </summary>
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float value = Converters.TextParser.GetFloat(tbPVFixedValue.Text);
                ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.FixedValue, value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        /// <summary>
        /// The Normal code with 0 is sent with command 229 to switch the simulation off.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.Normal, 0);
        }

        private void bReadRevise_Click(object sender, RoutedEventArgs e)
        {
            // The table commands are sent only for software version 8 or higher and revision 4 or
            // higher; other devices ignore the click without a message.
            if (((UniversalDevice)HartDevice).SwVersion >= 8 && ((UniversalDevice)HartDevice).DeviceRevision >= 4)
            {
                if (cbReviseSensorType.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The combo box index is cast straight to UserCorrectionType, so its item order
                // must follow the enum.
                UserCorrectionType sensorType = (UserCorrectionType)cbReviseSensorType.SelectedIndex;
                ((SpecialDevice)HartDevice).C248_ReadUserCorrectionTable(sensorType);
            }
        }

        private void bWriteRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            if (((UniversalDevice)HartDevice).SwVersion >= 8 && ((UniversalDevice)HartDevice).DeviceRevision >= 4)
            {
                if (cbReviseSensorType.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                UserCorrectionType sensorType = (UserCorrectionType)cbReviseSensorType.SelectedIndex;
                ((SpecialDevice)HartDevice).C249_WriteUserCorrectionTable(sensorType);
            }
        }

        /// <summary>
        /// SetDefault acts on the UserCorrection entry chosen by the combo box index; like the
        /// read and write handlers, this one rejects an empty selection first.
        /// </summary>
        private void bResetDefaultRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            if (((UniversalDevice)HartDevice).SwVersion >= 8 && ((UniversalDevice)HartDevice).DeviceRevision >= 4)
            {
                int sensorType = cbReviseSensorType.SelectedIndex;
                if(sensorType == -1)
                {
                    MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                ((SpecialDevice)HartDevice).UserCorrection[sensorType].SetDefault();
            }
        }

        /// <summary>
        /// Checks the same version gate and requires both a selected sensor and a selected grid
        /// row, each missing one reported with its own message.
        /// </summary>
        private void ReadUserCorrectionRaw_Click(object sender, RoutedEventArgs e)
        {
            if (((UniversalDevice)HartDevice).SwVersion >= 8 && ((UniversalDevice)HartDevice).DeviceRevision >= 4)
            {
                if (cbReviseSensorType.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (dgRevisePoints.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберите точку для которой считать значение", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                ((SpecialDevice)HartDevice).C250_ReadUserCorrectionRawValue((UserCorrectionType)cbReviseSensorType.SelectedIndex, dgRevisePoints.SelectedIndex);
            }
        }
    }
}
