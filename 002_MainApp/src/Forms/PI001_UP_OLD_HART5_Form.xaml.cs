/*
 * Operates one HART device through a WPF user control. Assigning HartDevice binds the device's
 * collections to the grids with per-collection locks, runs an initial series of read commands and
 * reveals controls gated by device revision. Each button handler then reads its input fields,
 * shows and logs any parse error, and sends one or more numbered commands by casting the same
 * device object to UniversalDevice, CommonDevice, SpecialDevice or PI001_UP_OLD_HART5.
 * Irreversible actions ask for a Yes/No confirmation with No as the default. The adjustment
 * dialogs get ReadRawPV and AdjustPV as delegates, so the dialog drives sensor adjustment through
 * this form.
 */
using Hart;
using Hart.CommonCommands;
using Hart.SpecialCommands;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;
using MainApp.Converters;
using MainApp.HartDevices;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_UP_OLD_HART5_Form.xaml
    /// </summary>
    public partial class PI001_UP_OLD_HART5_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Starts as a plain Hart.Device. Every handler casts it to a more specific device type, so
        /// the handlers depend on HartDevice having first been set to an object that is all of
        /// those types.
        /// </summary>
        private Hart.Device _hd = new Hart.Device();
        
        /// <summary>
        /// Lock passed to EnableCollectionSynchronization for InternalParams.Data, which
        /// dgInternalParams displays.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// This and the next five locks each guard one calibrationADC slot, indexes 0 to 5 in
        /// declaration order. Separate lock objects let each slot's collection be synchronized on
        /// its own.
        /// </summary>
        private object _lockNothing = new object();
        private object _lockThermopair = new object();
        private object _lockCompenstion = new object();
        private object _lockResistance = new object();
        private object _lockPressure = new object();
        private object _lockCorrection = new object();

        public Hart.Device HartDevice
        {
            get
            {
                return _hd;
            }
            set
            {
                _hd = value;
                // The setter casts _hd, not the incoming value directly, so the new device must
                // already be stored in the field before these casts run.
                dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;
                // EnableCollectionSynchronization lets WPF bindings read a collection that another
                // thread changes, as long as the changes are made under the same lock. It is
                // registered here before any command is sent.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, _lock);

                // Assumes calibrationADC has at least six entries. The combo box in
                // CbCalibrationADCType_SelectionChanged indexes the same array by SelectedIndex.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);

                ((SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();
                ((UniversalDevice)_hd).C013_ReadTDD();
                ((UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((UniversalDevice)_hd).C014_ReadPVSensorInfo();
                ((UniversalDevice)_hd).C015_ReadDeviceInfo();
                ((PI001_UP_OLD_HART5)_hd).C219_ReadInputType();
                // C222 is sent only for revision 2 or later. For example, a device reporting
                // revision 1 skips it and still gets every read above.
                if (((UniversalDevice)_hd).DeviceRevision >= 2)
                {
                    ((SpecialDevice)_hd).C222_ReadSensorMalfunctionBit();
                }
                // The simulation group box is only ever made visible here and is never hidden
                // again, so assigning a lower-revision device afterwards leaves it shown.
                if (((UniversalDevice)_hd).DeviceRevision >= 3)
                {
                    gbSimulationPV.Visibility = Visibility.Visible;
                }

            }
        }

        public PI001_UP_OLD_HART5_Form()
        {
            InitializeComponent();
            // Fills the polling-address list with 0 to 15 in order, so an item's SelectedIndex
            // equals its address. BSetPollingAddr_Click relies on that.
            for (int i = 0; i < 16; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = i.ToString();
                cbi.HorizontalAlignment = HorizontalAlignment.Center;

                cbPollingAddr.Items.Add(cbi);
            }

            // The factory tab is both disabled and collapsed, so it can neither be seen nor used.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reads with C013 first and then C012, the counterparts of the two writes in
        /// WriteTTD_Click.
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            // No command is sent until a date is picked. After that, C018 is sent before C017.
            if (dpDate.SelectedDate == null)
            {
                MessageBox.Show("Выберете дату");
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
                // All three fields and the transfer function are read before the first write, so
                // a bad field stops the handler with nothing sent.
                float pvLower = TextParser.GetFloat(tbPVLowerValue.Text);
                // GetFloat throws on text it cannot parse. The catch below shows and logs the
                // error before any command is sent.
                float pvUpper = TextParser.GetFloat(tbPVUpperValue.Text);
                float dempfer = TextParser.GetFloat(tbPVDempferValue.Text);
                // Maps the selected display text back to a TransferFunction value. A null
                // SelectedValue also throws here, before the writes.
                var transferFunction = Enums.GetValueFromDescription<TransferFunction>(cbTransferFunction.SelectedValue.ToString());

                ((CommonDevice)HartDevice).C035_WritePVRangeValue(pvLower, pvUpper);
                ((CommonDevice)HartDevice).C034_WritePVDempferValue(dempfer);
                ((CommonDevice)HartDevice).C047_WritePVTransferFunction(transferFunction);
            }
            catch (Exception ex)
            {
                // This message box shows the parser's own message. The log entry records only
                // which operation failed.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        /// <summary>
        /// Takes no input: C037 is sent without any value from the form.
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
        /// Sends 0, the same value as a button whose Tag is 0 in BSetFixedSource_Click.
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
        }

        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // The percent value comes from the button's Tag set in XAML. It is a byte, so a Tag
            // that cannot convert throws here, outside any try block.
            byte percent = Convert.ToByte(((Button)sender).Tag);

            // Maps the tag to a command argument: 0 gives 0, 5 gives 4, 6 gives 8, and so on up to
            // 9, which gives 20. Any other tag sends nothing.
            switch (percent)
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
                // Unlike the preset buttons, the typed value is passed through as a float with no
                // range check in this handler.
                float value = TextParser.GetFloat(tbSettedSource.Text);

                ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The default result is No, so pressing Enter without choosing sends nothing.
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
                // SelectedIndex -1 means nothing is chosen. The thrown message reaches the same
                // catch as any error from the write command.
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    ((UniversalDevice)HartDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                }
                else { throw new Exception("Номер канала"); }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 uses the current culture and throws on negative, non-numeric or
                // too-large text. Each of these is caught below.
                uint num = Convert.ToUInt32(tbAssemblyNum.Text);
                // Limits the value to 24 bits: 16777215 passes and 16777216 is rejected. Because
                // of this bound, the cast to int below cannot overflow.
                if(num >= 16777216)
                {
                    throw new Exception(string.Format("Введенное число больше 16777215 (2^24-1)")); 
                }
                
                ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)num);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// SelectedIndex is used both as the CalibrationType value and as the index into
        /// calibrationADC, so the combo box items must follow the enum and array order.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (HartDevice as SpecialDevice).SelectedCalibrationADC = (Enums.CalibrationType)(byte)cbCalibrationADCType.SelectedIndex;

            // The null checks cover the event firing during InitializeComponent, before controls
            // declared later in XAML exist. Pressure allows up to 10 calibration points, and every
            // other type allows 5.
            if (nudCalibrationAdcCount != null) nudCalibrationAdcCount.Maximum = (HartDevice as SpecialDevice).SelectedCalibrationADC == Enums.CalibrationType.C_PRESSURE ? 10 : 5;
            if (tbCalibrationADCTemperature != null)
            {
                // Swapping the DataContext rebinds the temperature box, point counter and grid to
                // the slot just selected. UpdateLayout forces the change to apply at once.
                tbCalibrationADCTemperature.DataContext = (HartDevice as SpecialDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                tbCalibrationADCTemperature.UpdateLayout();
            }
            if (nudCalibrationAdcCount != null)
            {
                nudCalibrationAdcCount.DataContext = (HartDevice as SpecialDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                nudCalibrationAdcCount.UpdateLayout();
            }
            if (dgCalibrationADC != null)
            {
                dgCalibrationADC.DataContext = (HartDevice as SpecialDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                dgCalibrationADC.UpdateLayout();
            }
        }

        /// <summary>
        /// Index of the calibration grid's current row, kept up to date by
        /// DgCalibrationADC_SelectionChanged. It is -1 when no row is current.
        /// </summary>
        int calibrationADCSelectedRow = -1;


        private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
        {
        }

        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IndexOf returns -1 when CurrentItem is null or not in Items.
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((PI001_UP_OLD_HART5)HartDevice).C219_ReadInputType();
        }

        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            // Index -1 means no sensor type is chosen, and in that case no command is sent.
            if(cbSensorType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете правильный тип ЧЭ");
                return;
            }

            ((PI001_UP_OLD_HART5)HartDevice).C220_WriteInputType(Enums.GetValueFromDescription<SensorType>(cbSensorType.SelectedValue.ToString()));
        }

        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            // C222 is read only when SwVersion is 5 or higher, after C015 has been sent.
            if (((UniversalDevice)HartDevice).SwVersion >= 5)
            {
                ((SpecialDevice)HartDevice).C222_ReadSensorMalfunctionBit();
            }
        }

        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            if (cbLoopAlarmLevel.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете уровень аварийного сигнала");
                return;
            }
            ((CommonDevice)HartDevice).C100_WritePVAlarmCode(Enums.GetValueFromDescription<Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));
            // The malfunction bit is written only after the alarm code, and only for SwVersion 5
            // or higher. That is the same condition under which TabControl_SelectionChanged shows
            // the checkbox.
            if (((UniversalDevice)HartDevice).SwVersion >= 5)
            {
                bool arg = (bool)cbIsSensorMalfunctionBit.IsChecked;
                ((SpecialDevice)HartDevice).C223_WriteSensorMalfunctionBit(arg);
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
                // All three coefficients are parsed before C217 is sent, so one bad field stops
                // the write entirely.
                double a = TextParser.GetDouble(tbKVDA0.Text);
                double b = TextParser.GetDouble(tbKVDB0.Text);
                double r = TextParser.GetDouble(tbKVDR0.Text);

                ((SpecialDevice)HartDevice).C217_WriteKVD(Enums.GetValueFromDescription<Enums.SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), a, b, r);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }

        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            // Acts as a toggle based on IsCJEnabled. Turning it off needs confirmation, while
            // turning it back on is sent directly.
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
            // The row index maps straight into InternalParams.Data, which is the grid's bound
            // collection. Cancelling keeps rows marked IsReadOnly from entering edit mode.
            int rowIndex = e.Row.GetIndex();
            
            if (((SpecialDevice)HartDevice).InternalParams.Data[rowIndex].IsReadOnly)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Passes 1 explicitly, while bResetAdjustInternal_Click calls C205 without an argument.
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Given to UserCalibrationMeasure as its ReadRawPV delegate, so the dialog fetches raw
        /// values through this form's device.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }

        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            // The flag picks the command: true sends zero adjustment with C202, and false sends
            // span adjustment with C203, each with the raw and reference values.
            if (IsZeroAdjust)
                ((SpecialDevice)HartDevice).C202_AdjustSensorZero(raw, etalon);
            else
                ((SpecialDevice)HartDevice).C203_AdjustSensorSpan(raw, etalon);
        }

        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            // The first constructor argument selects zero adjustment (true) or span adjustment
            // (false). The dialog is owned by the main window and modal, so this handler waits
            // until it closes.
            UserCalibrationMeasure adjust = new UserCalibrationMeasure(true, SensorNum: 1);
            adjust.Owner = Application.Current.MainWindow;
            adjust.DataContext = HartDevice;
            adjust.ReadRawPV = ReadRawPV;
            adjust.Adjust = AdjustPV;
            
            adjust.ShowDialog();
        }

        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure adjust = new UserCalibrationMeasure(false, SensorNum: 1);
            adjust.Owner = Application.Current.MainWindow;
            adjust.DataContext = HartDevice;
            adjust.ReadRawPV = ReadRawPV;
            adjust.Adjust = AdjustPV;
            adjust.ShowDialog();
        }

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust();
        }

        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            // Builds the same dialog as bAdjustZeroInternal_Click, with the same sensor number and
            // delegates.
            UserCalibrationMeasure adjust = new UserCalibrationMeasure(true, SensorNum: 1);
            adjust.Owner = Application.Current.MainWindow;
            adjust.DataContext = HartDevice;
            adjust.ReadRawPV = ReadRawPV;
            adjust.Adjust = AdjustPV;
            adjust.ShowDialog();

        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            // Builds the same dialog as bAdjustSpanInternal_Click.
            UserCalibrationMeasure adjust = new UserCalibrationMeasure(false, SensorNum: 1);
            adjust.Owner = Application.Current.MainWindow;
            adjust.DataContext = HartDevice;
            adjust.ReadRawPV = ReadRawPV;
            adjust.Adjust = AdjustPV;
            adjust.ShowDialog();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested combo boxes, grids and tab controls.
            // Checking OriginalSource limits this handler to page changes in the general tab
            // control.
            if(e.OriginalSource == tabControlGeneral)
            {
                if (tabSource.IsSelected)
                {
                    if (((UniversalDevice)HartDevice).SwVersion >= 5)
                    {
                        // The checkbox is only ever made visible, matching the SwVersion check
                        // used by the loop alarm read and write handlers.
                        cbIsSensorMalfunctionBit.Visibility = Visibility.Visible;
                    }
                }

                if(tabSpecial.IsSelected)
                {
                    // Uses Hidden rather than Collapsed, so the peak detector box keeps its layout
                    // space on devices below revision 2.
                    gbPeakDetector.Visibility = ((UniversalDevice)HartDevice).DeviceRevision >= 2 ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsing uses InvariantCulture and accepts 0 to 4294967295. Anything else is
                // caught and shown below.
                UInt32 num = Convert.ToUInt32(tbDeviceAccessPassword.Text, System.Globalization.CultureInfo.InvariantCulture);

                ((SpecialDevice)HartDevice).C213_Write_WriteProtection(num);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // Confirms before sending C042, with No as the default answer.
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

        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The typed value is sent with the FixedValue code. bDisablePvSimulation_Click
                // later switches back with the same command.
                float value = TextParser.GetFloat(tbPVFixedValue.Text);

                ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.FixedValue, value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        /// <summary>
        /// Simulation is turned off with the same command 229 and the Normal code. 0 is passed
        /// only to fill the value argument.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.Normal, 0);
        }
    }
}
