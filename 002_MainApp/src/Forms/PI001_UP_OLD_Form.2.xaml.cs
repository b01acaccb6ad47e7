/*
 * Turns button clicks into numbered device commands on one shared device object, and shows and
 * logs input errors. Assigning HartDevice is the entry point. It binds the internal-parameter grid
 * and registers lock objects so WPF can watch the device's collections when they change off the UI
 * thread. It then sends a batch of reads that fill the panel. Every handler afterwards casts that
 * same object to UniversalDevice, CommonDevice or SpecialDevice as each command needs, so the
 * assigned object must support all three casts. Write handlers mostly parse text fields inside a
 * try block, send commands one after another, and report any exception. Some controls appear only
 * when the device revision or software version from those reads is high enough.
 */
using Hart;
using Hart.CommonCommands;
using Hart.SpecialCommands;
using Hart.UniversalCommands;
using MainApp.Converters;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MainApp.Forms
{
    public partial class PI001_UP_OLD_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Holds the device every handler talks to; it is replaced only through the HartDevice
        /// setter, which also does the binding and initial reads.
        /// </summary>
        private Device _hd = new Device();

        /// <summary>
        /// Assigning this property connects the panel to a device, so it must be set before any
        /// button is used; the setter does every binding and the first reads.
        /// </summary>
        public Device HartDevice
        {
            get
            {
                return _hd;
            }
            set
            {
                _hd = value;

                // Binds the factory parameter grid to the device's internal parameters;
                // dgInternalParams_BeginningEdit reads rows from the same Data collection.
                dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;

                //collections
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, _lock);
                // Each bindable collection gets its own lock object: WPF takes that lock when it
                // reads the collection, so code that changes it from another thread must lock the
                // same object. The six calibration sets are indexed 0 to 5, the same indexes
                // CbCalibrationADCType_SelectionChanged uses.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);
                 
                #region Перезапись параметров устройства
                ((SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();
                ((UniversalDevice)_hd).C013_ReadTDD();
                ((UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((UniversalDevice)_hd).C014_ReadPVSensorInfo();
                ((UniversalDevice)_hd).C015_ReadDeviceInfo();
                ((SpecialDevice)_hd).C214_ReadSensorSettings();
                // The sensor malfunction bit is read only for DeviceRevision 2 or higher; revision
                // 1 devices skip C222.
                if (((UniversalDevice)_hd).DeviceRevision > 1)
                {
                    ((SpecialDevice)_hd).C222_ReadSensorMalfunctionBit();
                }
                // The simulation group starts collapsed in the markup and is shown here only for
                // revision 3 or higher; nothing in this setter collapses it again.
                if (((UniversalDevice)_hd).DeviceRevision > 2)
                {
                    gbSimulationPV.Visibility = System.Windows.Visibility.Visible;
                }
                #endregion
            }
        }

        /// <summary>
        /// Paired with InternalParams.Data in the HartDevice setter.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// These six locks belong to calibrationADC[0] to calibrationADC[5] in that order; each
        /// must stay paired with the same collection for WPF's synchronized access to hold.
        /// </summary>
        private object _lockNothing = new object();

        private object _lockThermopair = new object();

        private object _lockCompenstion = new object();

        private object _lockResistance = new object();

        private object _lockPressure = new object();

        private object _lockCorrection = new object();

        /// <summary>
        /// Index of the current row in the calibration grid, or -1 when there is none; updated by
        /// DgCalibrationADC_SelectionChanged.
        /// </summary>
        private int calibrationADCSelectedRow = -1;

        public PI001_UP_OLD_Form()
        {
            InitializeComponent();
            //Заполняем список доступных адресов
            for (var i = 0; i < 64; i++)
            {
                // Items are added for addresses 0 to 63 in order, so an item's index equals its
                // address and BSetPollingAddr_Click sends SelectedIndex directly.
                var item = new ComboBoxItem()
                {
                    Content = i.ToString(),
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                cbPollingAddr.Items.Add(item);
            }
            // The factory tab starts disabled and collapsed; nothing in this class enables or
            // shows it again.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Refreshes tag, descriptor and date with C013, then the message with C012.
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        /// <summary>
        /// SelectedDate is nullable, so with no date picked .Value throws InvalidOperationException
        /// before anything is sent, and the catch below reports it. The message is written only
        /// after the tag write returns.
        /// </summary>
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ((UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
                ((UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи тега");
            }
        }

        /// <summary>
        /// Перезаписываем информацию об измеряемой
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Re-reads device info and PV sensor info so the range, damping and transfer function
        /// fields reflect the device.
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Записываем настройки диапазона измерений
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three values are parsed before any command, so bad text in any field sends
                // nothing at all.
                var lowerValue = TextParser.GetFloat(tbPVLowerValue.Text);
                var upperValue = TextParser.GetFloat(tbPVUpperValue.Text);
                var dempferValue = TextParser.GetFloat(tbPVDempferValue.Text);

                ((CommonDevice)HartDevice).C035_WritePVRangeValue(lowerValue, upperValue);
                ((CommonDevice)HartDevice).C034_WritePVDempferValue(dempferValue);
                ((CommonDevice)HartDevice).C047_WritePVTransferFunction(Enums.GetValueFromDescription<Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                // Parse failures and an empty transfer function selection (SelectedValue null) end
                // up here; commands already sent before a failing one stay applied.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        /// <summary>
        /// No value goes from the panel; only command C037 is sent.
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
        /// Отключаем фиксированный источник
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
        }

        /// <summary>
        /// Устанавливаем фиксированный источник
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // Tags come from the markup as strings and Convert.ToByte parses them. Tags 5 to 9 map
            // to 4, 8, 12, 16 and 20 in steps of 4; for example, Tag "7" gives 12.0. Tag 0 sends
            // 0, as BDisableFixedSource_Click does, and any other value sends nothing.
            switch (Convert.ToByte(((Button)sender).Tag))
            {
                case 0:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0F);
                    break;
                case 5:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(4F);
                    break;
                case 6:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(8.0F);
                    break;
                case 7:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(12.0F);
                    break;
                case 8:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(16.0F);
                    break;
                case 9:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(20.0F);
                    break;
                default:
                    break;
            }
        }

        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The parsed current is sent unchanged; a TextParser failure is shown and logged
                // below.
                var settedValue = TextParser.GetFloat(tbSettedSource.Text);
                ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(settedValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        } 

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation defaults to No, and the factory reset is sent only on Yes.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\n" +
                                "Отменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((SpecialDevice)HartDevice).C206_ResetToFactory();
            }
        }

        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Index -1 means nothing is selected; the exception exists only so the catch below
                // shows and logs it like the other input errors.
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
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 throws FormatException for non-numeric text and
                // OverflowException for negative or too-large text; both are caught below.
                var assemblyNum = Convert.ToUInt32(tbAssemblyNum.Text);
                // The limit keeps the number within 24 bits: 16777215 passes and 16777216 is
                // rejected, so the cast to int below never changes the value.
                if (assemblyNum >= 0x01000000)
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }
                ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)assemblyNum);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// Смена типа калибровки, заполняем грид возможными параметрами
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)HartDevice).SelectedCalibrationADC = (Enums.CalibrationType)cbCalibrationADCType.SelectedIndex;
            // The selected index is cast to the calibration type and also used as the index into
            // calibrationADC, so the combo's item order must match both. The null checks guard
            // against the named controls not existing yet when the event fires.
            if (nudCalibrationAdcCount != null)
            {
                // The Correction type allows up to 10 points; every other type allows 5. For
                // example, switching from Correction to another type lowers the maximum from 10 to
                // 5.
                nudCalibrationAdcCount.Maximum = (((SpecialDevice)HartDevice).SelectedCalibrationADC != Enums.CalibrationType.Correction ? 5 : 10);
            }
            if (tbCalibrationADCTemperature != null)
            {
                // Retargeting DataContext moves the temperature box, point count and grid to the
                // chosen set together; UpdateLayout forces an immediate layout pass.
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

        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // CurrentItem is the focused row; IndexOf returns -1 when it is null or not among
            // Items.
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Re-reads sensor type, connection scheme and math type from the device.
        /// </summary>
        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C214_ReadSensorSettings();
        }

        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            // Each of the three combos needs a selection; the first empty one shows a message and
            // stops before anything is sent.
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
                ((SpecialDevice)HartDevice).C215_WriteSensorSettings(Enums.GetValueFromDescription<Enums.SensorType>(cbSensorType.SelectedValue.ToString()), Enums.GetValueFromDescription<Enums.SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()), Enums.GetValueFromDescription<Enums.SensorMathType>(cbSensorMathType.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
            }
        }

        /// <summary>
        /// Reads device info, then the malfunction bit; unlike the HartDevice setter, this handler
        /// reads the bit without any revision check.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((SpecialDevice)HartDevice).C222_ReadSensorMalfunctionBit();
        }

        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The high alarm current is parsed and written first. If the alarm level combo is
                // empty or the check box has no value, C208 has already been sent when the
                // exception reaches the catch.
                var loopError = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                ((SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(loopError);
                ((CommonDevice)HartDevice).C100_WritePVAlarmCode(Enums.GetValueFromDescription<Enums.AlarmLevel> (cbLoopAlarmLevel.SelectedValue.ToString()));
                // IsChecked is nullable; .Value throws for an indeterminate check box, which the
                // catch reports.
                bool IsMalfunctionSet = cbIsSensorMalfunctionBit.IsChecked.Value;
                ((SpecialDevice)HartDevice).C223_WriteSensorMalfunctionBit(IsMalfunctionSet);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }

        /// <summary>
        /// Only sensor number 1 is read.
        /// </summary>
        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C216_ReadKVD((byte)1);
        }

        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A, B and R come from the controls suffixed 0 and are written for sensor number
                // 1, the same number BReadKVDSettings_Click reads. All three are parsed before the
                // write, so one bad field sends nothing.
                var A = TextParser.GetDouble(tbKVDA0.Text);
                var B = TextParser.GetDouble(tbKVDB0.Text);
                var R = TextParser.GetDouble(tbKVDR0.Text);

                ((SpecialDevice)HartDevice).C217_WriteKVD((byte)1, Enums.GetValueFromDescription<Enums.SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), A, B, R);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }

        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            // Toggles cold-junction compensation according to IsCJEnabled as the device object
            // holds it; no read is sent first. Only switching off asks for confirmation. Both the
            // measure-tab and factory-tab buttons use this handler.
            if (((SpecialDevice)HartDevice).IsCJEnabled == true)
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

        #region Слабо используемые команды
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

        /// <summary>
        /// Reads the loop current value with C003.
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

        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Expects grid rows to be in the same order as InternalParams.Data; setting Cancel
            // stops any edit of a read-only parameter.
            var index = e.Row.GetIndex();
            if (((SpecialDevice)HartDevice).InternalParams.Data[index].IsReadOnly)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Resets the user zero and span adjustment of sensor 1; bResetAdjustInternal_Click sends
        /// the same command.
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Handed to UserCalibrationMeasure so the dialog can request a raw reading without holding
        /// the device itself.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            // IsZeroAdjust selects C202 for zero, otherwise C203 for span; raw and etalon are
            // passed through unchanged from the dialog.
            if (IsZeroAdjust)
            {
                ((SpecialDevice)HartDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
            }
            else
            {
                ((SpecialDevice)HartDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
            }
        }

        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            // The first constructor argument is true for zero and false for span, and every button
            // passes 1 as the second. The dialog runs the steps through the ReadRawPV and Adjust
            // callbacks, and ShowDialog blocks until it closes. The measure-tab and factory-tab
            // buttons build identical dialogs.
            var calibDlg = new UserCalibrationMeasure(true, 1)
            { 
                Owner = Application.Current.MainWindow, 
                DataContext = HartDevice, 
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV), 
                Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV) 
            };
            calibDlg.ShowDialog();
        }

        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            var calibDlg = new UserCalibrationMeasure(false, 1)
            { 
                Owner = Application.Current.MainWindow, 
                DataContext = HartDevice, 
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV), 
                Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV) 
            };
            calibDlg.ShowDialog();
        }

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }

        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            var calibDlg = new UserCalibrationMeasure(true, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV)
            };
            calibDlg.ShowDialog();
        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            var calibDlg = new UserCalibrationMeasure(false, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV)
            };
            calibDlg.ShowDialog();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as combo boxes, data grids
            // and the inner factory tab control, so only events raised by the outer tab control
            // are handled.
            if (e.OriginalSource == tabControlGeneral) //отлавливаем только TapControl, а дочерние для нас - не события
            {
                if (tabSpecial.IsSelected)
                {
                    // The peak detector group appears from revision 2; Hidden rather than
                    // Collapsed keeps its layout space.
                    gbPeakDetector.Visibility = ((UniversalDevice)HartDevice).DeviceRevision >= 2 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                }
                if (tabSource.IsSelected)
                {
                    // This check uses SwVersion, not DeviceRevision as the other visibility rules
                    // do.
                    cbIsSensorMalfunctionBit.Visibility = ((UniversalDevice)HartDevice).SwVersion >= 2 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Reads the additional device status with C048.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed with the invariant culture into a UInt32, so only 0 to 4294967295 is
                // accepted; other text throws and is reported below.
                var password = Convert.ToUInt32(tbDeviceAccessPassword.Text, System.Globalization.CultureInfo.InvariantCulture);
                ((SpecialDevice)HartDevice).C213_Write_WriteProtection(password);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // The restart is sent only on Yes; the default answer is No.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((CommonDevice)HartDevice).C042_DeviceReset();
            }
        }

        /// <summary>
        /// Reads the peak values with C227; bResetPeakDetector_Click clears them with C228.
        /// </summary>
        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C227_ReadPeakDetector();
        }

        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C228_ResetPeakDetector();
        }

        /// <summary>
        /// Задание значения первичной переменной
        /// </summary>
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ON_PUSH with the parsed value starts simulation; bDisablePvSimulation_Click ends
                // it by sending ON_POP with 0.
                float settedValue = TextParser.GetFloat(tbPVFixedValue.Text);
                ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Enums.DeviceVariableCommand.ON_PUSH, settedValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }
        /// <summary>
        /// ON_POP Возвращение устройства в штатный режим работы
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Enums.DeviceVariableCommand.ON_POP, 0);
        }
    }
}
