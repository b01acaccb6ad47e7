/*
 * Provides the code-behind of a WPF user control for one HART device type, turning button clicks
 * into HART read and write commands on the device object. Assigning HartDevice is the required
 * first step: it binds the internal-parameter grid, registers cross-thread synchronization for the
 * internal-parameter collection and the six ADC calibration collections, and issues the initial
 * batch of reads. Every later handler casts the same stored device to UniversalDevice,
 * CommonDevice, SpecialDevice or PI001_UP_OLD_HART5, so all of them share that one instance.
 * Handlers that send typed user input parse the text first inside a try block, and on failure show
 * a message box and write an error log entry. Some tabs and groups are shown or hidden depending
 * on the device's DeviceRevision or SwVersion.
 */
using Hart;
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
    /// Логика взаимодействия для PI001_UP_OLD_HART5_Form.xaml
    /// </summary>
    public partial class PI001_UP_OLD_HART5_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Both the getter and the setter work on _hd. The click handlers read this property and
        /// cast the result to the command class they need, so the object assigned here must support
        /// all of those classes.
        /// </summary>
        public Device HartDevice
        {
            get
            {
                return _hd;
            }

            // The order inside the setter is fixed. The value is stored first, because the later
            // casts read _hd or HartDevice. Data contexts and collection synchronization are set
            // up next, so the grids are bound before the read commands below are issued. The
            // revision checks run last, after those reads.
            set
            {
                // From here on, every handler targets this instance. Assigning a new device
                // re-runs the whole setter for the new object, including a fresh set of reads.
                _hd = value;
                //ссылка на коллекцию
                dgInternalParams.DataContext = ((SpecialCommands.SpecialDevice)HartDevice).InternalParams;

                //!!!заставим коллекцию синхронизироваться для того чтобы не получить исключение о попытке изменить
                //коллекцию из потока отличного от потока гуи.
                //Это работает из-за того что lock(_lock) применяется при записи коллекции в потоке "логики" в кач-ве замка
                //объекта блокировки. Нужно одинаковое значение для _lock
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(
                    ((SpecialCommands.SpecialDevice)HartDevice).InternalParams.Data,
                    _lock
                    );
                //аналогично синхронизируем коллекции для калибровки
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(
                    ((SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)UniversalCommands.Enums.CalibrationType.NOTHING].CalibrationAdcData,
                    _lockNothing
                    );
                // The CalibrationType enum value is cast to int and used as the index into
                // calibrationADC. Each of the six collections is paired with its own lock object,
                // and that object must be the one the writer locks on for that collection.
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(
                    ((SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)UniversalCommands.Enums.CalibrationType.THERMOCOUPLE].CalibrationAdcData,
                    _lockThermopair
                    );
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(
                    ((SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)UniversalCommands.Enums.CalibrationType.COMPENSATION].CalibrationAdcData,
                    _lockCompenstion
                    );
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(
                    ((SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)UniversalCommands.Enums.CalibrationType.RESISTANCE].CalibrationAdcData,
                    _lockResistance
                    );
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(
                    ((SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)UniversalCommands.Enums.CalibrationType.PRESSURE_SENSOR].CalibrationAdcData,
                    _lockPressure
                    );
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(
                    ((SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)UniversalCommands.Enums.CalibrationType.CORRECTION_LOOP_OUT].CalibrationAdcData,
                    _lockCorrection
                    );

                //прочитаем дополнительную информацию об устройстве
                ((SpecialCommands.SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();

                //Прочитаем описатель устройства
                ((UniversalCommands.UniversalDevice)_hd).C013_ReadTDD();

                //Прочитаем измеренные значения pv и ток
                ((UniversalCommands.UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((UniversalCommands.UniversalDevice)_hd).C002_ReadCurrentPercent();

                //Прочитаем настроечные параметры
                ((UniversalCommands.UniversalDevice)_hd).C014_ReadPVSensorInfo();
                ((UniversalCommands.UniversalDevice)_hd).C015_ReadDeviceInfo();

                //прочитаем тип входа
                ((HartDevices.PI001_UP_OLD_HART5)(object)_hd).C219_ReadInputType();

                //Ревизия 2 и выше поддерживает вывод двух бит состояния 
                if (((UniversalCommands.UniversalDevice)_hd).DeviceRevision >= 2)
                {
                    ((SpecialCommands.SpecialDevice)_hd).C222_ReadSensorMalfunctionBit();
                }
                //Ревизия 3 и выше поддерживает симулированные входные данные
                if (((UniversalCommands.UniversalDevice)_hd).DeviceRevision >= 3)
                {
                    // The simulation group is made visible here and nowhere else in this control.
                    // The buttons inside it send C229 with either SET_VARIABLE or
                    // SET_PVSIMULATION_OFF.
                    gbSimulationPV.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Starting with a plain Device means the getter does not return null before the first
        /// assignment. The handlers cast HartDevice to derived command classes, so they depend on
        /// the setter having already received a real device object.
        /// </summary>
        private Device _hd = new Device();

        //замки для синхронизации коллекций с потоком гуи
        Object _lock = new Object();
        /// <summary>
        /// Each calibration collection gets its own lock, separate from _lock, which guards
        /// InternalParams.Data. A writer updating one calibration table therefore does not have to
        /// share a lock with the others. Each object must stay the same instance for the lifetime
        /// of the control.
        /// </summary>
        Object _lockNothing = new Object();
        Object _lockThermopair = new Object();
        Object _lockCompenstion = new Object();
        Object _lockResistance = new Object();
        Object _lockPressure = new Object();
        Object _lockCorrection = new Object();

        // хранит индекс выбранной строки с коэффициентами
        private int calibrationADCSelectedRow = -1;

        /// <summary>
        /// The constructor only builds the UI. No device command is sent until HartDevice is
        /// assigned.
        /// </summary>
        public PI001_UP_OLD_HART5_Form()
        {
            // InitializeComponent must run before cbPollingAddr and tabFactory are used, because
            // it creates and assigns those named elements.
            InitializeComponent();

            // загрузим номера каналов опроса
            for (int i = 0; i < 16; i++)
            {
                // The items are added in the order 0 to 15, so an item's SelectedIndex equals the
                // polling address it shows. BSetPollingAddr_Click depends on this and sends the
                // index itself. For example, selecting the item "3" sends address 3.
                ComboBoxItem cb_item = new ComboBoxItem();
                cb_item.Content = i.ToString();
                cb_item.HorizontalAlignment = HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(cb_item);
            }

            // The factory tab is both disabled and collapsed, so the user cannot see it or reach
            // it through the tab strip.
            tabFactory.IsEnabled=false;
            tabFactory.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Чтение данных во вкладке "Общие"
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            //чтение описателя
            ((UniversalCommands.UniversalDevice)HartDevice).C013_ReadTDD();

            //чтение сообщения
            ((UniversalCommands.UniversalDevice)HartDevice).C012_ReadMessage();
        }

        /// <summary>
        /// Запись данных во вкладке "Общие"
        /// </summary>
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            //запись описателя
            if (dpDate.SelectedDate == null)
            {
                // A date is required because C018 takes a non-nullable DateTime, which is taken
                // from SelectedDate by a cast. The early return skips both the descriptor write
                // and the message write, so neither one is sent without the other.
                MessageBox.Show("Выберите дату");
                return;
            }
            ((UniversalCommands.UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, (DateTime)dpDate.SelectedDate);
            //запись сообщения
            ((UniversalCommands.UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
        }

        /// <summary>
        /// Чтение измерений во вкладке "Измерение"
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            //чтение текущих значений в физических единицах и процентах
            ((UniversalCommands.UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalCommands.UniversalDevice)HartDevice).C002_ReadCurrentPercent();

            ((UniversalCommands.UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Чтение настроек вкладки "Измерение"
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalCommands.UniversalDevice)HartDevice).C015_ReadDeviceInfo();

            ((UniversalCommands.UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Запись настроек вкладки "Измерение"
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            // All three values are parsed before any command is sent. A parse exception therefore
            // reaches the catch before anything is written to the device.
            try
            {
                // TextParser is used here instead of float.Parse, so how decimal separators are
                // handled depends on that helper, not on this form.
                float LowerValue = TextParser.GetFloat(tbPVLowerValue.Text);
                float UpperValue = TextParser.GetFloat(tbPVUpperValue.Text);
                // The writes run in the order range, damping, transfer function. The
                // transfer-function lookup calls ToString on SelectedValue, so an empty combo box
                // selection throws there, after C035 and C034 have already been issued.
                float DempferValue = TextParser.GetFloat(tbPVDempferValue.Text);

                ((CommonCommands.CommonDevice)HartDevice).C035_WritePVRangeValue(LowerValue,UpperValue);
                ((CommonCommands.CommonDevice)HartDevice).C034_WritePVDempferValue(DempferValue);
                ((CommonCommands.CommonDevice)HartDevice).C047_WritePVTransferFunction(UniversalCommands.Enums.GetValueFromDescription<UniversalCommands.Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString()));
                
            }
            catch (Exception ex)
            {
                // The dialog shows the exception's own text, while the log entry gets a fixed
                // description of the step that failed.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        /// <summary>
        /// Уставка минимума измерения
        /// </summary>
        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonCommands.CommonDevice)HartDevice).C037_SetPVLowerRange();
        }

        /// <summary>
        /// Уставка максимума измерения
        /// </summary>
        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonCommands.CommonDevice)HartDevice).C036_SetPVUpperRange();
        }

        /// <summary>
        /// Отключить уставку выходного тока
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);//передача 0 отключает уставку
        }

        /// <summary>
        /// Уставка токового выхода "Другое"
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag is converted to a byte, and the result selects a fixed argument for
            // C040. For example, Tag "7" becomes 7 and sends 12, and Tag "9" sends 20. Tag 0 sends
            // 0, the same value the disable button uses. Any other tag value, such as 1 to 4,
            // matches no case and sends nothing.
            switch (Convert.ToByte(((Button)sender).Tag))
            {
                case   0: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
                    break;
                case   5: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(4);
                    break;
                case   6: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(8);
                    break;
                case   7: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(12);
                    break;
                case   8: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(16);
                    break;
                case   9: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(20);
                    break;
                // An unmatched tag is silently ignored, with no message or log entry. A
                // non-numeric tag, however, throws from Convert.ToByte before the switch is
                // reached, and this handler has no try block to catch it.
                default: break;
            }
        }
        /// <summary>
        /// Уставка токового выхода "Задать"
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            // The user-typed value goes to C040 unchanged, with no range check in this handler.
            // Any limits are up to the command or the device.
            try
            {
                // The catch handles any exception thrown here or by the C040 call.
                float SettedValue = TextParser.GetFloat(tbSettedSource.Text);

                ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(SettedValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        /// <summary>
        /// Сброс к заводским настройкам
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The default button is No, so pressing Enter on the dialog does not reset the device.
            // C206 is sent only on an explicit Yes.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно",
                                          "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No)
                 == MessageBoxResult.Yes)
            {
                ((SpecialCommands.SpecialDevice)HartDevice).C206_ResetToFactory();
            }
        }

        /// <summary>
        /// Запись канала опроса
        /// </summary>
        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is chosen. In that case the code throws a short
                // exception whose message the catch displays in the dialog, which reuses the same
                // error path as a failed command.
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    ((UniversalCommands.UniversalDevice)HartDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                }
                else { throw new Exception("Номер канала"); }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        /// <summary>
        /// Запись номера сборки
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 rejects text that is not a number and values outside the uint
                // range, including negatives. Both cases throw into the catch below.
                uint num = Convert.ToUInt32(tbAssemblyNum.Text);
                // The assembly number must fit in 24 bits. 16777215 passes and is sent, while
                // 16777216 or anything larger is rejected with the message below. Because the
                // bound is below 2^31, the later cast to int does not change the sign.
                if (num >= 16777216)
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }

                ((UniversalCommands.UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)num);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// Смена выбранного типа калибровки АЦП
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // сохраним текущий выбор
            ((SpecialCommands.SpecialDevice)HartDevice).SelectedCalibrationADC = (UniversalCommands.Enums.CalibrationType)cbCalibrationADCType.SelectedIndex;

            // Each control is checked for null so the handler can run even when that element has
            // not been created yet. Only the controls that exist get their DataContext switched.
            if (tbCalibrationADCTemperature != null)
            {
                // изменим ссылку на текущий выбранный тип АЦП
                tbCalibrationADCTemperature.DataContext = ((SpecialCommands.SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                // The selected combo box index is used both as the CalibrationType value stored on
                // the device and as the index into calibrationADC. The combo box items must
                // therefore follow the enum order. For example, index 1 selects enum value 1 and
                // calibrationADC[1].
                tbCalibrationADCTemperature.UpdateLayout();
            }

            // The ADC count control is pointed at the same calibration entry as the temperature
            // field, so both show values from the same calibration type.
            if (nudCalibrationAdcCount != null)
            {
                // изменим ссылку на текущий выбранный тип АЦП
                nudCalibrationAdcCount.DataContext = ((SpecialCommands.SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                nudCalibrationAdcCount.UpdateLayout();
            }
            // The grid is pointed at that same entry. Its rows then come from that type's
            // CalibrationAdcData, which is one of the collections synchronized in the HartDevice
            // setter.
            if (dgCalibrationADC != null)
            {
                // изменим ссылку на текущий выбранный тип АЦП
                dgCalibrationADC.DataContext = ((SpecialCommands.SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                dgCalibrationADC.UpdateLayout();
            }
        }

        private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Изменение выбранного коэффициента для АЦП
        /// </summary>
        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //сохраним номер выбранной строки чтобы иметь возможность перечитывать значение файла из локального хранилища
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Чтение текущих настроек ЧЭ вкладка Датчик
        /// </summary>
        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((HartDevices.PI001_UP_OLD_HART5)(object)HartDevice).C219_ReadInputType();
        }

        /// <summary>
        /// Запись текущих настроек ЧЭ вкладка Датчик
        /// </summary>
        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            // An index of -1 means no sensor type is selected. The check returns before
            // GetValueFromDescription is called, which maps the selected item's text back to a
            // SensorType value.
            if (cbSensorType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете правильный тип ЧЭ");
                return;
            }
            ((HartDevices.PI001_UP_OLD_HART5)(object)HartDevice).C220_WriteInputType(UniversalCommands.Enums.GetValueFromDescription<UniversalCommands.Enums.SensorType>(cbSensorType.SelectedValue.ToString()));
        }

        /// <summary>
        /// Чтение уставки уровней выхода вкладка выход
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalCommands.UniversalDevice)HartDevice).C015_ReadDeviceInfo();//прочитаем уровни и режимы выхода
            //прошивка 5 и выше поддерживает индикацию обрыва кабеля (1)
            if (((UniversalCommands.UniversalDevice)HartDevice).SwVersion >= 5)
            {
                //прочитаем индикацию отклонения или обрыва кабеля при условии что новая прошивка
                ((SpecialCommands.SpecialDevice)HartDevice).C222_ReadSensorMalfunctionBit();
            }


        }

        /// <summary>
        /// Запись уставки уровней выхода вкладка выход
        /// </summary>
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((CommonCommands.CommonDevice)HartDevice).C100_WritePVAlarmCode(UniversalCommands.Enums.GetValueFromDescription<UniversalCommands.Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));

            //провеярем значение галки
            //прошивка 5 и выше поддерживает индикацию обрыва кабеля (1)
            if (((UniversalCommands.UniversalDevice)HartDevice).SwVersion >= 5)
            {
                //запишем состояние галки, отвечающей за записываемое значение бита признака обрыва ЧЭ
                bool IsOn = cbIsSensorMalfunctionBit.IsChecked.Value;
                ((SpecialCommands.SpecialDevice)HartDevice).C223_WriteSensorMalfunctionBit(IsOn);
            }
        }

        /// <summary>
        /// прочитать коэффициенты кусочно-линейной аппроксимации ЧЭ
        /// </summary>
        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialCommands.SpecialDevice)HartDevice).C216_ReadKVD();
        }

        /// <summary>
        /// записать коэффициенты кусочно-линейной аппроксимации ЧЭ
        /// </summary>
        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            // All three coefficients are parsed before C217 is sent, so a bad field stops the
            // write entirely. The calculation type is found from the selected item's description
            // text, the same way the other enum combo boxes in this control do it.
            try
            {
                double kvda = TextParser.GetDouble(tbKVDA0.Text);
                double kvdb = TextParser.GetDouble(tbKVDB0.Text);
                // The three values are passed to C217 in the order A, B, R after the calculation
                // type, and that order must match the command's parameter list.
                double kvdr = TextParser.GetDouble(tbKVDR0.Text);

                ((SpecialCommands.SpecialDevice)HartDevice).C217_WriteKVD((UniversalCommands.Enums.SensorCalcType)UniversalCommands.Enums.GetValueFromDescription<UniversalCommands.Enums.SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), kvda, kvdb, kvdr);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }

        /// <summary>
        /// Отключить компенсацию ХС для ТП
        /// </summary>
        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            // This button toggles cold-junction compensation based on the device's current
            // IsCJEnabled flag. Turning it off needs a confirmation, while turning it back on is
            // sent at once with no prompt.
            if (((SpecialCommands.SpecialDevice)HartDevice).IsCJEnabled == true)
            {
                // The default button is No. If the user declines, C218 is not sent and the flag
                // stays as it was.
                if (MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства",
                                              "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No)
                     == MessageBoxResult.Yes)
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


        /// <summary>
        /// Получить значения токового смещения в нуле ацп вызывается при включенной калибровке
        /// </summary>
        private void bCalibReadCurrent4Value_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalCommands.UniversalDevice)HartDevice).C003_ReadCurrent4Value();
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
        /// Событие начала редактирования строки таблицы. Параметры только для чтения редактировать нельзя.
        /// </summary>
        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The row index from the grid is used directly as an index into InternalParams.Data.
            // This works because the grid is bound to that collection and shows its items in the
            // same order.
            int selectedRow = e.Row.GetIndex();
            if (((SpecialCommands.SpecialDevice)HartDevice).InternalParams.Data[selectedRow].IsReadOnly)
            {
                // Cancelling the event stops the cell from entering edit mode at all, so read-only
                // parameters never reach CellEditEnding.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Сброс калибровки датчика
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialCommands.SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }
        /// <summary>
        /// Окнозадатчик для чтения значения Raw
        /// </summary>
        /// <param name="sensorNum"></param>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialCommands.SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }
        /// <summary>
        /// Окнозадатчик для калибровки по выбранному эталону
        /// </summary>
        /// <param name="sensorNum"></param>
        /// <param name="raw"></param>
        /// <param name="etalon"></param>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            // калибруем ноль или размах
            if (IsZeroAdjust)
            {
                ((SpecialCommands.SpecialDevice)HartDevice).C202_AdjustSensorZero(raw, etalon);
            }
            else
            {
                ((SpecialCommands.SpecialDevice)HartDevice).C203_AdjustSensorSpan(raw, etalon);
            }
        }
        /// <summary>
        /// Калибровка внутреннего нуля сенсора 
        /// </summary>
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets two delegates: ReadRawPV, which sends C204 for the given sensor
            // number, and AdjustPV, which sends C202 when the first argument is true and C203 when
            // it is false. ShowDialog blocks this handler until the dialog closes, and setting
            // Owner keeps the dialog in front of the main window.
            new UserCalibrationMeasure(true, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            }.ShowDialog();
        }
        /// <summary>
        /// Калибровка внутреннего размаха сенсора 
        /// </summary>
        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            // Passing false makes the dialog's Adjust callback go to the C203 branch of AdjustPV.
            new UserCalibrationMeasure(false, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            }.ShowDialog();
        }

        /// <summary>
        /// Сброс калибровки внутреннего датчика 
        /// </summary>
        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialCommands.SpecialDevice)HartDevice).C205_ResetSensorAdjust();
        }

        /// <summary>
        /// Калибровка нуля пользовательская 
        /// </summary>
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            // This builds the same dialog, with the same arguments and callbacks, as
            // bAdjustZeroInternal_Click.
            new UserCalibrationMeasure(true, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            }.ShowDialog();
        }
        /// <summary>
        /// Калибровка размаха пользовательская 
        /// </summary>
        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            // This builds the same dialog, with the same arguments and callbacks, as
            // bAdjustSpanInternal_Click.
            new UserCalibrationMeasure(false, 1)
            {
                Owner = Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            }.ShowDialog();
        }

        /// <summary>
        /// Смена выбранного таба
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that bubbles up from combo boxes and data grids
            // inside the tabs. Comparing OriginalSource with tabControlGeneral makes the code
            // react only to actual tab switches.
            if (e.OriginalSource == tabControlGeneral)
            {
                //вкладка выход - проверим отображение признака неисправности ЧЭ
                if (tabSource.IsSelected)
                {
                    //если устройтсво поддерживает - то выведем признак на вкладке выход, так гораздо симпатичнее
                    if (((UniversalCommands.UniversalDevice)HartDevice).SwVersion >= 5)
                    {
                        // The same SwVersion >= 5 threshold is used by the alarm-level read and
                        // write handlers to decide whether to send C222 and C223. The checkbox is
                        // only ever made visible here, never hidden again.
                        cbIsSensorMalfunctionBit.Visibility = System.Windows.Visibility.Visible;
                    }
                }

                //вкладка "спец" - проверим есть ли пиковый детектор
                if (tabSpecial.IsSelected)
                {
                    //если устройство поддерживает - выведем информацию о пиковом детекторе
                    if (((UniversalCommands.UniversalDevice)HartDevice).DeviceRevision >= 2)
                    {
                        // DeviceRevision 2 is the same threshold the HartDevice setter uses for
                        // C222. The group's visibility is set again on every switch to the special
                        // tab.
                        gbPeakDetector.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Hidden keeps the group's layout space, unlike Collapsed, so the rest of
                        // the special tab stays in the same place whether or not the detector is
                        // shown.
                        gbPeakDetector.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Чтение байта состояния 
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalCommands.UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        /// <summary>
        /// Запись доступа к настройке
        /// </summary>
        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text is parsed with the invariant culture. Non-digit text, negatives, or
                // values above uint.MaxValue throw into the catch, so C213 is never sent with a
                // partly parsed value.
                UInt32 Password = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);
                ((SpecialCommands.SpecialDevice)HartDevice).C213_Write_WriteProtection(Password);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        /// <summary>
        /// Перезагрузка устройства
        /// </summary>
        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // The default button is No, so C042 is sent only when the user explicitly answers Yes.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?",
                                          "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No)
                 == MessageBoxResult.Yes)
            {
                ((CommonCommands.CommonDevice)HartDevice).C042_DeviceReset();
            }
        }

        /// <summary>
        /// Прочитать пиковый детектор
        /// </summary>
        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialCommands.SpecialDevice)HartDevice).C227_ReadPeakDetector();
        }

        /// <summary>
        /// Сбросить пиковый детектор
        /// </summary>
        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialCommands.SpecialDevice)HartDevice).C228_ResetPeakDetector();
        }

        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The value is parsed before C229 is called. If parsing fails, simulation is not
                // switched on and the catch reports the error.
                float PVSimValue = TextParser.GetFloat(tbPVFixedValue.Text);
                ((SpecialCommands.SpecialDevice)HartDevice).C229_SetPVSimulationValue
                    (UniversalCommands.Enums.DeviceVariableCommand.SET_VARIABLE, PVSimValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        /// <summary>
        /// To switch simulation off, the same C229 command is sent with SET_PVSIMULATION_OFF and a
        /// value of 0, the fixed value this handler always sends alongside that option.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialCommands.SpecialDevice)HartDevice).C229_SetPVSimulationValue
                    (UniversalCommands.Enums.DeviceVariableCommand.SET_PVSIMULATION_OFF, 0);
        }
    }
}
