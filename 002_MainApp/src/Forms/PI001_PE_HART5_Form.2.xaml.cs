/*
 * Provides the WPF control panel for one HART device of this model, with tabs for general data,
 * measurement, the current source, special functions and factory settings. Assigning HartDevice
 * binds the grids, registers the device's observable collections for cross-thread access and sends
 * an initial series of read commands. Each button handler then turns UI input into one command, or
 * a short fixed series of commands, on that same device object, casting it to whichever class
 * level (UniversalDevice, CommonDevice, SpecialDevice or PI001_PE_HART5) declares the command. The
 * handlers rely on HartDevice having been set to an object that supports the casts they make.
 * Handlers that parse text catch any exception, show its message in an error box and write a fixed
 * line to the log, while factory reset and restart first ask for a Yes confirmation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using System.Windows.Media.Effects;
using System.Collections.ObjectModel;
using MainApp.HartDevices;
using MainApp.Converters;
using MainApp.Properties;
using Hart;
using Hart.CommonCommands;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;
using Hart.SpecialCommands;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_PE_HART5_Form.xaml
    /// </summary>
    public partial class PI001_PE_HART5_Form : UserControl, IHartDevice
    {
        #region -- Public and private fields, properties, constructor --

        /// <summary>
        /// Данное устройство с которым работает данная форма
        /// </summary>
        private Device _hd = new Device();

        /// <summary>
        /// Lock object for the InternalParams.Data collection, registered with WPF in the
        /// HartDevice setter so the grid can be fed from another thread.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Each of these six locks is paired, in this order, with calibrationADC entries 0 to 5 in
        /// the HartDevice setter, so every calibration collection is synchronized on its own
        /// object.
        /// </summary>
        private object _lockNothing = new object();
        private object _lockThermopair = new object();
        private object _lockCompenstion = new object();
        private object _lockResistance = new object();
        private object _lockPressure = new object();
        private object _lockCorrection = new object();

        

        /// <summary>
        /// Стандартный конструктор
        /// </summary>
        public PI001_PE_HART5_Form()
        {
            // Must run first, because the loop and the tab settings below use controls that only
            // exist once the XAML is loaded.
            InitializeComponent();

            // Номер канала связи
            for (int counter = 0; counter < 16; counter++)
            {
                // The loop adds sixteen items, "0" to "15", so the index of an item equals the
                // address it shows; BSetPollingAddr_Click depends on this and sends SelectedIndex
                // directly as the address.
                ComboBoxItem itemAddress = new ComboBoxItem();
                itemAddress.Content = counter.ToString();
                itemAddress.HorizontalAlignment = HorizontalAlignment.Center;

                cbPollingAddr.Items.Add(itemAddress);
            }

            // The factory tab is disabled and also collapsed, which removes it from the tab strip
            // instead of leaving an empty slot.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Данное устройство с которым рабоате данная форма
        /// </summary>
        public Device HartDevice
        {
            get { return _hd; }
            set
            {
                // The field is assigned before anything else, because every line after it reads
                // the device back through the HartDevice getter.
                _hd = value;

                // Binds the internal parameters grid to the new device's InternalParams object, so
                // the bindings inside the grid resolve against it.
                dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;
                //сделано для того чтобы позволить вести синхронизацию UI с коллецией по ObservableCollection
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, _lock);

                // With collection synchronization enabled, WPF takes the given lock whenever it
                // reads the collection, so the device code can change the calibration data from a
                // worker thread without a cross-thread exception. These six lines index
                // calibrationADC from 0 to 5, so the device must expose at least six entries.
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
                ((PI001_PE_HART5)(object)_hd).C219_ReadInputType();
                // The sensor malfunction bit (C222) is only read from devices with revision 2 or
                // above.
                if (((UniversalDevice)_hd).DeviceRevision >= 2)
                {
                    ((SpecialDevice)_hd).C222_ReadSensorMalfunctionBit();
                }
                // The PV simulation group, which holds the C229 buttons, is made visible from
                // device revision 3; nothing in this setter hides it again.
                if (((UniversalDevice)_hd).DeviceRevision >= 3)
                {
                    gbSimulationPV.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        #endregion
        #region -- Implementation of IHartDevice --

        #endregion
        // Вкладка общие
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        /// <summary>
        /// Writes the tag, descriptor and date with C018, then the message with C017, as two
        /// separate commands.
        /// </summary>
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            // Without a date nothing is sent, including the message, because C018 needs a date
            // value.
            if (!dpDate.SelectedDate.HasValue)
            {
                MessageBox.Show("Выберите дату");
                return;
            }

            ((UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text,
                    tbDescription.Text,
                    dpDate.SelectedDate.Value);

            ((UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
        }

        // Вкладка Измеряемая величина
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Reads C015 before C014; both refresh the measurement settings shown on this tab.
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// C035 - задать переменной устройства PV диапазон "0% - 100%", и переменной устройства SV значение демпфера
        /// C034 - записать значение демпфера для первичной переменной устройства PV
        /// C047 - выбор способа преобразования первичной переменной
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            // All three numbers are parsed before any command goes out, so one bad field sends
            // nothing. If a later command throws, earlier ones have already been sent: for
            // example, when C035 succeeds and C034 fails, the new range stays in the device.
            try
            {
                // The lower and upper range values for C035 are parsed the same way as the damping
                // value.
                float valueLower = TextParser.GetFloat(tbPVLowerValue.Text);
                float valueUpper = TextParser.GetFloat(tbPVUpperValue.Text);
                // The transfer function is found by matching the combo box's SelectedValue text
                // against the enum descriptions. An empty selection throws on ToString, and the
                // catch below handles that.
                float valueDempfer = TextParser.GetFloat(tbPVDempferValue.Text);

                //C035 - задать переменной устройства PV диапазон "0% - 100%", и переменной устройства SV - значение демпфера
                ((CommonDevice)HartDevice).C035_WritePVRangeValue(valueLower, valueUpper);
                //C034 - записать значение демпфера для первичной переменной устройства PV
                ((CommonDevice)HartDevice).C034_WritePVDempferValue(valueDempfer);
                //C047 - выбор способа преобразования первичной переменной
                ((CommonDevice)HartDevice).C047_WritePVTransferFunction(Enums.GetValueFromDescription<TransferFunction>(cbTransferFunction.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                // The dialog shows the exception text, while the log only gets a fixed description
                // without the exception details.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        /// <summary>
        /// Asks the device (C037) to take the current PV as the lower range value; C036 below does
        /// the same for the upper range.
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
        /// In HART command 40 a value of 0 mA exits fixed current mode, so this button returns the
        /// loop to normal output.
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0f);
        }

        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag chooses the current. Tag 0 exits fixed mode, and tags 5 to 9 map to
            // 4, 8, 12, 16 and 20 mA, that is (tag − 4) × 4, so tag 7 gives 12 mA. Any other tag
            // value sends nothing. Convert.ToByte turns a null Tag into 0.
            switch (Convert.ToByte(((Button)sender).Tag))
            {
                case 0: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0f); break;
                case 5: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(4f); break;
                case 6: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(8f); break;
                case 7: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(12f); break;
                case 8: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(16f); break;
                case 9: ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(20f); break;
            }
        }

        /// <summary>
        /// Sends whatever current the user typed as the fixed loop current through C040; a parse
        /// error is reported and nothing is sent.
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float _cc = TextParser.GetFloat(tbSettedSource.Text);
                ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(_cc);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        /// <summary>
        /// C206 - Сброс к заводским установкам
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The default button is No, so pressing Enter in the dialog does not start the
            // irreversible reset.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((SpecialDevice)HartDevice).C206_ResetToFactory();
            }
        }

        /// <summary>
        /// C006 - записать адрес для связи в унифицированном протоколе HART в многоточечном режиме
        /// </summary>
        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is chosen. That case throws, so the common
                // catch shows the message and logs it; otherwise the index, 0 to 15, is the
                // address itself.
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    ((UniversalDevice)HartDevice).C006_WritePollingAdr(Convert.ToByte(cbPollingAddr.SelectedIndex));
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

        /// <summary>
        /// C019 - задать код для идентификации прибора (сборки)
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 uses the current culture and throws on empty text, negative
                // numbers or values above uint range. The check then limits the number to 24 bits:
                // 0x1000000 is 16777216, so 16777215 is the largest accepted value, and the cast
                // to int cannot overflow.
                uint value = Convert.ToUInt32(tbAssemblyNum.Text);
                if (value >= 0x1000000)
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");

                ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// The combo box index is used twice: as the CalibrationType value, and as the index into
        /// calibrationADC. This only works while the items keep the same order as both the enum and
        /// the array.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)HartDevice).SelectedCalibrationADC = (CalibrationType)cbCalibrationADCType.SelectedIndex;

            // The null checks skip controls that do not exist yet when this event fires. Each
            // control that does exist is rebound to the selected calibration entry.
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
        /// Holds the index of the selected calibration row; it is -1 when no row is current,
        /// because IndexOf returns -1 for a null or missing item.
        /// </summary>
        int calibrationADCSelectedRow = -1;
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

        /// <summary>
        /// Reads the sensor input type (C219), which is declared only on the PI001_PE_HART5 class,
        /// so the device is cast through object.
        /// </summary>
        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((PI001_PE_HART5)(object)HartDevice).C219_ReadInputType();
        }

        /// <summary>
        /// The write is refused while no sensor type is selected. Otherwise the selected
        /// description text is mapped back to its SensorType value and sent with C220.
        /// </summary>
        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            if (cbSensorType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете правильный тип ЧЭ");
                return;
            }

            ((PI001_PE_HART5)(object)HartDevice).C220_WriteInputType(Enums.GetValueFromDescription<SensorType>(cbSensorType.SelectedValue.ToString()));
        }

        /// <summary>
        /// C015 - считать уровень тока аварии сигнального контура
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            // Here the C222 read depends on SwVersion being 5 or higher, while the HartDevice
            // setter checks DeviceRevision instead.
            if (((UniversalDevice)HartDevice).SwVersion >= 5)
            {
                ((SpecialDevice)HartDevice).C222_ReadSensorMalfunctionBit();
            }
        }

        /// <summary>
        /// C100 - записать уровень тока аварии сигнального контура
        /// </summary>
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C100_WritePVAlarmCode(Enums.GetValueFromDescription<AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));

            // The alarm level (C100) is always written. The malfunction bit (C223) follows only
            // when SwVersion is 5 or higher, taken from the check box state.
            if (((UniversalDevice)HartDevice).SwVersion >= 5)
            {
                var value = cbIsSensorMalfunctionBit.IsChecked.Value;
                ((SpecialDevice)HartDevice).C223_WriteSensorMalfunctionBit(value);
            }
        }

        /// <summary>
        /// Reads both sets of KVD coefficients (C216), number 1 and then number 2.
        /// </summary>
        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            // Считываем КВД1
            ((SpecialDevice)HartDevice).C216_ReadKVD(1);

            // Считываем КВД2
            ((SpecialDevice)HartDevice).C216_ReadKVD(2);

        }

        /// <summary>
        /// C217 - записать значения коэффициентов формулы КВД
        /// </summary>
        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            // Only coefficient set 1 is written, using the three values and the calculation type
            // from the controls ending in 0. All three values are parsed before C217 is sent.
            try
            {
                double value = TextParser.GetDouble(tbKVDA0.Text);
                double value1 = TextParser.GetDouble(tbKVDB0.Text);
                double value2 = TextParser.GetDouble(tbKVDR0.Text);

                //C217 - записать значения коэффициентов формулы КВД
                ((SpecialDevice)HartDevice).C217_WriteKVD(1, Enums.GetValueFromDescription<SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), value, value1, value2);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }

        /// <summary>
        /// Works as a toggle based on the device object's IsCJEnabled flag. Turning cold-junction
        /// compensation off needs confirmation, since the device turns it back on at restart;
        /// turning it on is sent at once.
        /// </summary>
        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            if (((SpecialDevice)HartDevice).IsCJEnabled)
            {
                if (MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    //C218 Команда на обрыв цепи компенсации холодного спая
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

        // Вкладка Заводские настройки 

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
        /// Reads the loop current and dynamic variables with C003.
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
        /// Cancels editing of any row whose parameter is marked read-only. The grid row index is
        /// used directly as an index into InternalParams.Data, which assumes the grid shows that
        /// collection in its own order.
        /// </summary>
        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            int rowIndex = e.Row.GetIndex();

            if (((SpecialDevice)HartDevice).InternalParams.Data[rowIndex].IsReadOnly)
            {
                e.Cancel = true;
            }
        }


        /// <summary>
        /// Sends C205 with argument 1, while bResetAdjustInternal_Click calls C205 with no
        /// argument.
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            // сброс всех юстировок в заводские
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Callback given to the calibration dialog: it requests the raw reading of the given
        /// sensor with C204.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// Callback given to the calibration dialog: the flag chooses the command, C202 for a zero
        /// adjustment and C203 for a span adjustment, each sent with the raw reading and the
        /// reference value.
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


        /// <summary>
        /// Корректировка ноля.
        /// Считать "сырые данные" датчика и ввести эталонное значение физической величины на входе датчика.
        /// C202 - корректировать ноль ЧЭ
        /// </summary>
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            // All four adjust handlers open the same modal dialog for sensor 1 and differ only in
            // this flag. The dialog uses HartDevice as its DataContext and calls back into
            // ReadRawPV and AdjustPV, and ShowDialog blocks until it is closed.
            bool isZeroAdjust = true; // Коррекция нуля
            new UserCalibrationMeasure(isZeroAdjust, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV)
            }.ShowDialog();
        }


        /// <summary>
        /// Корректировка верхней границы.
        /// Считать "сырые данные" датчика и ввести эталонное значение физической величины на входе датчика.
        /// C203 - корректировать чувствительность ЧЭ
        /// </summary>
        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            // A false flag makes the dialog's Adjust callback send C203, the span adjustment.
            bool isZeroAdjust = false; // Коррекция верхней границы
            new UserCalibrationMeasure(isZeroAdjust, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV)
            }.ShowDialog();
        }

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            // сброс всех юстировок в заводские
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust();
        }

        /// <summary>
        /// Корректировка ноля.
        /// Считать "сырые данные" датчика и ввести эталонное значение физической величины на входе датчика.
        /// C202 - корректировать ноль ЧЭ
        /// </summary>
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            // Same dialog as bAdjustZeroInternal_Click, with the flag set for a zero adjustment.
            bool isZeroAdjust = true; // Коррекция нуля
            new UserCalibrationMeasure(isZeroAdjust, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV)
            }.ShowDialog();
        }
        
        /// <summary>
        /// Корректировка верхней границы.
        /// Считать "сырые данные" датчика и ввести эталонное значение физической величины на входе датчика.
        /// C203 - корректировать чувствительность ЧЭ
        /// </summary>
        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            // Same dialog as bAdjustSpanInternal_Click, with the flag set for a span adjustment.
            bool isZeroAdjust = false; // Коррекция верхней границы
            new UserCalibrationMeasure(isZeroAdjust, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV)
            }.ShowDialog();
        }


        /// <summary>
        /// SelectionChanged is a routed event that bubbles up from combo boxes and grids inside the
        /// tabs, so the OriginalSource check keeps only real tab changes of the main tab control.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == tabControlGeneral)
            {
                // Shows the malfunction-bit check box when the source tab opens and SwVersion is
                // at least 5; this handler never hides it again.
                if ( tabSource.IsSelected && ((UniversalDevice)HartDevice).SwVersion >= 5 )
                {
                    cbIsSensorMalfunctionBit.Visibility = Visibility.Visible;
                }

                if ( tabSpecial.IsSelected )
                {
                    // The peak detector group is shown only for device revision 2 or above. Hidden
                    // keeps its layout space, unlike Collapsed.
                    gbPeakDetector.Visibility = ( ( (UniversalDevice)HartDevice ).DeviceRevision >= 2 ) ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Reads additional device status with C048.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        /// <summary>
        /// Записываем пароль
        /// </summary>
        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parses the password with the invariant culture and writes it with C213. Text
                // that is not an unsigned 32-bit integer throws and is reported by the catch.
                uint value = Convert.ToUInt32(
                    tbDeviceAccessPassword.Text, 
                    CultureInfo.InvariantCulture);

                //C213 Запись значения зашиты от записи
                ((SpecialDevice)HartDevice).C213_Write_WriteProtection(value);
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        /// <summary>
        /// C042 - Перезапуск устройства
        /// </summary>
        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // The default button is No, so the restart (C042) is only sent after an explicit Yes.
            if(MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((CommonDevice)HartDevice).C042_DeviceReset();
            }
        }

        /// <summary>
        /// C227 - считать значения пикового детектора
        /// </summary>
        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C227_ReadPeakDetector();
        }

        /// <summary>
        /// C228 - сбросить значения пикового детектора
        /// </summary>
        private void bResetPeakDetector_Click( object sender, RoutedEventArgs e )
        {
            ( (SpecialDevice)HartDevice ).C228_ResetPeakDetector();
        }

        /// <summary>
        /// C229 - сымулировать первичную переменную
        /// </summary>
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sends C229 with the PvSimulationValue selector and the typed value, so the
                // device reports that value as its PV. bDisablePvSimulation_Click goes back to the
                // real value by sending the PvIsActualValue selector with 0.
                float fixedValue = TextParser.GetFloat(tbPVFixedValue.Text);
                ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.PvSimulationValue, fixedValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        /// <summary>
        /// C229 - сымулировать первичную переменную
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.PvIsActualValue, 0);
        }
    }
}
