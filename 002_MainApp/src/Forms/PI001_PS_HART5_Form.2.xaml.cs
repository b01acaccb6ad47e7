/*
 * Code-behind for a WPF control that drives one HART field device through the Device object held
 * in _hd. Button handlers read the text boxes and combo boxes, convert what they hold and call the
 * device's numbered command methods, such as C001, C013 or C040. Parse and selection errors are
 * caught, shown in a message box and logged. Assigning HartDevice is the setup step: it binds the
 * internal-parameter grid, registers a lock for each observable collection so bindings can follow
 * changes made on other threads, and then sends a first round of reads. Many handlers cast the
 * device to SpecialDevice or PI001_PS_HART5, and controls for newer firmware appear only when
 * DeviceRevision or SwVersion is high enough.
 */
using Hart;
using Hart.CommonCommands;
using Hart.SpecialCommands;
using Hart.SpecialCommands.InternalParams;
using Hart.UniversalCommands;
using MainApp.Converters;
using MainApp.HartDevices;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MainApp.Forms
{
    /// <summary>
    /// Interaction logic for PI001_PS_HART5_Form.xaml
    /// </summary>
    public partial class PI001_PS_HART5_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// The device every handler talks to. It starts as a plain Device and is replaced when
        /// HartDevice is assigned.
        /// </summary>
        Device _hd = new Device();
        public PI001_PS_HART5_Form()
        {
            InitializeComponent();

            // Adds the items in order 0 to 15, so an item's SelectedIndex equals the address it
            // shows. BSetPollingAddr_Click depends on this because it sends SelectedIndex as the
            // address byte.
            for (int i = 0; i < 16; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = i.ToString();
                cbi.HorizontalAlignment = HorizontalAlignment.Center;

                cbPollingAddr.Items.Add(cbi);
            }

            // Hides and disables the factory tab when the control is built; nothing else in this
            // class turns it back on.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Считывание тэга, описания и даты (С013 тэг описание дата 
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            // Reads the tag, descriptor and date first, then the separate message text with C012.
            HartDevice.C013_ReadTDD();
            HartDevice.C012_ReadMessage();
        }

        /// <summary>
        /// Запись тэга, описания и даты (С018 запись тэга, описания, даты) и (С017 запись сообщения)
        /// </summary>
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            // A date must be picked first. SelectedDate is nullable, and .Value throws when
            // nothing is selected.
            if (!dpDate.SelectedDate.HasValue)
            {
                MessageBox.Show("Выберите дату");
                return;
            }
            // The tag, description and date go out together in C018, then the message is written
            // by its own C017 command.
            HartDevice.C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
            HartDevice.C017_WriteMessage(tbMessage.Text);
        }

        /// <summary>
        /// Считывание текущих данных о входе устройства и его состоянии
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes the primary value, its percent of range and the sensor information in that
            // order.
            HartDevice.C001_ReadPrimaryVariable();
            HartDevice.C002_ReadCurrentPercent();
            HartDevice.C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Считывание параметров измерения (С015 чтение информации об устройстве, С014 чтение единиц измерения входа и г.о.)
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            HartDevice.C015_ReadDeviceInfo();
            HartDevice.C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Запись параметров измерения (С035 запись верхнего и нижнего г.о, С034 запись демпфирования входа, С047 запись передаточной функции)
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            // All three numbers are parsed before anything is sent, so bad text in any box aborts
            // with nothing written. An empty transfer-function selection throws on ToString
            // instead, which lands in the same catch after the range and damping have already been
            // sent.
            try
            {
                float rangeMin, rangeMax, dempferValue;
                rangeMin = TextParser.GetFloat(tbPVLowerValue.Text);
                rangeMax = TextParser.GetFloat(tbPVUpperValue.Text);
                dempferValue = TextParser.GetFloat(tbPVDempferValue.Text);
                HartDevice.C035_WritePVRangeValue(rangeMin, rangeMax);
                HartDevice.C034_WritePVDempferValue(dempferValue);
                // GetValueFromDescription maps the combo's displayed description text back to the
                // enum member that C047 takes.
                HartDevice.C047_WritePVTransferFunction(Enums.GetValueFromDescription<Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        /// <summary>
        /// Установки текущего значения PV как минимальное значение
        /// </summary>
        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            // No value is sent from the form; C037 tells the device to use its present primary
            // value as the lower range value.
            HartDevice.C037_SetPVLowerRange();
        }

        /// <summary>
        /// Установки текущего значения PV как максимальное значение
        /// </summary>
        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            HartDevice.C036_SetPVUpperRange();
        }

        /// <summary>
        /// Отключение режимма фиксированного выхода (C040 установка аналогового режима)
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // Sends 0 to C040; the method summary describes this as leaving fixed-output mode, the
            // same value the tag-0 case below sends.
            HartDevice.C040_SetFixedCurrentMode(0);
        }

        /// <summary>
        /// Установка режимма фиксированного выхода (табы) (C040 установка аналогового режима)
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag picks the fixed output value. Tag 0 sends 0, and tags 5 to
            // 9 send 4, 8, 12, 16 and 20 in that order, so a button tagged 7 sends 12. Any other
            // tag matches no case and sends nothing.
            switch (Convert.ToByte(((Button)sender).Tag))
            {
                case 0: HartDevice.C040_SetFixedCurrentMode(0); break;
                case 5: HartDevice.C040_SetFixedCurrentMode(4); break;
                case 6: HartDevice.C040_SetFixedCurrentMode(8); break;
                case 7: HartDevice.C040_SetFixedCurrentMode(12); break;
                case 8: HartDevice.C040_SetFixedCurrentMode(16); break;
                case 9: HartDevice.C040_SetFixedCurrentMode(20); break;
            }
        }

        /// <summary>
        /// Установка режима фиксированного выхода на выбранное значение (C040 установка аналогового режима)
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float v;
                // Unlike the preset buttons, the typed value is passed to C040 as entered; text
                // that fails to parse goes to the catch and nothing is sent.
                v = TextParser.GetFloat(tbSettedSource.Text);
                HartDevice.C040_SetFixedCurrentMode(v);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        /// <summary>
        /// Сброс устройства на заводские настройки (C206 сброс устройства на заводские настройки)
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The default result is No, so only an explicit Yes sends C206; dismissing the box or
            // pressing Enter does not reset the device.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                HartDevice.C206_ResetToFactory();
            }
        }

        /// <summary>
        /// Установка адреса устройства на магистрали 
        /// </summary>
        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Because the items were added as 0 to 15, the index is the address itself. Index
                // -1 means nothing is chosen, and it throws so the catch below shows and logs it.
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    HartDevice.C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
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

        /// <summary>
        /// Задать номер сборки 
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 throws on negative or non-numeric text. The check then keeps
                // the number within 24 bits: 16777215 passes and 16777216 is rejected. A value
                // below 2^24 keeps its value when cast to int.
                uint newValue = Convert.ToUInt32(tbAssemblyNum.Text);
                if (newValue >= Math.Pow(2, 24))
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }
                HartDevice.C019_WriteAssemblyNum((int)newValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// The combo's index is used twice, once as the CalibrationType value and once as the index
        /// into calibrationADC. The three controls then get the matching entry as their
        /// DataContext. Each control is checked for null because the handler may run before that
        /// control has been created.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (HartDevice as SpecialDevice).SelectedCalibrationADC = (Enums.CalibrationType)(byte)cbCalibrationADCType.SelectedIndex;
            if (tbCalibrationADCTemperature != null)
            {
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

        private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Index of the calibration grid's current row; -1 until a row has been selected.
        /// </summary>
        private int calibrationADCSelectedRow = -1;

        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IndexOf gives -1 when CurrentItem is null or not among the grid's items, which puts
            // the field back to "no row".
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Lock for InternalParams.Data, passed to EnableCollectionSynchronization. WPF takes this
        /// lock when it reads the collection, so code that changes the collection on another thread
        /// must lock the same object.
        /// </summary>
        object _lock = new object();

        /// <summary>
        /// Each of these six locks guards one calibrationADC entry's CalibrationAdcData, indexes 0
        /// through 5 in declaration order, as the setter below pairs them.
        /// </summary>
        object _lockNothing = new object();
        object _lockThermopair = new object();
        object _lockCompenstion = new object();
        object _lockResistance = new object();
        object _lockPressure = new object();
        object _lockCorrection = new object();


        /// <summary>
        /// The setter must run before most handlers work, because they cast the device to
        /// SpecialDevice or PI001_PS_HART5. It needs calibrationADC to have at least six entries.
        /// Bindings and collection locks are set up before any command is issued, and then the
        /// initial reads run in a fixed order.
        /// </summary>
        public Device HartDevice
        {
            get { return _hd; }
            set
            {
                // Stored first, because the lines after it reach the device through the HartDevice
                // getter, which returns _hd.
                _hd = value;

                //Настройки внутренних параметров
                dgInternalParams.DataContext = (HartDevice as SpecialDevice).InternalParams;
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).
                                                                         InternalParams.Data, _lock);

                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).
                                                                    calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).
                                                                   calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).
                                                                   calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).
                                                                   calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).
                                                                   calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).
                                                                   calibrationADC[5].CalibrationAdcData, _lockCorrection);

                //Часть считывания данных устройства
                _hd.C210_ReadDeviceAdditionalInfo();
                // The device identity comes first: additional information, then tag, descriptor
                // and date.
                _hd.C013_ReadTDD();

                //Считывание аналога и в процентах, чтобы при запуске обновился указатель
                _hd.C001_ReadPrimaryVariable();
                _hd.C002_ReadCurrentPercent();

                //Параметры измерения
                _hd.C014_ReadPVSensorInfo();
                // Device information and, on the next line, the input type are read after the
                // sensor limits. The input-type read needs the PI001_PS_HART5 cast.
                _hd.C015_ReadDeviceInfo();
                ((PI001_PS_HART5)_hd).C219_ReadInputType();
                // C222 is sent only for revision 2 or later; a revision 1 device skips it.
                if (_hd.DeviceRevision >= 2)
                {
                    _hd.C222_ReadSensorMalfunctionBit();
                }

                // The simulation group is only ever made visible here, for revision 3 or later.
                if (_hd.DeviceRevision >= 3)
                {
                    gbSimulationPV.Visibility = Visibility.Visible;
                }
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so combo boxes and grids inside the tabs also
            // raise it here. Comparing OriginalSource keeps only changes made by the main tab
            // control.
            if (e.OriginalSource == tabControlGeneral)
            {
                if (tabSource.IsSelected)
                {
                    //Parameters contained in software version 5 and above
                    if (_hd.SwVersion >= 5)
                    {
                        // The malfunction-bit checkbox is made visible for software version 5 or
                        // later; this handler never hides it.
                        cbIsSensorMalfunctionBit.Visibility = Visibility.Visible;
                    }
                }
                if (tabSpecial.IsSelected)
                {
                    // Uses Hidden rather than Collapsed, so the peak detector group keeps its
                    // layout space on older revisions.
                    gbPeakDetector.Visibility = _hd.DeviceRevision >= 2 ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            HartDevice.C048_ReadAdditionalDeviceStatus();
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
            // Reads the value used by the calibration tab through C003.
            HartDevice.C003_ReadCurrent4Value();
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
            // The row position is used as an index into InternalParams.Data, which assumes the
            // grid shows Data in its own order. Cancelling the edit keeps read-only parameters
            // from being edited in the grid.
            var row = e.Row.GetIndex();
            if ((HartDevice as SpecialDevice).InternalParams.Data[row].IsReadOnly)
            {
                e.Cancel = true;
            }
        }

        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            // Sends C205 with argument 1, while bResetAdjustInternal_Click calls C205 with no
            // argument.
            HartDevice.C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Given to the calibration dialog as its ReadRawPV callback; the dialog's sensor number is
        /// passed straight to C204.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            HartDevice.C204_GetRawSensor(sensorNum);
        }

        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            // The flag chooses the command: zero adjustment goes to C202 and span adjustment to
            // C203. Both get the raw reading and the reference value, and sensorNum is not used in
            // either branch.
            if(IsZeroAdjust)
            {
                HartDevice.C202_AdjustSensorZero(raw, etalon);
            }
            else
            {
                HartDevice.C203_AdjustSensorSpan(raw, etalon);
            }
        }

        /// <summary>
        /// Passing true opens the dialog in zero-adjust mode with one element. The owner is the
        /// main window, ShowDialog blocks until the dialog closes, and the dialog reaches the
        /// device through its DataContext and the two callbacks.
        /// </summary>
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            // У сферы датчика только 1 элемент
            UserCalibrationMeasure cpm = new UserCalibrationMeasure(true, 1);
            cpm.Owner = Application.Current.MainWindow;
            cpm.DataContext = HartDevice;
            cpm.ReadRawPV = ReadRawPV;
            cpm.Adjust = AdjustPV;
            cpm.ShowDialog();
        }

        /// <summary>
        /// The same setup with false, so the dialog runs span adjustment.
        /// </summary>
        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure cpm = new UserCalibrationMeasure(false, 1);
            cpm.Owner = Application.Current.MainWindow;
            cpm.DataContext = HartDevice;
            cpm.ReadRawPV = ReadRawPV;
            cpm.Adjust = AdjustPV;
            cpm.ShowDialog();
        }

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            HartDevice.C205_ResetSensorAdjust();
        }

        /// <summary>
        /// Builds exactly the same zero-adjust dialog as bAdjustZeroInternal_Click.
        /// </summary>
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            // У сферы датчика только 1 элемент
            UserCalibrationMeasure cpm = new UserCalibrationMeasure(true, 1);
            cpm.Owner = Application.Current.MainWindow;
            cpm.DataContext = HartDevice;
            cpm.ReadRawPV = ReadRawPV;
            cpm.Adjust = AdjustPV;
            cpm.ShowDialog();
        }

        /// <summary>
        /// Builds exactly the same span-adjust dialog as bAdjustSpanInternal_Click.
        /// </summary>
        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure cpm = new UserCalibrationMeasure(false, 1);
            cpm.Owner = Application.Current.MainWindow;
            cpm.DataContext = HartDevice;
            cpm.ReadRawPV = ReadRawPV;
            cpm.Adjust = AdjustPV;
            cpm.ShowDialog();
        }

        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            //Считать тип сенсора
            (HartDevice as PI001_PS_HART5).C219_ReadInputType();
        }

        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            // Index -1 means no sensor type is chosen. Otherwise the selected description is
            // mapped to SensorType and written with C220.
            if (cbSensorType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете правильный тип ЧЭ");
                return;
            }

            (HartDevice as PI001_PS_HART5).C220_WriteInputType(Enums.GetValueFromDescription<Enums.SensorType>(cbSensorType.SelectedValue.ToString()));
        }

        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            // C015 refreshes the alarm level. The malfunction bit is read as well only on software
            // version 5 or later.
            HartDevice.C015_ReadDeviceInfo();
            //Parameters contained in software version 5 and above
            if (_hd.SwVersion >= 5)
            {
                _hd.C222_ReadSensorMalfunctionBit();
            }
        }

        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection, nothing is sent. With one, C100 writes the alarm level first,
            // and on software version 5 or later C223 then writes the checkbox state.
            if (cbLoopAlarmLevel.SelectedValue == null)
            {
                MessageBox.Show("Выберите уровень аварийного сигнала");
                return;
            }
            HartDevice.C100_WritePVAlarmCode(Enums.GetValueFromDescription<Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.
                                            ToString()));

            if (_hd.SwVersion >= 5)
            {
                bool isSensorMalefunctionBit = (bool)cbIsSensorMalfunctionBit.IsChecked;
                _hd.C223_WriteSensorMalfunctionBit(isSensorMalefunctionBit);
            }
        }

        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            //Считать параметры КВД
            (HartDevice as SpecialDevice).C216_ReadKVD();
        }

        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            // A, B and R are all parsed before C217 is sent, so any bad entry aborts the write. An
            // empty calculation-type selection throws on ToString into the same catch.
            double A;
            double B;
            double R;
            try
            {
                A = TextParser.GetDouble(tbKVDA0.Text);
                B = TextParser.GetDouble(tbKVDB0.Text);
                R = TextParser.GetDouble(tbKVDR0.Text);

                (HartDevice as SpecialDevice).C217_WriteKVD(Enums.GetValueFromDescription<Enums.SensorCalcType>(cbSensorCalcType0.SelectedValue.
                                                            ToString()), A, B, R);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }

        private void BReadValueInternalParameter_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadAtributeInternalParameter_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadAllValuesInternalParameter_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadAllAtributesInternalParams_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadInternalParamsCount_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            // Acts as a toggle based on the IsCJEnabled value the device object holds. Turning
            // compensation off needs a confirmation, whose text says it comes back on at restart.
            // Turning it on is sent without a prompt.
            if ((HartDevice as SpecialDevice).IsCJEnabled)
            {
                if (MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    (HartDevice as SpecialDevice).C218_SetCJ(false);
                }
            }
            else
                (HartDevice as SpecialDevice).C218_SetCJ(true);
        }

        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed with the invariant culture. Negative, non-digit or above-uint.MaxValue
                // text throws and is reported by the catch, so nothing is sent.
                uint password = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);
                _hd.C213_Write_WriteProtection(password);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // No is the default button, so the C042 restart is sent only on an explicit Yes.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                _hd.C042_DeviceReset();
            }
        }

        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            // Reads the peak detector values; its group is shown for revision 2 or later.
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
                // The typed value is sent under the SetPVSimulationValue selector of C229; text
                // that fails to parse goes to the catch instead.
                float pvSimulationValue = TextParser.GetFloat(tbPVFixedValue.Text);
                _hd.C229_SetPVSimulationValue(Enums.DeviceVariableCommand.SetPVSimulationValue, pvSimulationValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            // The same C229 command with the DisablePVSimulation selector. Here the value argument
            // is 0f.
            _hd.C229_SetPVSimulationValue(Enums.DeviceVariableCommand.DisablePVSimulation, 0f);
        }
    }
}
