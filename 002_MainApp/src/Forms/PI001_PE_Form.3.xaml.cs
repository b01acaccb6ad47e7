/*
 * Code-behind for a WPF form that reads and writes settings of a HART field device. Assigning
 * HartDevice binds the internal-parameter grid, registers cross-thread locks for the bound
 * collections and then runs a fixed series of read commands. After that, each button handler turns
 * control input into one or more device commands on the same Device object. Text input is parsed
 * before any command is sent; parse errors are shown in a message box and logged. Some panels and
 * commands are enabled only when DeviceRevision or SwVersion is at least 2 or 3. The calibration
 * dialogs get ReadRawPV and AdjustPV as callbacks.
 */
using Hart;
using Hart.CommonCommands;
using Hart.SpecialCommands;
using Hart.UniversalCommands;
using MainApp.Converters;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MainApp.Forms
{
    public partial class PI001_PE_Form : UserControl, IHartDevice
	{
        /// <summary>
        /// Starts as a fresh Device, so handlers that run before the setter still reach a non-null
        /// object. Handlers use either this field or HartDevice, and both reach the same instance.
        /// </summary>
        private Device _hd = new Device();
        public Device HartDevice { get
            {
                return _hd;
            }

            set { 
                // The field is assigned first, so every HartDevice read below already refers to
                // the new device.
                _hd = value;
                dgInternalParams.DataContext = HartDevice.InternalParams;
                // EnableCollectionSynchronization lets WPF bindings read a collection changed on
                // another thread, as long as that thread locks the same object. Each collection
                // gets its own lock.
                BindingOperations.EnableCollectionSynchronization(HartDevice.InternalParams.Data, _lock);
                // Indexes 0 to 5 must exist in calibrationADC, or this throws. They are the same
                // indexes that cbCalibrationADCType.SelectedIndex selects later.
                BindingOperations.EnableCollectionSynchronization(HartDevice.calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization(HartDevice.calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(HartDevice.calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(HartDevice.calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization(HartDevice.calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization(HartDevice.calibrationADC[5].CalibrationAdcData, _lockCorrection);
                
                
                // These reads run in this order before the revision checks. The checks therefore
                // see DeviceRevision as it stands after all of them.
                _hd.C210_ReadDeviceAdditionalInfo();
                _hd.C013_ReadTDD();
                _hd.C001_ReadPrimaryVariable();
                _hd.C002_ReadCurrentPercent();
                _hd.C014_ReadPVSensorInfo();
                _hd.C015_ReadDeviceInfo();
                _hd.C214_ReadSensorSettings();

                // The sensor-malfunction bit is read here only when DeviceRevision is 2 or higher.
                // The loop-alarm handlers gate the same command on SwVersion instead.
                if (_hd.DeviceRevision >= 2)
                {
                    _hd.C222_ReadSensorMalfunctionBit();
                }

                // The setter only makes the simulation box visible. Nothing in this file hides it
                // again if a device with a lower revision is assigned later.
                if (_hd.DeviceRevision >= 3)
                {
                    gbSimulationPV.Visibility = Visibility.Visible; 
                }
                    
            } 
        }

        /// <summary>
        /// Field initializers run before the constructor body, so all lock objects exist before the
        /// setter can use them. _lock guards InternalParams.Data, and the other six each guard one
        /// calibration set.
        /// </summary>
        private object _lock = new object();
        private object _lockNothing = new object();
        private object _lockThermopair = new object();
        private object _lockCompenstion = new object();
        private object _lockResistance = new object();
        private object _lockPressure = new object();
        private object _lockCorrection = new object();

        public PI001_PE_Form()
		{
			InitializeComponent();

            // Adds addresses 0 to 63 in order, so an item's index equals its address.
            // BSetPollingAddr_Click relies on this when it sends SelectedIndex as the address
            // byte.
            for (int i = 0; i < 64; i++)
            {
                ComboBoxItem t = new ComboBoxItem();
                t.Content = i.ToString();
                t.HorizontalAlignment = HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(t);
            }            

            // The factory tab starts both disabled and hidden. Nothing in this file shows it
            // again.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Hidden;
        }

        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            // Tag, descriptor and date are read first, then the message.
            _hd.C013_ReadTDD();
            _hd.C012_ReadMessage();
        }

        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            // Only the date is required. Tag, description and message may be empty strings.
            if (!dpDate.SelectedDate.HasValue)
            {
                MessageBox.Show("Выберете дату");
                return;
            }
            // These calls have no try/catch, so an exception from either one leaves the handler
            // uncaught. The message is written only if the tag/descriptor/date write returns
            // normally.
            _hd.C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
            _hd.C017_WriteMessage(tbMessage.Text);
        }

        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            _hd.C001_ReadPrimaryVariable();
            _hd.C002_ReadCurrentPercent();
            _hd.C014_ReadPVSensorInfo();
        }

        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            _hd.C015_ReadDeviceInfo();
            _hd.C014_ReadPVSensorInfo();
        }

        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three values and the transfer function are parsed first, so bad input stops
                // the handler before anything is written. If a later write command throws, the
                // earlier writes have already been sent.
                float lower = tbPVLowerValue.Text.GetFloat();
                float upper = tbPVUpperValue.Text.GetFloat();
                float dempfer = tbPVDempferValue.Text.GetFloat();
                // If no transfer function is selected, SelectedValue is null and ToString throws.
                // The catch block below handles that like a parse error.
                var transferFunction = Enums.GetValueFromDescription<Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString());
                
                _hd.C035_WritePVRangeValue(lower, upper);
                _hd.C034_WritePVDempferValue(dempfer);
                _hd.C047_WritePVTransferFunction(transferFunction);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            _hd.C037_SetPVLowerRange();
        }

        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            _hd.C036_SetPVUpperRange();
        }

        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // Sends 0, the same value the fixed-source button with Tag 0 sends.
            _hd.C040_SetFixedCurrentMode(0);
        }

        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag picks the current: 0 sends 0, 5 to 9 send 4, 8, 12, 16 and 20. For
            // example, Tag "7" becomes byte 7 and sends 12f. Any other tag value sends nothing. A
            // null Tag converts to 0, but a non-numeric Tag throws, and nothing here catches it.
            byte num = Convert.ToByte(((Button)sender).Tag);

            switch (num)
            {
                case 0:
                    _hd.C040_SetFixedCurrentMode(0);
                    break;
                case 5:
                    _hd.C040_SetFixedCurrentMode(4f);
                    break;
                case 6:
                    _hd.C040_SetFixedCurrentMode(8f);
                    break;
                case 7:
                    _hd.C040_SetFixedCurrentMode(12f);
                    break;
                case 8:
                    _hd.C040_SetFixedCurrentMode(16f);
                    break;
                case 9:
                    _hd.C040_SetFixedCurrentMode(20f);
                    break;
            }
        }

        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The value goes straight to the device with no range check here. Only a parse
                // failure is caught.
                float curr = tbSettedSource.Text.GetFloat();
                _hd.C040_SetFixedCurrentMode(curr);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's default result is No, so only an explicit Yes sends the reset.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                _hd.C206_ResetToFactory();               
            }
        }

        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is selected. The exception reuses the catch
                // block, which shows its text and writes the log entry.
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    _hd.C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                }
                else
                    throw new Exception("Номер канала");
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
                // Convert.ToUInt32 uses the current culture. It throws for non-numeric, negative
                // or too-large text, and the catch below reports it.
                UInt32 value = Convert.ToUInt32(tbAssemblyNum.Text);
                // The assembly number must fit in 24 bits. 16777215 passes and 16777216 is
                // rejected. Because every passing value is below 2^24, the cast to int below
                // cannot change it.
                if (value >= 0x1000000) // >= 2^24
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }
                _hd.C019_WriteAssemblyNum((int)value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo's index also picks the calibration type, so the combo items must follow
            // the enum's order. The null checks below are there because SelectionChanged can fire
            // during InitializeComponent, before later named controls exist.
            HartDevice.SelectedCalibrationADC = (Enums.CalibrationType)(byte)cbCalibrationADCType.SelectedIndex;
            if (tbCalibrationADCTemperature != null)
            {
                // Changing the DataContext points the temperature box, count box and grid at the
                // selected calibration set.
                tbCalibrationADCTemperature.DataContext = HartDevice.calibrationADC[cbCalibrationADCType.SelectedIndex];
                tbCalibrationADCTemperature.UpdateLayout();
            }            
            if (nudCalibrationAdcCount != null)
            {
                nudCalibrationAdcCount.DataContext = HartDevice.calibrationADC[cbCalibrationADCType.SelectedIndex];
                nudCalibrationAdcCount.UpdateLayout();
            }
            if (dgCalibrationADC != null)
            {
                dgCalibrationADC.DataContext = HartDevice.calibrationADC[cbCalibrationADCType.SelectedIndex];
                dgCalibrationADC.UpdateLayout();
            }            
        }

        private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
        {

        }

        int calibrationADCSelectedRow = -1;
        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IndexOf returns -1 when CurrentItem is null or not in the grid, so -1 means no row
            // is chosen.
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
            _hd.C214_ReadSensorSettings();
        }

        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            // The three combos are checked in this order, and the first empty one stops the
            // handler with a prompt. Nothing is logged in that case.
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
                // Each combo's SelectedValue text is mapped back to an enum value by its
                // description. A text that matches no description throws and is caught below.
                _hd.C215_WriteSensorSettings(
                    Enums.GetValueFromDescription<Enums.SensorType>(cbSensorType.SelectedValue.ToString()),
                    Enums.GetValueFromDescription<Enums.SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()),
                    Enums.GetValueFromDescription<Enums.SensorMathType>(cbSensorMathType.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
            }
        }

        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            // Device info is always read. The malfunction bit is read only when SwVersion is at
            // least 2, the same condition the write handler uses.
            _hd.C015_ReadDeviceInfo();

            if (_hd.SwVersion >= 2)
            {
                _hd.C222_ReadSensorMalfunctionBit();
            }
        }

        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The alarm current is parsed and written first, then the alarm code. A failure in
                // a later step leaves the earlier writes already sent.
                float curr = tbAlarmCurrentHighValue.Text.GetFloat();
                _hd.C208_WriteLoopErrorHighValue(curr);
                _hd.C100_WritePVAlarmCode(Enums.GetValueFromDescription<Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));
                if (_hd.SwVersion >= 2)
                {
                    // IsChecked is a nullable bool. If the checkbox is in its indeterminate state,
                    // .Value throws InvalidOperationException, which the catch below handles.
                    bool isMalfunctionBitSet = cbIsSensorMalfunctionBit.IsChecked.Value;
                    _hd.C223_WriteSensorMalfunctionBit(isMalfunctionBitSet);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }

        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            // Reads settings for sensors 1 and 2, one after the other.
            _hd.C216_ReadKVD(1);
            _hd.C216_ReadKVD(2);
        }

        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double kvda = tbKVDA0.Text.GetDouble();
                double kvdb = tbKVDB0.Text.GetDouble();
                double kvdr = tbKVDR0.Text.GetDouble();
                
                // Only sensor 1 is written, using the fields whose names end in 0. All three
                // numbers are parsed before the call, so a bad entry sends nothing.
                _hd.C217_WriteKVD(1, 
                    Enums.GetValueFromDescription<Enums.SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), 
                    kvda, kvdb, kvdr);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }     

        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            // This works as a toggle based on IsCJEnabled. Turning compensation off needs a Yes
            // confirmation; turning it on is sent at once.
            if (_hd.IsCJEnabled)
            {
                if (MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\n" +
                        "Она будет автоматически включена при перезапуске устройства", "Внимание",
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    _hd.C218_SetCJ(false);
                }
            }
            else
            {
                _hd.C218_SetCJ(true);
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
            _hd.C003_ReadCurrent4Value();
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
            // The grid row index is used as an index into InternalParams.Data. This relies on the
            // grid showing Data in its original order, without sorting or filtering. Read-only
            // entries have their edit cancelled.
            int row = e.Row.GetIndex();
            if (HartDevice.InternalParams.Data[row].IsReadOnly)
            {
                e.Cancel = true;
            }
        }

        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            // Resets the adjustment of sensor 1 only, the same call bResetAdjustInternal_Click
            // makes.
            HartDevice.C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Given to the calibration dialog as its ReadRawPV callback, so the dialog can ask for the
        /// raw reading of a chosen sensor.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            HartDevice.C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// Given to the dialog as its Adjust callback. The flag picks zero adjustment (C202) or
        /// span adjustment (C203), and both receive the raw reading and the reference value.
        /// </summary>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, Single raw, Single etalon)
        {
            if (IsZeroAdjust)
            {
                HartDevice.C202_AdjustSensorZero(sensorNum, raw, etalon);
            }
            else
            {
                HartDevice.C203_AdjustSensorSpan(sensorNum, raw, etalon);
            }
        }

        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            // The first constructor argument is true here and false in the span handlers, and
            // every handler passes sensor 1. ShowDialog blocks until the dialog closes, with the
            // main window as its owner.
            UserCalibrationMeasure UserCalibration = new UserCalibrationMeasure(true, 1);
            UserCalibration.Owner = Application.Current.MainWindow;
            UserCalibration.DataContext = this.HartDevice;
            UserCalibration.ReadRawPV = ReadRawPV;            
            UserCalibration.Adjust = AdjustPV;
            UserCalibration.ShowDialog();
        }

        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            // Identical to the zero handler except for false as the first constructor argument.
            UserCalibrationMeasure UserCalibration = new UserCalibrationMeasure(false, 1);
            UserCalibration.Owner = Application.Current.MainWindow;
            UserCalibration.DataContext = this.HartDevice;
            UserCalibration.ReadRawPV = ReadRawPV;
            UserCalibration.Adjust = AdjustPV;
            UserCalibration.ShowDialog();
        }

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            HartDevice.C205_ResetSensorAdjust(1);
        }

        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            // Builds the same dialog, with the same callbacks, as bAdjustZeroInternal_Click.
            UserCalibrationMeasure UserCalibration = new UserCalibrationMeasure(true, 1);
            UserCalibration.Owner = Application.Current.MainWindow;
            UserCalibration.DataContext = this.HartDevice;
            UserCalibration.ReadRawPV = ReadRawPV;
            UserCalibration.Adjust = AdjustPV;
            UserCalibration.ShowDialog();
        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            // Builds the same dialog as bAdjustSpanInternal_Click.
            UserCalibrationMeasure UserCalibration = new UserCalibrationMeasure(false, 1);
            UserCalibration.Owner = Application.Current.MainWindow;
            UserCalibration.DataContext = this.HartDevice;
            UserCalibration.ReadRawPV = ReadRawPV;
            UserCalibration.Adjust = AdjustPV;
            UserCalibration.ShowDialog();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as combo boxes inside the
            // tabs. Checking OriginalSource means only a tab switch on tabControlGeneral is
            // handled here.
            if (e.OriginalSource == tabControlGeneral)
            {
                if (tabSpecial.IsSelected)
                {
                    // Visibility is recomputed each time the tab is selected, using the current
                    // device's values. For example, DeviceRevision 1 hides the peak-detector box.
                    gbPeakDetector.Visibility = HartDevice.DeviceRevision >= 2 ?
                        Visibility.Visible :
                        Visibility.Hidden;
                }

                if (tabSource.IsSelected)
                {
                    cbIsSensorMalfunctionBit.Visibility = HartDevice.SwVersion >= 2 ?
                        Visibility.Visible :
                        Visibility.Hidden;
                }
            }
        }

        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            _hd.C048_ReadAdditionalDeviceStatus();
        }

        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed with the invariant culture, so any whole number from 0 to 4294967295 is
                // accepted. Other text throws and is reported below.
                UInt32 password = Convert.ToUInt32(tbDeviceAccessPassword.Text, System.Globalization.CultureInfo.InvariantCulture);
                _hd.C213_Write_WriteProtection(password);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // No is the default button, so an accidental Enter does not restart the device.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                _hd.C042_DeviceReset();
            }
        }

        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            _hd.C227_ReadPeakDetector();
        }

        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            _hd.C228_ResetPeakDetector();
        }

        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float value = tbPVFixedValue.Text.GetFloat();
                // Parse errors are caught before the simulation command is sent.
                _hd.C229_SetPVSimulationValue(Enums.DeviceVariableCommand.PV, value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            // OFF turns simulation off. The value 0 is passed only because the command takes a
            // value argument.
            _hd.C229_SetPVSimulationValue(Enums.DeviceVariableCommand.OFF, 0);
        }
    }
}
