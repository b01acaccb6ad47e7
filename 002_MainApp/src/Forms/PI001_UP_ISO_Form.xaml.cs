/*
 * Lets a user read and change the settings of a two-sensor field-bus transmitter through a WPF
 * control, with one click handler for each button in the XAML. Assigning HartDevice registers
 * locks on the device's observable collections, binds the grids to the device's data and sends the
 * first batch of read commands. After that, each handler casts the same device to UniversalDevice,
 * CommonDevice or SpecialDevice and calls one or more numbered commands in a fixed order. Write
 * handlers parse the text boxes and look up the combo-box descriptions before they send anything
 * that depends on them. Input failures are caught, shown in a message box and logged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Hart.SpecialCommands;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;
using Hart.CommonCommands;
using Hart;
using MainApp.Converters;
using System.Windows.Data;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_UP_ISO_Form.xaml
    /// </summary>
    public partial class PI001_UP_ISO_Form : UserControl, IHartDevice
    {
        #region IHartDevice
        /// <summary>
        /// Setting this property is what makes the form usable: it binds the grids, registers the
        /// collection locks and then sends the first batch of reads. Every handler below assumes
        /// the assigned object is a SpecialDevice, and so also a CommonDevice and a
        /// UniversalDevice.
        /// </summary>
        public Hart.Device HartDevice {
            get => _hd;
            set {
                // The field is stored first because the lines below read the device back through
                // both the property and the field.
                _hd = value;

                // The internal-parameters grid binds its ItemsSource to Data, so its DataContext
                // must be the InternalParams object and not the collection.
                dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;
                // EnableCollectionSynchronization makes WPF take the given lock whenever a binding
                // reads this collection, so the collection can change on a thread other than the
                // UI thread. Each collection gets its own lock object.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, _lock);

                // The nine calibration tables are addressed by array position 0 to 8.
                // CbCalibrationADCType_SelectionChanged uses the same positions, so the order of
                // the combo-box items must match this order.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[6].CalibrationAdcData, _lockPressure2);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[7].CalibrationAdcData, _lockCorrection2);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[8].CalibrationAdcData, _lockResistanceHigh);

                // The three user-correction tables follow the items of cbReviseSensorType: 0 is
                // sensor 1, 1 is sensor 2 and 2 is the current loop.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).UserCorrection[0].Points, _lockReviseSensor1);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).UserCorrection[1].Points, _lockReviseSensor2);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).UserCorrection[2].Points, _lockReviseCurrentLoop);

                // Until the user picks another entry in cbReviseSensorType, the correction grid,
                // point counter and enable check box show table 0. The reads that follow fill in
                // the status, tag, message, variables, range, sensor and alarm data, and they run
                // only after the locks and bindings above are in place.
                dgRevisePoints.DataContext = ((SpecialDevice)_hd).UserCorrection[0];
                nudRevisePointCount.DataContext = ((SpecialDevice)_hd).UserCorrection[0];
                chbReviceEnabled.DataContext = ((SpecialDevice)_hd).UserCorrection[0];

                // загрузка информации о доп статусах
                ((SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();

                //загрузка общиx данныx
                ((UniversalDevice)_hd).C013_ReadTDD();
                ((UniversalDevice)_hd).C012_ReadMessage();
                ((UniversalDevice)_hd).C020_ReadLongTag();
                ((UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((UniversalDevice)_hd).C009_ReadDeviceVariablesWStatus(new byte[] { 246, 247, 248, 249, 244, 245 });
                ((UniversalDevice)_hd).C014_ReadPVSensorInfo();

                // загрузка измерений
                ((UniversalDevice)_hd).C015_ReadDeviceInfo();
                ((UniversalDevice)_hd).C016_ReadFinalAssemblyNum();

                ((SpecialDevice)_hd).C241_ReadSensorSettings(0);
                ((SpecialDevice)_hd).C216_ReadKVD(0x01);
                ((SpecialDevice)_hd).C241_ReadSensorSettings(1);
                ((SpecialDevice)_hd).C216_ReadKVD(0x02);
                ((SpecialDevice)_hd).C222_ReadSensorMalfunctionBit();
                ((SpecialDevice)_hd).C207_ReadLoopErrorHighValue();
            }
        }

        /// <summary>
        /// Holds a plain Device until HartDevice is assigned, so the casts in the handlers only
        /// succeed after assignment.
        /// </summary>
        private Device _hd = new Device();        
        #endregion
        /// <summary>
        /// Each lock object belongs to exactly one collection registered in the HartDevice setter.
        /// The same object must be locked by any code that changes that collection off the UI
        /// thread.
        /// </summary>
        object _lock = new object();
        object _lockNothing = new object();
        object _lockThermopair = new object();
        object _lockCompenstion = new object();
        object _lockResistance = new object();
        object _lockResistanceHigh = new object();
        object _lockPressure = new object();
        object _lockPressure2 = new object();
        object _lockCorrection = new object();
        object _lockCorrection2 = new object();
        object _lockReviseSensor1 = new object();
        object _lockReviseSensor2 = new object();
        object _lockReviseCurrentLoop = new object();
        /// <summary>
        /// Row index of the current item in the ADC calibration grid, or -1 while no row is
        /// current.
        /// </summary>
        int calibrationADCSelectedRow = -1;
        #region GUI
        public PI001_UP_ISO_Form()
        {
            // InitializeComponent creates the named controls. Some SelectionChanged handlers can
            // fire while it runs, which is why they check controls for null.
            InitializeComponent();

            // заполняем комбобокс номеров опроса
            for (int i = 0; i < 64; i++)
            {
                // Items are added in order 0 to 63, so each item's SelectedIndex equals the
                // polling address it shows. BSetPollingAddr_Click relies on this.
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = i.ToString();
                cbi.HorizontalAlignment = HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(cbi);
            }

          

            // запрет раздела заводских установок
            tabFactory.IsEnabled = false;
            // The factory-settings tab is both disabled and collapsed, so neither it nor its
            // calibration and internal-parameter handlers can be reached from the screen.
            tabFactory.Visibility = Visibility.Collapsed;         
        }

        /// <summary>
        /// Reads the tag, descriptor and date block, then the long tag, then the message. Together
        /// these fill every field of the general tab.
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C020_ReadLongTag();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        /// <summary>
        /// With no date chosen the user is asked for one and nothing is sent. The tag, descriptor
        /// and date go out in one command, then the message, then the long tag.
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
            ((UniversalDevice)HartDevice).C022_WriteLongTag(tbLongTag.Text);
        }

        /// <summary>
        /// Asks for the same six variable codes as the initial load, then the sensor information,
        /// to refresh the measurement display.
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C009_ReadDeviceVariablesWStatus(new byte[] { 246, 247, 248, 249, 244, 245 });
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Saves the lower and upper range, the damping and the transfer function from the
        /// measurement tab.
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three numbers and the transfer function are read before any command is sent,
                // so a bad number in any box means nothing reaches the device.
                float LowerValue = TextParser.GetFloat(tbPVLowerValue.Text);
                float UpperValue = TextParser.GetFloat(tbPVUpperValue.Text);
                float DempferValue = TextParser.GetFloat(tbPVDempferValue.Text);
                // The combo box shows descriptions, and GetValueFromDescription turns the chosen
                // text back into the enum.
                TransferFunction trans = Enums.GetValueFromDescription<TransferFunction>(cbTransferFunction.SelectedValue.ToString());

                ((CommonDevice)HartDevice).C035_WritePVRangeValue(LowerValue, UpperValue);
                ((CommonDevice)HartDevice).C034_WritePVDempferValue(DempferValue);
                ((CommonDevice)HartDevice).C047_WritePVTransferFunction(trans);
            }
            catch (Exception ex)
            {
                // All catch blocks in this file follow the same pattern: the exception text goes
                // to the user, and a fixed message names the step that failed in the log.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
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
        /// Several buttons share this handler, and each carries its output level in its Tag. For
        /// example, the "12 мА" button has Tag "7"; Convert.ToByte gives 7, and the switch sends
        /// 12. Tag 0 sends 0, and any other number sends nothing. The Tag must be a numeric string.
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            Button sendBtn = (Button) sender;
            switch (Convert.ToByte(sendBtn.Tag))
            {
                case 0: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0); break;
                case 5: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(4); break;
                case 6: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(8); break;
                case 7: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(12); break;
                case 8: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(16); break;
                case 9: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(20); break;
                default: break;
            }
        }

        /// <summary>
        /// Sends any current the user types, with no range check beyond successful parsing.
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float Value = TextParser.GetFloat(tbSettedSource.Text);                
                ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(Value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        /// <summary>
        /// Asks for confirmation first, with No as the default button. Only an explicit Yes sends
        /// the reset command.
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                ((SpecialDevice)HartDevice).C206_ResetToFactory();
            }
        }

        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex is at most 63 because of how the constructor fills the list, so
                // the byte cast cannot overflow. With nothing selected, the thrown exception goes
                // to the same message-and-log path as any other error.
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

        /// <summary>
        /// Writes the final assembly number, which the code limits to 24 bits.
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 rejects negative, non-numeric and too-large text with an
                // exception that the catch below handles.
                uint assemblyNumber = Convert.ToUInt32(tbAssemblyNum.Text);
                // 1 << 24 is 16777216, so 16777215 is sent and 16777216 is refused. Once the value
                // passes this check, the cast to int cannot overflow.
                if (assemblyNumber >= 1 << 24) //   2^24 - 1 = 16 777 215
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                else
                    ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)assemblyNumber);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// The combo-box index is used both as the CalibrationType value and as the position in
        /// calibrationADC. The temperature box, count box and grid are then all pointed at the same
        /// calibration table.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)HartDevice).SelectedCalibrationADC = (Enums.CalibrationType)cbCalibrationADCType.SelectedIndex;

            // These controls come after the combo box in the XAML, so they can still be null if
            // this event fires while InitializeComponent is running.
            if (tbCalibrationADCTemperature != null)
            {
                tbCalibrationADCTemperature.DataContext = ((SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                // UpdateLayout forces the new DataContext to be laid out right away instead of on
                // the next layout pass.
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
            // IndexOf returns -1 when there is no current item, which puts the field back to its
            // "nothing selected" value.
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads the alarm level, the sensor-malfunction flag and the high alarm current, which
        /// together fill the alarm group on the current-output tab.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((SpecialDevice)HartDevice).C222_ReadSensorMalfunctionBit();
            ((SpecialDevice)HartDevice).C207_ReadLoopErrorHighValue();
        }

        /// <summary>
        /// Sends the high alarm current, then the alarm level, then the malfunction flag. All three
        /// inputs are read first, so a bad one sends nothing.
        /// </summary>
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float AlarmHighCurrent = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                AlarmLevel alarmLevel = Enums.GetValueFromDescription<AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString());
                // The check box is not three-state, so IsChecked is always true or false here.
                bool IsMalfunctionBit = cbIsSensorMalfunctionBit.IsChecked.Value;
                ((SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(AlarmHighCurrent);
                ((CommonDevice)HartDevice).C100_WritePVAlarmCode(alarmLevel);
                ((SpecialDevice)HartDevice).C223_WriteSensorMalfunctionBit(IsMalfunctionBit);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }

        /// <summary>
        /// One button toggles cold-junction compensation based on the device object's IsCJEnabled
        /// flag. Turning it off needs a Yes answer, with No as the default. Turning it on is sent
        /// without asking.
        /// </summary>
        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            if (((SpecialDevice)HartDevice).IsCJEnabled) // Если компенсация ХС включена, то выводим диалоговое окно
            {
                MessageBoxResult messageBoxResult = MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    ((SpecialDevice)HartDevice).C218_SetCJ(false);
                }
            }
            else // Компенсация ХС выключена, включаем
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

        /// <summary>
        /// Cancels editing of a cell when the parameter in that row is marked read-only.
        /// </summary>
        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The grid's ItemsSource is InternalParams.Data, so the row index equals the position
            // in Data only while the grid shows the rows in collection order.
            Int32 _RowIndex = e.Row.GetIndex();
            if (((SpecialDevice)HartDevice).InternalParams.Data[_RowIndex].IsReadOnly == true)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Sensor 1 is number 0 here, as in the adjust buttons of its group.
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(0);
        }

        /// <summary>
        /// Passed to the adjustment dialog as a delegate, so the dialog can ask the device for a
        /// raw sensor reading without knowing the device type.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// The second delegate given to the adjustment dialog. The flag chooses the command: zero
        /// adjustment sends C202 and span adjustment sends C203, each with the raw reading and the
        /// reference value.
        /// </summary>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            if (IsZeroAdjust)
            {
                ((SpecialDevice)HartDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
            }
            else
            {
                ((SpecialDevice)HartDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
            }
        }

        /// <summary>
        /// All six adjustment handlers follow the same pattern. They build the dialog with a
        /// zero-or-span flag and a sensor number, make the main window its owner, give it the
        /// device as DataContext, connect the two delegates above, and show it modally. This one
        /// sends true and sensor 1.
        /// </summary>
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure AdjustPVWin = new UserCalibrationMeasure(true, 1);
            AdjustPVWin.Owner = Application.Current.MainWindow;
            AdjustPVWin.DataContext = HartDevice;

            AdjustPVWin.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            AdjustPVWin.Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV);

            // ShowDialog blocks until the dialog closes, so any adjustment commands are sent from
            // inside the dialog through the delegates.
            AdjustPVWin.ShowDialog();
        }

        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            // Span variant of the factory-tab adjustment: false and sensor 1.
            UserCalibrationMeasure AdjustPVWin = new UserCalibrationMeasure(false, 1);
            AdjustPVWin.Owner = Application.Current.MainWindow;
            AdjustPVWin.DataContext = HartDevice;

            AdjustPVWin.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            AdjustPVWin.Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV);

            AdjustPVWin.ShowDialog();
        }

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(0);
        }

        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            // Zero adjustment from the "sensor 1" group on the measurement tab, which passes
            // sensor number 0.
            UserCalibrationMeasure AdjustPVWin = new UserCalibrationMeasure(true, 0);
            AdjustPVWin.Owner = Application.Current.MainWindow;
            AdjustPVWin.DataContext = HartDevice;

            AdjustPVWin.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            AdjustPVWin.Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV);

            AdjustPVWin.ShowDialog();
        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            // Span adjustment from the "sensor 1" group, with sensor number 0.
            UserCalibrationMeasure AdjustPVWin = new UserCalibrationMeasure(false, 0);
            AdjustPVWin.Owner = Application.Current.MainWindow;
            AdjustPVWin.DataContext = HartDevice;

            AdjustPVWin.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            AdjustPVWin.Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV);

            AdjustPVWin.ShowDialog();
        }

        private void bAdjustZero2_Click(object sender, RoutedEventArgs e)
        {
            // Zero adjustment from the "sensor 2" group, with sensor number 1.
            UserCalibrationMeasure AdjustPVWin = new UserCalibrationMeasure(true, 1);
            AdjustPVWin.Owner = Application.Current.MainWindow;
            AdjustPVWin.DataContext = HartDevice;

            AdjustPVWin.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            AdjustPVWin.Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV);

            AdjustPVWin.ShowDialog();
        }

        private void bAdjustSpan2_Click(object sender, RoutedEventArgs e)
        {
            // Span adjustment from the "sensor 2" group, with sensor number 1.
            UserCalibrationMeasure AdjustPVWin = new UserCalibrationMeasure(false, 1);
            AdjustPVWin.Owner = Application.Current.MainWindow;
            AdjustPVWin.DataContext = HartDevice;

            AdjustPVWin.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            AdjustPVWin.Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV);

            AdjustPVWin.ShowDialog();
        }

        private void bResetAdjust2_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var originalSource = e.OriginalSource;
            var tabc = tabControlGeneral;
        }

        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        /// <summary>
        /// Sends the number typed in the access-password box to the device.
        /// </summary>
        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UInt32 value;

                // InvariantCulture makes parsing independent of the user's regional settings. Text
                // outside 0 to 4294967295, or text that is not a number, throws and is caught
                // below.
                value = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);
                ((SpecialDevice)HartDevice).C213_Write_WriteProtection(value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        /// <summary>
        /// Sends the restart command only after an explicit Yes, with No as the default button.
        /// </summary>
        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if(messageBoxResult == MessageBoxResult.Yes)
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
        /// Puts the primary variable into simulation at the typed value. A parse failure stops the
        /// command from being sent.
        /// </summary>
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float value = TextParser.GetFloat(tbPVFixedValue.Text);
                ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Enums.DeviceVariableCommand.FixedValue, value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции");
            }
        }

        /// <summary>
        /// Turns primary-variable simulation off by sending the Normal command with a value of 0.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Enums.DeviceVariableCommand.Normal, 0);
        }

        private void bReadRevise_Click(object sender, RoutedEventArgs e)
        {
            if (cbReviseSensorType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            // The combo-box index is cast straight to UserCorrectionType, so the order of its
            // items must match that enum. The table is read first, then its enabled state.
            Enums.UserCorrectionType type = (Enums.UserCorrectionType)cbReviseSensorType.SelectedIndex;
            ((SpecialDevice)HartDevice).C248_ReadUserCorrectionTable(type);
            ((SpecialDevice)HartDevice).C251_ReadUserCorrectionState(type);
        }

        private void bWriteRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            if (cbReviseSensorType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            // The enabled state sent here comes from the correction table's IsEnabled property,
            // which chbReviceEnabled changes through its IsChecked binding. Ticking the box
            // therefore takes effect only when this write runs.
            Enums.UserCorrectionType type = (Enums.UserCorrectionType)cbReviseSensorType.SelectedIndex;
            ((SpecialDevice)HartDevice).C249_WriteUserCorrectionTable(type);
            ((SpecialDevice)HartDevice).C252_WriteUserCorrectionState(type, ((SpecialDevice)HartDevice).UserCorrection[((int)type)].IsEnabled);
        }

        private void bResetDefaultRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            // Nothing selected (-1) stops here with a message, before the table array is indexed.
            int sensorIndex = cbReviseSensorType.SelectedIndex;
            if (sensorIndex == -1)
            {
                MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            // The current-loop table, at index 2, is reset with explicit arguments. The two sensor
            // tables use the parameterless default.
            if (sensorIndex == 2) // токовая петля
            {
                ((SpecialDevice)HartDevice).UserCorrection[sensorIndex].SetDefault(16, 4f, 1f);
            }
            else
            {
                ((SpecialDevice)HartDevice).UserCorrection[sensorIndex].SetDefault();
            }
        }

        /// <summary>
        /// Used from the grid's context menu to ask the device for the raw value of the selected
        /// correction point.
        /// </summary>
        private void ReadUserCorrectionRaw_Click(object sender, RoutedEventArgs e)
        {
            int sensorIndex = cbReviseSensorType.SelectedIndex;
            if (sensorIndex == -1)
            {
                MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            // Both the sensor and the point must be selected. The grid row index is sent to the
            // device as the point number.
            int pointIndex = dgRevisePoints.SelectedIndex;
            if (pointIndex == -1)
            {
                MessageBox.Show("Выберите точку для которой считать значние", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            ((SpecialDevice)HartDevice).C250_ReadUserCorrectionRawValue((Enums.UserCorrectionType)sensorIndex, pointIndex);
        }

        /// <summary>
        /// Re-points the point counter, the grid and the enable check box at the correction table
        /// for the chosen sensor, so that all three always show the same table.
        /// </summary>
        private void cbReviseSensorType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int sensorIndex = cbReviseSensorType.SelectedIndex;
            // SelectedIndex becomes -1 when the selection is cleared. The message is shown, and
            // the controls keep their previous table.
            if (sensorIndex == -1)
            {
                MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            // These controls come after the combo box in the XAML, so they can still be null if
            // this event fires while the XAML is being loaded.
            if (nudRevisePointCount != null)
            {
                nudRevisePointCount.DataContext = ((SpecialDevice)HartDevice).UserCorrection[sensorIndex];
                nudRevisePointCount.UpdateLayout();
            }
            if (dgRevisePoints != null)
            {
                dgRevisePoints.DataContext = ((SpecialDevice)HartDevice).UserCorrection[sensorIndex];
                dgRevisePoints.UpdateLayout();
            }
            if (chbReviceEnabled != null)
            {
                chbReviceEnabled.DataContext = ((SpecialDevice)HartDevice).UserCorrection[sensorIndex];
                chbReviceEnabled.UpdateLayout();
            }
        }

        private void bReadFilterUA_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C225_ReadLoopFilter();
        }

        /// <summary>
        /// tbFilterUA is declared in XAML with a Byte value type, so Value is unboxed straight to a
        /// byte and sent; an empty box gives the error message.
        /// </summary>
        private void bWriteFilterUA_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Byte value;
                value = (Byte)tbFilterUA.Value;
                ((SpecialDevice)HartDevice).C226_WriteLoopFilter(value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных фильтра токового выхода");
            }
        }

        /// <summary>
        /// Sensor 1 is addressed as 0 in the settings command, as 0x01 in the coefficient command
        /// and as device variable 0 in the variable read. Sensor 2 below uses 1, 0x02 and 1.
        /// </summary>
        private void bReadSensor1Settings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C241_ReadSensorSettings(0);
            ((SpecialDevice)HartDevice).C216_ReadKVD(0x01);
            ((UniversalDevice)HartDevice).C009_ReadDeviceVariablesWStatus(new byte[] { (byte)0});
        }

        /// <summary>
        /// Writes sensor 1's type, wiring scheme, calculation type, cable resistance, coefficients
        /// and units.
        /// </summary>
        private void bWriteSensor1Settings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each missing combo-box choice stops the write with its own message before any
                // parsing or command. These returns happen inside the try block, but nothing is
                // logged for them.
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
                if (cbSensorCalcType0.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип расчета сенсора");
                    return;
                }
                if (cbSensor1SiMapping.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете единицу СИ для сенсора 1");
                    return;
                }


                // The coefficients and the cable resistance are parsed before anything is sent, so
                // a bad number leaves the device unchanged.
                double A = TextParser.GetDouble(tbKVDA0.Text);
                double B = TextParser.GetDouble(tbKVDB0.Text);
                double R0 = TextParser.GetDouble(tbKVDR0.Text);
                float CableResistance = TextParser.GetFloat(tbCableResistance.Text);

                // Each description text is turned back into its enum. The calculation type is used
                // twice: once in the sensor settings and once with the coefficients.
                SensorType type = Enums.GetValueFromDescription<SensorType>(cbSensorType.SelectedValue.ToString());
                SensorResistanceConnectionScheme shema = Enums.GetValueFromDescription<SensorResistanceConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString());
                SensorCalcType calctype = Enums.GetValueFromDescription<SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString());
                ((SpecialDevice)HartDevice).C240_WriteSensorSettings(0, type, shema, calctype, CableResistance);
                ((SpecialDevice)HartDevice).C217_WriteKVD(0x01, calctype, A, B, R0);
                // Device variable 0 receives the unit for sensor 1. The unit is looked up only
                // after the settings and coefficients have been written.
                UnitsCodes transfer = Enums.GetValueFromDescription<UnitsCodes>(cbSensor1SiMapping.SelectedValue.ToString());
                ((CommonDevice)HartDevice).C053_WriteDeviceVariableUnits(0, transfer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров сенсора 1");
            }
        }

        private void bReadSensor2Settings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C241_ReadSensorSettings(1);
            ((SpecialDevice)HartDevice).C216_ReadKVD(0x02);
            ((UniversalDevice)HartDevice).C009_ReadDeviceVariablesWStatus(new byte[] { (byte)1 });
        }

        /// <summary>
        /// Same steps as the sensor 1 write, but using the sensor 2 controls, index 1, coefficient
        /// address 0x02 and device variable 1.
        /// </summary>
        private void bWriteSensor2Settings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbSensor2Type.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип ЧЭ");
                    return;
                }
                if (cbSensor2ConnectionSheme.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип подключения ЧЭ");
                    return;
                }
                if (cbSensorCalcType1.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип расчета сенсора");
                    return;
                }
                if (cbSensor2SiMapping.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете единицу СИ для сенсора 2");
                    return;
                }


                double A = TextParser.GetDouble(tbKVDA1.Text);
                double B = TextParser.GetDouble(tbKVDB1.Text);
                double R0 = TextParser.GetDouble(tbKVDR1.Text);
                float CableResistance = TextParser.GetFloat(tbSensor2CableResistance.Text);

                SensorType type = Enums.GetValueFromDescription<SensorType>(cbSensor2Type.SelectedValue.ToString());
                SensorResistanceConnectionScheme shema = Enums.GetValueFromDescription<SensorResistanceConnectionScheme>(cbSensor2ConnectionSheme.SelectedValue.ToString());
                SensorCalcType calctype = Enums.GetValueFromDescription<SensorCalcType>(cbSensorCalcType1.SelectedValue.ToString());

                ((SpecialDevice)HartDevice).C240_WriteSensorSettings(1, type, shema, calctype, CableResistance);
                ((SpecialDevice)HartDevice).C217_WriteKVD(0x02, calctype, A, B, R0);
                UnitsCodes transfer = Enums.GetValueFromDescription<UnitsCodes>(cbSensor2SiMapping.SelectedValue.ToString());
                ((CommonDevice)HartDevice).C053_WriteDeviceVariableUnits(1, transfer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров сенсора 2");
            }
        }

        private void bReadSensor1Info_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C239_ReadSensorInfo(0);
        }

        /// <summary>
        /// Writes the sensor's limits, minimum span and UID. All four values are parsed before the
        /// command is sent.
        /// </summary>
        private void bWriteSensor1Info_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Int32.Parse and UInt32.Parse use the current culture and accept only whole
                // numbers. A negative span or UID throws an overflow error, which the catch below
                // handles. The command takes the minimum before the maximum, although the screen
                // lists the maximum first.
                int newMinSensor = Int32.Parse(tbSensorInfoMin.Text);
                int newMaxSensor = Int32.Parse(tbSensorInfoMax.Text);
                uint newSpanSensor = UInt32.Parse(tbSensorInfoSpan.Text);
                uint newUID = UInt32.Parse(tbSensorInfoUID.Text);
                ((SpecialDevice)HartDevice).C238_WriteSensorInfo(0, newMinSensor, newMaxSensor, newSpanSensor, newUID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи информации сенсора 1");
            }
        }

        private void bReadSensor2Info_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C239_ReadSensorInfo(1);
        }

        /// <summary>
        /// Same as the sensor 1 info write, but using the sensor 2 boxes and index 1.
        /// </summary>
        private void bWriteSensor2Info_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int newMinSensor = Int32.Parse(tbSensor2InfoMin.Text);
                int newMaxSensor = Int32.Parse(tbSensor2InfoMax.Text);
                uint newSpanSensor = UInt32.Parse(tbSensor2InfoSpan.Text);
                uint newUID = UInt32.Parse(tbSensor2InfoUID.Text);
                ((SpecialDevice)HartDevice).C238_WriteSensorInfo(1, newMinSensor, newMaxSensor, newSpanSensor, newUID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи информации сенсора 2");
            }
        }

        /// <summary>
        /// Puts the secondary variable into simulation at the typed value, using the same pattern
        /// as the primary-variable simulation.
        /// </summary>
        private void bSetSvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float value = TextParser.GetFloat(tbSVFixedValue.Text);
                ((SpecialDevice)HartDevice).C237_SetSVSimulationValue(Enums.DeviceVariableCommand.FixedValue, value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции");
            }
        }

        private void bDisableSvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C237_SetSVSimulationValue(Enums.DeviceVariableCommand.Normal, 0);
        }

        /// <summary>
        /// Reads device variable 3 first and then the cold-junction settings, so the variable's
        /// value and the mode and fixed value are shown together.
        /// </summary>
        private void bReadCJSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C009_ReadDeviceVariablesWStatus(new byte[] { 3 });
            ((SpecialDevice)HartDevice).C243_ReadCJSettings();
        }

        /// <summary>
        /// Writes the cold-junction mode, fixed value and units. Both combo boxes are checked
        /// before any lookup.
        /// </summary>
        private void bWriteCJSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbCJMode.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете режим работы компенсации ХС");
                    return;
                }
                if (cbCJSiMapping.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете единицу СИ для компенсации ХС");
                    return;
                }
                CJMode mode = Enums.GetValueFromDescription<CJMode>(cbCJMode.SelectedValue.ToString());
                float fixedValue = TextParser.GetFloat(tbCJFixed.Text);

                ((SpecialDevice)HartDevice).C242_WriteCJSettings(mode, fixedValue);
                // Device variable 3 receives the cold-junction unit, matching the variable read in
                // bReadCJSettings_Click.
                UnitsCodes transfer = Enums.GetValueFromDescription<UnitsCodes>(cbCJSiMapping.SelectedValue.ToString());
                ((CommonDevice)HartDevice).C053_WriteDeviceVariableUnits(3, transfer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных компенсации холодного спая");
            }
        }

        private void bReadVariableMapping_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C050_ReadDynamicVariableAssignments();
        }

        /// <summary>
        /// Sends the four combo-box indices as the variable assigned to PV, SV, TV and QV. The item
        /// order in each box must therefore match the device's variable numbering.
        /// </summary>
        private void bWriteVariableMapping_Click(object sender, RoutedEventArgs e)
        {
            int Index0 = (int)cbPVMapping.SelectedIndex;
            int Index1 = (int)cbSVMapping.SelectedIndex;
            int Index2 = (int)cbTVMapping.SelectedIndex;
            int Index3 = (int)cbQVMapping.SelectedIndex;

            // All four choices are required. Without this check, a -1 index would be sent as an
            // assignment.
            if (Index0 == -1 || Index1 == -1 || Index2 == -1 || Index3 == -1)
            {
                MessageBox.Show("Выберете соответствие переменной", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных соответствия переменной");
                return;
            }

            ((CommonDevice)HartDevice).C051_WriteDynamicVariableAssignments(Index0, Index1, Index2, Index3);
        }

        /// <summary>
        /// Reads device variable 2 together with the math-function settings.
        /// </summary>
        private void bReadMathSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C009_ReadDeviceVariablesWStatus(new byte[] {2});
            ((SpecialDevice)HartDevice).C244_ReadMathFunction();
        }

        private void bWriteMathSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                if (cbMathMode.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете тип мат. ф-ции");
                    return;
                }
                if (cbMathSiMapping.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете единицу СИ для мат. ф-ции");
                    return;
                }
                SensorMathType mode = Enums.GetValueFromDescription<SensorMathType>(cbMathMode.SelectedValue.ToString());
                // Device variable 2 receives the unit chosen for the math function.
                UnitsCodes transfer = Enums.GetValueFromDescription<UnitsCodes>(cbMathSiMapping.SelectedValue.ToString());
                ((SpecialDevice)HartDevice).C245_WriteMathFunction(mode);
                ((CommonDevice)HartDevice).C053_WriteDeviceVariableUnits(2, transfer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных соответствия переменной");
            }
        }

        /// <summary>
        /// Reads the drift settings for sensor index 0. The sensor 1 handlers below use index 1.
        /// </summary>
        private void bReadDriftSettingsSensor0_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C64768_ReadDriftSettings(0);
        }

        private void bWriteDriftSettingsSensor0_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bReadDriftStatusSensor0_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C64770_ReadDriftDiagnostic(0);
        }

        private void bReadDriftStatusSensor1_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C64770_ReadDriftDiagnostic(1);
        }

        private void bReadDriftSettingsSensor1_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C64768_ReadDriftSettings(1);
        }

        private void bWriteDriftSettingsSensor1_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bReadOperationalTime_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C64771_ReadOperationalTime();
        }

        /// <summary>
        /// The event log is read as 16 pages, numbered 0 to 15, with one command per page sent in
        /// order.
        /// </summary>
        private void bReadEventLog_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < 16; i++)
            {
                ((SpecialDevice)HartDevice).C64772_ReadEventLogPage(i);
            }
        }

        private void bResetEventLog_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C64773_ResetEventLog();
        }
        #endregion                          
    }
}
