/*
 * Provides the WPF control for one kind of HART device, and it turns button clicks into HART
 * commands on the device object in HartDevice. Assigning that property does the setup: it binds
 * the internal-parameter grid, registers a separate lock for each observable collection so WPF can
 * read them while they are updated, and sends a first batch of read commands. The device revision
 * decides which extra reads run and which groups are shown. Each handler casts the same object to
 * the command layer it needs (UniversalDevice, CommonDevice, SpecialDevice or PI001_PS_HART5) and
 * sends one or a few commands. Handlers that write typed text parse every field first, and any
 * exception goes to a message box and the Log. The calibration dialogs get ReadRawPV and AdjustPV
 * as callbacks, so they talk to the device through this form.
 */
using Hart;
using Hart.CommonCommands;
using Hart.SpecialCommands;
using Hart.UniversalCommands;
using System.Windows.Controls;
using MainApp.Converters;
using MainApp.HartDevices;
using static MainApp.LEDControl.LEDControlsStatusPI001;
using System;
using MainApp.LEDControl;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Xceed.Wpf.Toolkit;
using static Hart.UniversalCommands.Enums;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_PS_HART5_Form.xaml
    /// </summary>
    public partial class PI001_PS_HART5_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Replaced by the HartDevice setter; every handler reaches the device through that
        /// property, so the object stored here must cast to each command class the handlers use.
        /// </summary>
        Hart.Device _hd = new Hart.Device();
        /// <summary>
        /// One lock object per collection given to EnableCollectionSynchronization. WPF takes the
        /// matching lock while it reads that collection, so code on other threads that changes the
        /// collection should hold the same lock.
        /// </summary>
        object _lock = new object();
        object _lockNothing = new object();
        object _lockThermopair = new object();
        object _lockCompenstion = new object();
        object _lockResistance = new object();
        object _lockPressure = new object();
        object _lockCorrection = new object();
        public Hart.Device HartDevice
        {
            get { return _hd; }
            set
            {
                // Assigned first because every following line reads the device back through
                // HartDevice.
                _hd = value;
                // Rows of dgInternalParams come from InternalParams, and
                // dgInternalParams_BeginningEdit relies on that when it uses a row index as an
                // index into InternalParams.Data.
                dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, _lock);
                // Indices 0 to 5 of calibrationADC each get their own lock, so the device must
                // have at least six calibration entries. This matches the order of the items in
                // cbCalibrationADCType.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);
                /////GetCommands
                ((SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();
                ((UniversalDevice)_hd).C013_ReadTDD();
                ((UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((UniversalDevice)_hd).C014_ReadPVSensorInfo();
                ((UniversalDevice)_hd).C015_ReadDeviceInfo();
                ((PI001_PS_HART5)HartDevice).C219_ReadInputType();
                // The malfunction-bit read is sent only to devices of revision 2 or higher; the
                // Expert tab instead uses SwVersion 5 or higher for the same command.
                if (((UniversalDevice)_hd).DeviceRevision >= 2)
                {
                    ((SpecialDevice)_hd).C222_ReadSensorMalfunctionBit();
                }
                // PV simulation controls are shown for revision 3 and above; this setter never
                // hides them.
                if (((UniversalDevice)_hd).DeviceRevision >= 3)
                {
                    gbSimulationPV.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Fills the polling-address list and hides the factory tab; device commands are sent only
        /// after HartDevice is assigned.
        /// </summary>
        public PI001_PS_HART5_Form()
        {
            InitializeComponent();
            // Sixteen items, "0" to "15", so an item's SelectedIndex equals the polling address
            // that BSetPollingAddr_Click sends.
            for (int i = 0; i < 16; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = i.ToString();
                cbi.HorizontalAlignment = HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(cbi);
            }
            // Disabled as well as collapsed, so the factory tab cannot be reached from the UI.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Reads tag, descriptor and date (C013), then the message (C012).
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            // With no date chosen nothing is written, not even the message.
            if (dpDate.SelectedDate == null)
            {
                System.Windows.MessageBox.Show("Выберете дату");
                return;
            }
            ((UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
            ((UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
        }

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

        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three values and the transfer function are read before any write, so bad
                // text or a missing selection sends nothing.
                var pvLowerValue = TextParser.GetFloat(tbPVLowerValue.Text);
                // Parsing goes through TextParser, so a bad number throws here and the catch below
                // reports it.
                var pvUpperValue = TextParser.GetFloat(tbPVUpperValue.Text);
                var pvDempferValue = TextParser.GetFloat(tbPVDempferValue.Text);
                // A missing selection makes SelectedValue null, and the NullReferenceException
                // lands in the catch. The description text of the selected item is turned back
                // into its TransferFunction value.
                var transferFunction = Enums.GetValueFromDescription<TransferFunction>(cbTransferFunction.SelectedValue.ToString());
                ((CommonDevice)HartDevice).C035_WritePVRangeValue(pvLowerValue, pvUpperValue);
                ((CommonDevice)HartDevice).C034_WritePVDempferValue(pvDempferValue);
                ((CommonDevice)HartDevice).C047_WritePVTransferFunction(transferFunction);
            }
            catch (Exception ex)
            {
                // Shows the exception text to the user; the log gets only a fixed description.
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C037_SetPVLowerRange();
        }

        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C036_SetPVUpperRange();
        }

        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
        }
        /// <summary>
        /// Maps the pressed button's Tag to a fixed loop current. For example, Tag "7" becomes 7
        /// and sends 12, and Tag 9 sends 20. Tag 0 sends 0, which in HART command 40 leaves fixed
        /// current mode, the same as BDisableFixedSource. Any other Tag sends nothing.
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            switch (Convert.ToByte((sender as Button).Tag))
            {
                case 0: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0); break;
                case 5: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(4); break;
                case 6: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(8); break;
                case 7: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(12); break;
                case 8: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(16); break;
                case 9: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(20); break;
            }
        }

        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the preset buttons, any number typed in the box is sent as is.
                var value = TextParser.GetFloat(tbSettedSource.Text);
                ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(value);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The dialog defaults to No, so Enter alone does not reset the device.
            MessageBoxResult res = System.Windows.MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (res == MessageBoxResult.Yes)
            {
                ((SpecialDevice)HartDevice).C206_ResetToFactory();
            }
        }

        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Relies on the constructor's item order: index 3 is the item "3", so address 3 is
                // written.
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    ((UniversalDevice)HartDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                }
                else
                {
                    // The exception is only a way to reach the shared error report below.
                    throw new Exception("Номер канала");
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rejects text that is not a number, and negative or oversized values, by throwing
                // into the catch. Parsing uses the current culture.
                var num = Convert.ToUInt32(tbAssemblyNum.Text);
                // Keeps the number to 24 bits: 16777215 (0xFFFFFF) passes, 16777216 is rejected.
                // Any value that passes fits in Int32 unchanged for the cast below.
                if (num >= 0x1000000)
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }
                ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((Int32)num);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        #region Factory Menu
        /// <summary>
        /// The combo item order must match both the CalibrationType values and the indices of
        /// calibrationADC. For example, item 4 ("Давление") maps to CalibrationType.C_PRESSURE and
        /// calibrationADC[4].
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)HartDevice).SelectedCalibrationADC = (CalibrationType)(int)(byte)cbCalibrationADCType.SelectedIndex;
            // These controls can still be null when the event fires while InitializeComponent is
            // building the tree, so each one is checked. Pressure allows up to 10 calibration
            // points, every other type 5.
            if (nudCalibrationAdcCount != null)
                nudCalibrationAdcCount.Maximum = (((SpecialDevice)HartDevice).SelectedCalibrationADC == CalibrationType.C_PRESSURE) ? 10 : 5;
            if (tbCalibrationADCTemperature != null)
            {
                // Each control is pointed at the calibrationADC entry with the same index as the
                // selected item, so its bindings show that entry's data.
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
        /// Holds the position of the data grid's current item, or -1 when no row is current,
        /// because IndexOf returns -1 for an item it does not find.
        /// </summary>
        private int calibrationADCSelectedRow = -1;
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
        #region Эксперт
        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((PI001_PS_HART5)HartDevice).C219_ReadInputType();
        }

        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected sensor type, no command is sent.
            if (cbSensorType.SelectedIndex == -1)
            {
                System.Windows.MessageBox.Show("Выберете правильный тип ЧЭ");
                return;
            }
            ((PI001_PS_HART5)HartDevice).C220_WriteInputType(Enums.GetValueFromDescription<SensorType>(cbSensorType.SelectedValue.ToString()));
        }

        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            // The malfunction bit is read only when SwVersion is 5 or higher, after C015 has been
            // sent.
            if (((UniversalDevice)HartDevice).SwVersion >= 5)
            {
                ((SpecialDevice)HartDevice).C222_ReadSensorMalfunctionBit();
            }
        }

        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            if (cbLoopAlarmLevel.SelectedIndex == -1)
            {
                System.Windows.MessageBox.Show("Выберете уровень аварийного сигнала");
                return;
            }
            ((CommonDevice)HartDevice).C100_WritePVAlarmCode(Enums.GetValueFromDescription<AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));
            // The alarm code is written on every version; only the malfunction bit depends on
            // SwVersion 5 or higher. IsChecked.Value assumes the checkbox is not in its third,
            // null state.
            if (((UniversalDevice)HartDevice).SwVersion >= 5)
            {
                bool val = cbIsSensorMalfunctionBit.IsChecked.Value;
                ((SpecialDevice)HartDevice).C223_WriteSensorMalfunctionBit(val);
            }
        }

        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C216_ReadKVD();
        }

        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three coefficients are parsed as double before C217 is sent, so one bad
                // field cancels the whole write. A missing calculation type also throws and is
                // reported.
                var a = TextParser.GetDouble(tbKVDA0.Text);
                var b = TextParser.GetDouble(tbKVDB0.Text);
                var R = TextParser.GetDouble(tbKVDR0.Text);
                ((SpecialDevice)HartDevice).C217_WriteKVD(
                    Enums.GetValueFromDescription<SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()),
                     a, b, R);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }
        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            // Acts as a toggle based on the IsCJEnabled value the model last held. Turning
            // compensation off needs confirmation; turning it on does not.
            if (((SpecialDevice)HartDevice).IsCJEnabled)
            {
                if(System.Windows.MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    ((SpecialDevice)HartDevice).C218_SetCJ(false);
                }
            }
            else
            {
                ((SpecialDevice)HartDevice).C218_SetCJ(true);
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

        /// <summary>
        /// Sends C003.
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

        #endregion


        private void dgInternalParams_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Cancels the edit when the row's entry in InternalParams.Data is read-only. This
            // assumes the grid's row order still matches the order of Data.
            int rowIndex = e.Row.GetIndex();
            if (((SpecialDevice)HartDevice).InternalParams.Data[rowIndex].IsReadOnly)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// This reset passes 1 to C205, while bResetAdjustInternal_Click calls C205 without an
        /// argument.
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }
        /// <summary>
        /// Callback for UserCalibrationMeasure; the dialog chooses sensorNum and this sends C204
        /// with it.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }
        /// <summary>
        /// Callback for UserCalibrationMeasure. IsZeroAdjust chooses C202 (zero) or C203 (span);
        /// only raw and etalon are passed to the device command.
        /// </summary>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            if (IsZeroAdjust)
            {
                ((SpecialDevice)HartDevice).C202_AdjustSensorZero(raw, etalon);
            }
            else
            {
                ((SpecialDevice)HartDevice).C203_AdjustSensorSpan(raw, etalon);
            }
        }
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {

            // The first constructor argument true makes this a zero adjustment, with 1 as the
            // second argument. The dialog reads and adjusts through the two callbacks above.
            UserCalibrationMeasure userCalibration = new UserCalibrationMeasure(true, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            // Modal; the handler returns only after the dialog has closed.
            userCalibration.ShowDialog();
        }

        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            // Same dialog as the zero adjustment, but with false, so AdjustPV sends C203.
            UserCalibrationMeasure userCalibration = new UserCalibrationMeasure(false, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            userCalibration.ShowDialog();
        }

        /// <summary>
        /// Calls C205 without an argument, unlike bResetAdjust_Click, which passes 1.
        /// </summary>
        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust();
        }

        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {

            // Builds the same dialog as bAdjustZeroInternal_Click, with the same arguments.
            UserCalibrationMeasure userCalibration = new UserCalibrationMeasure(true, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            userCalibration.ShowDialog();
        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            // Builds the same dialog as bAdjustSpanInternal_Click, with the same arguments.
            UserCalibrationMeasure userCalibration = new UserCalibrationMeasure(false, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            userCalibration.ShowDialog();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested combo boxes and grids, so only changes
            // raised by the main tab control are handled.
            if (e.OriginalSource == tabControlGeneral)
            {
                if(tabSource.IsSelected)
                { 
                    // Shown when the Source tab is opened on SwVersion 5 or higher; nothing here
                    // hides it again.
                    if (((UniversalDevice)HartDevice).SwVersion >= 5)
                    {
                        cbIsSensorMalfunctionBit.Visibility = Visibility.Visible;
                    }
                }
                if (tabSpecial.IsSelected)
                {
                    // Hidden rather than Collapsed, so below revision 2 the group keeps its space
                    // in the layout.
                    gbPeakDetector.Visibility = ((UniversalDevice)HartDevice).DeviceRevision >= 2 ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Sends C048.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed with the invariant culture, unlike the assembly number. Negative or
                // non-numeric text throws and is reported.
                uint val = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);
                ((SpecialDevice)HartDevice).C213_Write_WriteProtection(val);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // The dialog defaults to No, as in the factory reset.
            MessageBoxResult res = System.Windows.MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (res == MessageBoxResult.Yes)
            {
                ((CommonDevice)HartDevice).C042_DeviceReset();
            }
        }

        /// <summary>
        /// Sends C227.
        /// </summary>
        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C227_ReadPeakDetector();
        }

        /// <summary>
        /// Sends C228.
        /// </summary>
        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C228_ResetPeakDetector();
        }

        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a value that parses as a float reaches C229; a parse error is reported and
                // nothing is sent.
                float val = TextParser.GetFloat(tbPVFixedValue.Text);
                ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.FixedValue, val);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        /// <summary>
        /// Sends Normal mode to stop the simulation, with 0 as the value argument.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.Normal, 0);
        }
    }
}
