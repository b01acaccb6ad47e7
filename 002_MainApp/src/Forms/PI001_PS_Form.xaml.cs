/*
 * Code-behind that links a transmitter's device model to a tabbed settings panel and turns each
 * click into one or more numbered command calls on that model. Assigning HartDevice is the entry
 * point: it points the grids at collections the device owns, enables cross-thread access to those
 * collections, sends a first batch of reads and reveals groups the device revision supports.
 * Handlers then parse text boxes and combo boxes and call methods on the device cast to
 * UniversalDevice, CommonDevice or SpecialDevice, without using any return values. Write handlers
 * put parsing and sending inside try/catch, so bad input or a failed call shows a message box and
 * adds an error entry to Log. Every handler goes through `as` casts whose null result is never
 * checked, so HartDevice must be set to a SpecialDevice before any button is used.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Hart;
using Hart.CommonCommands;
using Hart.SpecialCommands;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;
using MainApp.Converters;
using Xceed.Wpf.Toolkit;
using MessageBox = System.Windows.MessageBox;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_PS_Form.xaml
    /// </summary>
    public partial class PI001_PS_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Starts as a plain Device so the getter never returns null, but that instance is not a
        /// SpecialDevice, so the `as SpecialDevice` casts used by the handlers yield null until a
        /// real device is assigned.
        /// </summary>
        private Device _hd = new Device();

        /// <summary>
        /// The setter is the form's initialisation step for a connected device and must run once
        /// before the user works with the panel; the getter only returns the stored instance.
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

                // Points the internal-parameters grid at the device's parameter table, whose Data
                // collection is the grid's ItemsSource in the markup.
                dgInternalParams.DataContext = (HartDevice as SpecialDevice).InternalParams;

                // Registers a lock for the collection so WPF can take change notifications from a
                // non-UI thread; without it, changing the collection off the UI thread while it is
                // bound would throw.
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).InternalParams.Data, _lock);

                // Indices 0 to 5 follow the item order of cbCalibrationADCType (none,
                // thermocouple, compensation, resistance, pressure, correction), and that combo's
                // SelectedIndex is used as the index, so the two lists must stay in the same
                // order.
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);

                
                // Only the first user-correction table is synchronised and bound here, which
                // matches the single "Сенсор 1" entry in cbReviseSensorType.
                BindingOperations.EnableCollectionSynchronization((_hd as SpecialDevice).UserCorrection[0].Points, _lockReviseSensor1);

                
                // Спец.команды устройства
                (_hd as SpecialDevice).C210_ReadDeviceAdditionalInfo();

                // Общие команды
                (_hd as UniversalDevice).C013_ReadTDD();

                (_hd as UniversalDevice).C001_ReadPrimaryVariable();
                (_hd as UniversalDevice).C002_ReadCurrentPercent();
                (_hd as UniversalDevice).C014_ReadPVSensorInfo();
                (_hd as UniversalDevice).C015_ReadDeviceInfo();

                (_hd as SpecialDevice).C214_ReadSensorSettings();
                (_hd as SpecialDevice).C207_ReadLoopErrorHighValue();
                // The sensor malfunction bit is read only from devices of revision 2 or later;
                // older revisions skip this request.
                if ((_hd as UniversalDevice).DeviceRevision >= 2)
                    (_hd as SpecialDevice).C222_ReadSensorMalfunctionBit();

                // PV simulation controls start collapsed in the markup and appear only for
                // revision 3 and later.
                if ((_hd as UniversalDevice).DeviceRevision >= 3)
                {
                    gbSimulationPV.Visibility = Visibility.Visible;
                }

                // The linearisation tab needs both the application-level switch and revision 4 or
                // later; if either is missing it stays collapsed and its handlers are unreachable
                // from the UI.
                if (AppArgs.IsLinearEnabled && (_hd as UniversalDevice).DeviceRevision >= 4)
                {
                    tabRevise.Visibility = Visibility.Visible;
                }

                // Привязка таблицы для линеаризации датчиков
                dgRevisePoints.DataContext = (_hd as SpecialDevice).UserCorrection[0];
                // The point-count spinner shares the first correction table as its DataContext;
                // TabControl_SelectionChanged sets its Maximum later, when the tab is opened.
                nudRevisePointCount.DataContext = (_hd as SpecialDevice).UserCorrection[0];
            }
        }

        /// <summary>
        /// Lock for the internal-parameters Data collection; each synchronised collection gets its
        /// own lock object, so work on one table never waits on another.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// One lock per ADC calibration table, matched by position to calibrationADC[0] through
        /// calibrationADC[5] in the HartDevice setter.
        /// </summary>
        private object _lockNothing = new object();
        private object _lockThermopair = new object();
        private object _lockCompenstion = new object();
        private object _lockResistance = new object();
        private object _lockPressure = new object();
        private object _lockCorrection = new object();

        /// <summary>
        /// Lock for the point collection of the first user-correction table.
        /// </summary>
        private object _lockReviseSensor1 = new object();

        /// <summary>
        /// Builds the markup, fills the polling-address list and hides factory settings; no device
        /// commands are sent until HartDevice is set.
        /// </summary>
        public PI001_PS_Form()
        {
            InitializeComponent();

            // Adds items 0 to 63 in order, so an item's index equals the address it shows;
            // BSetPollingAddr_Click depends on that and sends SelectedIndex as the address.
            for (int i = 0; i < 64; i++)
            {
                var comboBoxItem = new ComboBoxItem();

                comboBoxItem.Content = i.ToString();
                comboBoxItem.HorizontalAlignment = HorizontalAlignment.Center;

                cbPollingAddr.Items.Add(comboBoxItem);
            }

            // The factory tab is both disabled and hidden here, so its calibration and
            // internal-parameter controls cannot be used from this panel.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Hidden;
        }

        // Обработчик нажатия кнопки tlb чтения имени, описания и даты
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C013_ReadTDD();
            (HartDevice as UniversalDevice).C012_ReadMessage();
        }
        // Обработчик нажатия кнопки tlb записи имени, описания и даты
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            if (dpDate.SelectedDate == null)
            {
                MessageBox.Show("Выберете дату");
                return;
            }
            (HartDevice as UniversalDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, (DateTime)dpDate.SelectedDate);
            (HartDevice as UniversalDevice).C017_WriteMessage(tbMessage.Text);
        }

        #region Измерение
        // Обработчик нажатия кнопки чтения измерения
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C001_ReadPrimaryVariable();
            (HartDevice as UniversalDevice).C002_ReadCurrentPercent();
            (HartDevice as UniversalDevice).C014_ReadPVSensorInfo();
        }

        // Обработчик нажатия кнопки чтения параметров измерения
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C015_ReadDeviceInfo();
            (HartDevice as UniversalDevice).C014_ReadPVSensorInfo();
        }

        // Обработчик нажатия кнопки записи параметров измерения
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            // All three numbers are parsed before any command is sent, so a bad number writes
            // nothing; the transfer function is looked up only after range and damping have been
            // sent, so an empty transfer-function selection throws after those two writes.
            try
            {
                // TextParser.GetFloat throws on text it cannot parse; the catch below shows the
                // message and logs a general error.
                float fLower = TextParser.GetFloat(tbPVLowerValue.Text);
                float fUpper = TextParser.GetFloat(tbPVUpperValue.Text);

                float dumpVal = TextParser.GetFloat(tbPVDempferValue.Text);
                var transferFunction = Enums.GetValueFromDescription<TransferFunction>(cbTransferFunction.SelectedValue.ToString());

                (HartDevice as CommonDevice).C035_WritePVRangeValue(fLower, fUpper);
                (HartDevice as CommonDevice).C034_WritePVDempferValue(dumpVal);

                (HartDevice as CommonDevice).C047_WritePVTransferFunction(transferFunction);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        // Обработчик нажатия кнопки записи минимального значения
        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            (_hd as CommonDevice).C037_SetPVLowerRange();
        }

        // Обработчик нажатия кнопки записи максимального значения
        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            (_hd as CommonDevice).C036_SetPVUpperRange();
        }

        #endregion

        #region Источник

        // Обработчик нажатия кнопки отключения фиксированного токового выхода
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            (_hd as CommonDevice).C040_SetFixedCurrentMode(0.0f);
        }

        // Обработчики нажатия кнопок фиксации значений токового выхода
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag picks the current; in the markup Tags "5" to "9" map to 4, 8, 12,
            // 16 and 20 mA. A missing Tag converts to 0, and a non-numeric Tag throws out of this
            // handler because there is no try/catch here.
            switch (Convert.ToByte((sender as Button).Tag))
            {
                // Tag 0 sends 0.0f, the same value BDisableFixedSource_Click uses to leave
                // fixed-current mode.
                case 0:
                    (_hd as CommonDevice).C040_SetFixedCurrentMode(0.0f);
                    break;
                case 5:
                    (_hd as CommonDevice).C040_SetFixedCurrentMode(4.0f);
                    break;
                case 6:
                    (_hd as CommonDevice).C040_SetFixedCurrentMode(8.0f);
                    break;
                case 7:
                    (_hd as CommonDevice).C040_SetFixedCurrentMode(12.0f);
                    break;
                case 8:
                    (_hd as CommonDevice).C040_SetFixedCurrentMode(16.0f);
                    break;
                case 9:
                    (_hd as CommonDevice).C040_SetFixedCurrentMode(20.0f);
                    break;
                // Any other Tag value sends nothing.
                default:
                    break;

            }
        }
        // Обработчик нажатия кнопки фиксации заданного токового выхода
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any value the parser accepts is sent as the fixed current; this handler applies
                // no range check of its own.
                float source = TextParser.GetFloat(tbSettedSource.Text);
                (_hd as CommonDevice).C040_SetFixedCurrentMode(source);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        #endregion

        #region Спец.настройки
        // Обработчик нажатия кнопки сброса настроек на заводские
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The default button is No, so pressing Enter cancels; only an explicit Yes sends the
            // factory-reset command.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                (HartDevice as SpecialDevice).C206_ResetToFactory();
            }
        }

        // Обработчик нажатия кнопки записи адреса опроса
        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection SelectedIndex is -1; throwing here sends control to the catch,
                // which shows the message "Номер канала" in an error box. Indices 0 to 63 fit in a
                // byte.
                if (cbPollingAddr.SelectedIndex != -1)
                    (HartDevice as UniversalDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                else
                    throw new Exception("Номер канала");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        // Обработчик нажатия кнопки записи номера сборки
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 uses the current culture and throws on negatives, non-digits or
                // values above 4294967295, which also ends in the catch.
                uint a = Convert.ToUInt32(tbAssemblyNum.Text);

                // Only values that fit in 24 bits are sent: 16777215 passes, while 16777216 (1 <<
                // 24) is rejected. Because of this check, the later cast to int can never go
                // negative.
                if(a >= (1 << 24))
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }

                (HartDevice as UniversalDevice).C019_WriteAssemblyNum((int)a);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }
        #endregion

        #region Калибровка
        // Обработчик изменения типа ктп при заводской настройке
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (HartDevice as SpecialDevice).SelectedCalibrationADC = (CalibrationType)cbCalibrationADCType.SelectedIndex;
            // Pressure calibration allows up to 10 points and every other type up to 5. The null
            // checks let this handler run even if it fires before controls declared later in the
            // markup exist.
            if (nudCalibrationAdcCount != null)
                nudCalibrationAdcCount.Maximum = (HartDevice as SpecialDevice).SelectedCalibrationADC == CalibrationType.C_PRESSURE ? 10 : 5;

            // Switches each calibration control to the table chosen by index; SelectedIndex is
            // both the CalibrationType value and the calibrationADC index, so the combo, the enum
            // and the array must stay in the same order.
            if (tbCalibrationADCTemperature != null)
            {
                // UpdateLayout forces a layout pass so the control shows the newly selected table
                // straight away.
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
        /// Row of the current item in the ADC calibration grid; -1 means no current row.
        /// </summary>
        private int calibrationADCSelectedRow = -1;
        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IndexOf returns -1 when CurrentItem is null or not in the list, which keeps the -1
            // meaning "none".
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        // Обработчик нажатия кнопки вычисления параметров разряда АЦП и КВД
        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {

        }

        // Обработчик нажатия кнопки чтения параметров разряда АЦП
        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region Параметры датчика и токовой петли
        // Обработчик нажатия кнопки чтения настроек датчика
        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as SpecialDevice).C214_ReadSensorSettings();
        }

        // Обработчик нажатия кнопки ззаписи настроек датчика
        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            // Each combo must have a selection before sending; an empty one gets a plain message
            // and an early return, and nothing is written.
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
            
            // SelectedValue strings are turned back into enum values by their descriptions, so
            // combo texts must match the enum descriptions exactly or the lookup throws into the
            // catch.
            try
            {
                (HartDevice as SpecialDevice).C215_WriteSensorSettings(Enums.GetValueFromDescription<SensorType>(cbSensorType.SelectedValue.ToString()),                                      Enums.GetValueFromDescription<SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()), Enums.GetValueFromDescription<SensorMathType>(cbSensorMathType.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
            }
        }

        // Обработчик нажатия кнопки чтения настроек токового выхода
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C015_ReadDeviceInfo();
            (HartDevice as SpecialDevice).C207_ReadLoopErrorHighValue();
            // The malfunction-bit read here depends on SwVersion, while the HartDevice setter
            // gates the same read on DeviceRevision.
            if ((HartDevice as UniversalDevice).SwVersion >= 2)
                (HartDevice as SpecialDevice).C222_ReadSensorMalfunctionBit();
        }

        // Обработчик нажатия кнопки записи настроек токового выхода
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The high-alarm current and the alarm level are read first, so a bad field sends
                // nothing; after that the loop error value, then the alarm code, then (on
                // software 2 or later) the malfunction bit are sent in that order.
                float fCurrentAlarmHighValue = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                var alarmLevel = Enums.GetValueFromDescription<AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString());

                (HartDevice as SpecialDevice).C208_WriteLoopErrorHighValue(fCurrentAlarmHighValue);
                (HartDevice as CommonDevice).C100_WritePVAlarmCode(alarmLevel);

                // Devices with SwVersion below 2 never receive the malfunction bit, which matches
                // the checkbox being hidden for them in TabControl_SelectionChanged.
                if ((HartDevice as UniversalDevice).SwVersion >= 2)
                {
                    // The checkbox is two-state, so IsChecked is true or false here; a null would
                    // make this cast throw into the catch.
                    bool bSensorMalfunction = (bool)cbIsSensorMalfunctionBit.IsChecked;
                    (HartDevice as SpecialDevice).C223_WriteSensorMalfunctionBit(bSensorMalfunction);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }
        #endregion

        #region КВД
        // Обработчик нажатия кнопки чтения паарметров КВД
        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            // Для кнопки 1-го сенсора
            (HartDevice as SpecialDevice).C216_ReadKVD(1);
        }

        // Обработчик нажатия кнопки записи параметров кнопки
        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three coefficients are parsed before the write, so one bad field stops the
                // whole write. Only the sensor 1 fields are read, and sensor number 1 is passed
                // below.
                double kva = TextParser.GetDouble(tbKVDA0.Text);
                double kvb = TextParser.GetDouble(tbKVDB0.Text);
                double kvr = TextParser.GetDouble(tbKVDR0.Text);

                // Для кнопки 1-го сенсора
                (HartDevice as SpecialDevice).C217_WriteKVD(1, Enums.GetValueFromDescription<SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), kva, kvb, kvr);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }

        // Обработчик нажатия кнопки выключения компенсация холодного спая
        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            // Works as a toggle driven by the device's current IsCJEnabled: turning compensation
            // off needs a confirmation (default No), turning it on is sent at once. Both the
            // measurement tab and the factory tab buttons use this handler.
            if ((HartDevice as SpecialDevice).IsCJEnabled)
            {
                // The prompt tells the user that compensation comes back on by itself after a
                // device restart.
                if (MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?"
                            + "\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    (HartDevice as SpecialDevice).C218_SetCJ(false);
                }
            }
            else
            {
                (HartDevice as SpecialDevice).C218_SetCJ(true);
            }
        }

        #endregion

        #region Параметры прибора
        // Обработчик нажатия кнопки чтения значения параметра
        private void BReadAtributeInternalParameter_Click(object sender, RoutedEventArgs e)
        {
        }

        // Обработчик нажатия кнопки чтения значений всех аттрибутов
        private void BReadAllAtributesInternalParams_Click(object sender, RoutedEventArgs e)
        {
        }

        // Обработчик нажатия кнопки чтения количества параметров
        private void BReadInternalParamsCount_Click(object sender, RoutedEventArgs e)
        {
        }

        // Обработчик нажатия кнопки чтения значения параметра
        private void BReadValueInternalParameter_Click(object sender, RoutedEventArgs e)
        {
        }
        // Обработчик нажатия кнопки чтения значений аттрибутов всех параметров
        private void BReadAllValuesInternalParameter_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Установка источника для точной калибровки
        private void BCalibSetLoopOutput_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region Подстройка 
        // Обработчик нажатия кнопки откалибровать источник
        private void bCalibrateSource_Click(object sender, RoutedEventArgs e)
        {
            
        }

        // Обработчик нажатия кнопки записи в уствройство данных отмеченный как from factory
        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {
            
        }

        // Обработчик нажатия кнопки считывания текущего состояния выхода
        private void bCalibReadCurrent4Value_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C003_ReadCurrent4Value();
        }

        // Обработчик нажатия кнопки записи типа датчика в сотницу идентификации датчика
        private void bCalibSetSensorType_Click(object sender, RoutedEventArgs e)
        {
            
        }

        // Обработчик нажатия кнопки записи уникального номера в сотницу идентификации датчика
        private void bCalibWriteUID_Click(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion


        #region Интеренал параметры
        // Обработчик завершения редактирования ячейки таблицы внутренних параметров
        private void dgInternalParams_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The row index is used directly as an index into InternalParams.Data, which holds
            // only while the grid shows Data in its original order.
            int index = e.Row.GetIndex();

            // Cancelling BeginningEdit keeps the cell from entering edit mode, so read-only
            // parameters cannot be changed in the grid.
            if((HartDevice as SpecialDevice).InternalParams.Data[index].IsReadOnly)
            {
                e.Cancel = true;
            }
        }

        #endregion

        // Обработчик нажатия кнопки сброса подстройки на заводскую
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as SpecialDevice).C205_ResetSensorAdjust(1);
        }

        // Вспомогательная функция чтения сырого значения измерения
        private void ReadRawPV(int sensorNum)
        {
            (HartDevice as SpecialDevice).C204_GetRawSensor(sensorNum);
        }
        // Вспомогательная функция чтения подстройки нуля и диапазона
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            // Callback passed to UserCalibrationMeasure: the flag the dialog was built with
            // chooses a zero adjustment (C202) or a span adjustment (C203), and both receive the
            // sensor number, the raw value and the reference value.
            if (IsZeroAdjust)
                (HartDevice as SpecialDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
            else
                (HartDevice as SpecialDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
        }

        // Обработчик нажатия кнопки подстройки нуля внутренняя подстройка
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            // The first constructor argument picks zero (true) or span (false) and the second is
            // sensor 1; the dialog gets the device as DataContext and this form's ReadRawPV and
            // AdjustPV as its callbacks for reading and adjusting.
            UserCalibrationMeasure ucm = new UserCalibrationMeasure(true, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            // ShowDialog is modal and owned by the main window, so the panel stays blocked until
            // the adjustment dialog closes.
            ucm.ShowDialog();
        }
        // Обработчик нажатия кнопки подстройки диапазона внутренняя подстройка
        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            // Same setup as the zero dialog but with false, so AdjustPV sends a span adjustment.
            UserCalibrationMeasure ucm = new UserCalibrationMeasure(false, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            ucm.ShowDialog();
        }
        // Обработчик нажатия кнопки сброса подстройки внутренняя подстройка
        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as SpecialDevice).C205_ResetSensorAdjust(1);
        }

        // Обработчик нажатия кнопки подстройки нуля пользовательская подстройка
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            // The user-level zero adjustment builds exactly the same dialog as the factory zero
            // adjustment in bAdjustZeroInternal_Click.
            UserCalibrationMeasure ucm = new UserCalibrationMeasure(true, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            ucm.ShowDialog();
        }
        // Обработчик нажатия кнопки подстройки диапазона пользовательская подстройка
        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            // The user-level span adjustment builds the same dialog as bAdjustSpanInternal_Click.
            UserCalibrationMeasure ucm = new UserCalibrationMeasure(false, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            };
            ucm.ShowDialog();
        }

        // Обработчик нажатия кнопки вкладок выбора групп настроек
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so it also bubbles up here from nested selectors
            // such as the inner factory TabControl, combo boxes and grids; this check reacts only
            // to tab changes of the outer control.
            if (e.OriginalSource == tabControlGeneral)
            {
                if (tabSpecial.IsSelected)
                {
                    // Peak-detector controls are shown only for revision 2 or later; Hidden keeps
                    // their layout space.
                    gbPeakDetector.Visibility = ((_hd as UniversalDevice).DeviceRevision >= 2) ? Visibility.Visible : Visibility.Hidden;
                }
                if (tabSource.IsSelected)
                {
                    // The malfunction-bit checkbox is shown only for software version 2 or later,
                    // the same limit the loop alarm read and write handlers use.
                    cbIsSensorMalfunctionBit.Visibility = ((_hd as UniversalDevice).SwVersion >= 2) ? Visibility.Visible : Visibility.Hidden;
                }

                if (tabRevise.IsSelected)
                {
                    // Hardware version 2 or later allows 10 correction points and earlier hardware
                    // allows 5; the limit is set each time the tab is opened.
                    if ((_hd as UniversalDevice).HwVersion >= 2)
                    {
                        nudRevisePointCount.Maximum = 10;
                    }
                    else
                    {
                        nudRevisePointCount.Maximum = 5;
                    }

                    // The tooltip shows the spinner's current Minimum and Maximum, for example "от
                    // 1 до 10" if Minimum is 1 on hardware version 2.
                    nudRevisePointCount.ToolTip = $"от {nudRevisePointCount.Minimum} до {nudRevisePointCount.Maximum}";
                }
            }
            
        }

        // Обработчик нажатия кнопки считывания дополнительного статуса
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C048_ReadAdditionalDeviceStatus();

        }

        // Обработчик нажатия кнопки записи пароля доступа к настройкам устройства
        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed with the invariant culture as an unsigned 32-bit number, so 0 to
                // 4294967295 is accepted; a sign, letters or a larger number throw and end in the
                // catch without sending anything.
                uint nPass = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);

                (HartDevice as SpecialDevice).C213_Write_WriteProtection(nPass);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        // Обработчик нажатия кнопки перезапуска устройства
        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // Restart is sent only after an explicit Yes; the default answer is No.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                (HartDevice as CommonDevice).C042_DeviceReset();
            }
        }

        // Обработчик нажатия кнопки чтения статуса пикового детектора
        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as SpecialDevice).C227_ReadPeakDetector();
        }

        // Обработчик нажатия кнопки сброса значения пикового детектора
        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as SpecialDevice).C228_ResetPeakDetector();
        }

        // Обработчик нажатия кнопки симуляции PV
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The entered value is sent with the PV_CURRENT selector, while
                // bDisablePvSimulation_Click sends the PV selector with 0.
                float val = TextParser.GetFloat(tbPVFixedValue.Text);
                (HartDevice as SpecialDevice).C229_SetPVSimulationValue(DeviceVariableCommand.FixedValue, val);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        // Обработчик нажатия кнопки отключения симуляции PV
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as SpecialDevice).C229_SetPVSimulationValue(DeviceVariableCommand.Normal, 0.0f);
        }

        // Обработчик нажатия кнопки чтения таблицы линеаризации
        private void bReadRevise_Click(object sender, RoutedEventArgs e)
        {
            // Table reads, writes, resets and raw reads all need software version 8 or later and
            // revision 4 or later; below that, these handlers do nothing and show no message.
            if ((_hd as UniversalDevice).SwVersion >= 8 && (_hd as UniversalDevice).DeviceRevision >= 4)
            {
                if (cbReviseSensorType.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // SelectedIndex is cast straight to UserCorrectionType, so the combo's items must
                // follow that enum's order.
                UserCorrectionType type = (UserCorrectionType)cbReviseSensorType.SelectedIndex;
                (_hd as SpecialDevice).C248_ReadUserCorrectionTable(type);
            }
        }

        // Обработчик нажатия кнопки записи таблицы линеаризации
        private void bWriteRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            // Sends the table of the chosen type to the device using the same version gate and
            // index cast as the read handler.
            if ((_hd as UniversalDevice).SwVersion >= 8 && (_hd as UniversalDevice).DeviceRevision >= 4)
            {
                if (cbReviseSensorType.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                UserCorrectionType type = (UserCorrectionType)cbReviseSensorType.SelectedIndex;
                (_hd as SpecialDevice).C249_WriteUserCorrectionTable(type);
            }
        }

        // Обработчик нажатия кнопки сброса таблицы линеаризации в таблицу по умолчанию
        private void bResetDefaultRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            if ((_hd as UniversalDevice).SwVersion >= 8 && (_hd as UniversalDevice).DeviceRevision >= 4)
            {
                // The index is used directly into UserCorrection, so only items with a matching
                // table may be added to the combo; now "Сенсор 1" maps to index 0, the table the
                // grid is bound to.
                int selected = cbReviseSensorType.SelectedIndex;
                // With no selection the user is told to pick a sensor; nothing is reset.
                if (selected == -1)
                {
                    MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                (_hd as SpecialDevice).UserCorrection[selected].SetDefault();
            }
        }

        // Обработчик нажатия кнопки тестовой работы распред. процедуры таблицы линеаризации
        private void ReadUserCorrectionRaw_Click(object sender, RoutedEventArgs e)
        {
            // Both a sensor and a grid row must be selected before the device is asked for a raw
            // value; each missing choice shows its own error and returns.
            if ((_hd as UniversalDevice).SwVersion >= 8 && (_hd as UniversalDevice).DeviceRevision >= 4)
            {
                if (cbReviseSensorType.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The selected grid row is the point index sent to the device, and the request
                // uses sensor index 0.
                int row = dgRevisePoints.SelectedIndex;

                if (row == -1)
                {
                    MessageBox.Show("Выберите точку для которой считать значение", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                (_hd as SpecialDevice).C250_ReadUserCorrectionRawValue(0, row);
            }
        }
    }
}
