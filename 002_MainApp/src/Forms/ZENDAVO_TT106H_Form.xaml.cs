/*
 * A WPF panel for one HART transmitter of the ZENDAVO_TT106H type. Each button handler reads text
 * boxes and combo boxes, converts the input, and calls a numbered command method on HartDevice,
 * cast to UniversalDevice, CommonDevice or ZENDAVO_TT106H as that command requires. Read handlers
 * only issue commands and update no controls themselves. HartDevice must be assigned before the
 * handlers run, because they dereference it and its setter registers the two calibration point
 * collections for cross-thread binding. Input errors are caught in each handler, shown in a
 * message box and logged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Hart;
using MainApp.HartDevices;
using Hart.UniversalCommands;
using Hart.CommonCommands;
using MainApp.Converters;
using System.Windows.Media.Effects;


namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для ZENDAVO_TT106H_Form.xaml
    /// </summary>
    public partial class ZENDAVO_TT106H_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Starts as a plain Device so the field is never null, but the handlers cast it and need
        /// the subclass that the HartDevice setter installs.
        /// </summary>
        private Device _hd = new Device();
        private object _lock = new object();
        /// <summary>
        /// Lock objects for the point collections of Revise[0] and Revise[1]. WPF takes them
        /// through EnableCollectionSynchronization whenever it reads those collections, so code
        /// that changes the points on another thread must hold the same lock.
        /// </summary>
        private object _lockReviseSensor1 = new object();
        private object _lockReviseSensor2 = new object();

        public Device HartDevice
        {
            get
            {
                return _hd;
            }
            set
            {
                // Setting the device immediately issues reads so every tab opens already filled.
                // The casts require the object to be both a UniversalDevice and an ZENDAVO_TT106H; any
                // other type makes them null and the calls throw.
                _hd = value;
                (_hd as UniversalDevice).C013_ReadTDD();
                (_hd as UniversalDevice).C012_ReadMessage();
                (_hd as UniversalDevice).C020_ReadLongTag();
                (_hd as UniversalDevice).C002_ReadCurrentPercent();
                (_hd as UniversalDevice).C003_ReadCurrent4Value();
                (_hd as UniversalDevice).C014_ReadPVSensorInfo();
                (_hd as UniversalDevice).C015_ReadDeviceInfo();
                (_hd as UniversalDevice).C016_ReadFinalAssemblyNum();
                // Each collection gets its own lock, which lets the DataGrid bind to points that
                // can be filled from a thread other than the UI thread.
                BindingOperations.EnableCollectionSynchronization((_hd as ZENDAVO_TT106H).Revise[0].Points, _lockReviseSensor1);
                BindingOperations.EnableCollectionSynchronization((_hd as ZENDAVO_TT106H).Revise[1].Points, _lockReviseSensor2);
            }
        }

        public ZENDAVO_TT106H_Form()
        {
            InitializeComponent();
            // Adds items "0" to "63" in order, so SelectedIndex always equals the shown address
            // and BSetPollingAddr_Click can send the index directly.
            for (int i = 0; i < 64; i++)
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = i.ToString();
                comboBoxItem.HorizontalAlignment = HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(comboBoxItem);
            }
            // The factory tab is both disabled and hidden, so the user can neither see nor reach
            // it.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Hidden;
        }

        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C013_ReadTDD();
            (HartDevice as UniversalDevice).C020_ReadLongTag();
            (HartDevice as UniversalDevice).C012_ReadMessage();
        }

        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            // A null SelectedDate would throw at .Value below, so an empty date stops the whole
            // write before any command is sent.
            if (dpDate.SelectedDate == null)
            {
                // The tag, description and date go in one command, while the message and long tag
                // are sent separately after it.
                MessageBox.Show("Выберете дату", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            (HartDevice as UniversalDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
            (HartDevice as UniversalDevice).C017_WriteMessage(tbMessage.Text);
            (HartDevice as UniversalDevice).C022_WriteLongTag(tbLongTag.Text);
        }

        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C002_ReadCurrentPercent();
            (HartDevice as UniversalDevice).C003_ReadCurrent4Value();
            (HartDevice as UniversalDevice).C014_ReadPVSensorInfo();
        }

        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C015_ReadDeviceInfo();
            (HartDevice as UniversalDevice).C014_ReadPVSensorInfo();
        }

        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three fields and the units are read before anything is written, so one bad
                // entry aborts with the device unchanged.
                float LowerValue = TextParser.GetFloat(tbPVLowerValue.Text);
                // TextParser.GetFloat is expected to throw on bad text. The catch below then shows
                // the error and nothing is sent.
                float UpperValue = TextParser.GetFloat(tbPVUpperValue.Text);
                float DempferValue = TextParser.GetFloat(tbPVDempferValue.Text);
                // If no unit is selected, SelectedValue is null and ToString throws before the
                // first write, so the device stays unchanged.
                var units = Enums.GetValueFromDescription<Enums.UnitsCodes>(cbPVUnits.SelectedValue.ToString());
                (HartDevice as CommonDevice).C034_WritePVDempferValue(DempferValue);
                (HartDevice as CommonDevice).C035_WritePVRangeValue(LowerValue, UpperValue);
                (HartDevice as CommonDevice).C044_WritePVUnits(units);
                (HartDevice as UniversalDevice).C015_ReadDeviceInfo();
                (HartDevice as UniversalDevice).C014_ReadPVSensorInfo();
            }
            catch (Exception ex)
            {
                // After a successful write, device info and sensor info are read back so the shown
                // values match what the device now holds.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as CommonDevice).C037_SetPVLowerRange();
        }

        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as CommonDevice).C036_SetPVUpperRange();
        }

        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as CommonDevice).C040_SetFixedCurrentMode(0);
        }

        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // Convert.ToByte maps a null Tag to 0, which gives the same result as the disable
            // button. A non-numeric Tag throws, and nothing here catches that. Tags 1 to 4 and
            // values above 9 match no case and send nothing.
            switch (Convert.ToByte((sender as Button).Tag))
            {
                case 0:
                    (HartDevice as CommonDevice).C040_SetFixedCurrentMode(0);
                    break;
                // For tags 5 to 9 the value sent is (tag − 4) × 4. For example, tag 7 sends 12 and
                // tag 9 sends 20.
                case 5:
                    (HartDevice as CommonDevice).C040_SetFixedCurrentMode(4);
                    break;
                case 6:
                    (HartDevice as CommonDevice).C040_SetFixedCurrentMode(8);
                    break;
                case 7:
                    (HartDevice as CommonDevice).C040_SetFixedCurrentMode(12);
                    break;
                case 8:
                    (HartDevice as CommonDevice).C040_SetFixedCurrentMode(16);
                    break;
                case 9:
                    (HartDevice as CommonDevice).C040_SetFixedCurrentMode(20);
                    break;
            }
        }

        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any parsed float is sent unchanged. Only the parse itself is checked here.
                float SettedSource = TextParser.GetFloat(tbSettedSource.Text);
                (HartDevice as CommonDevice).C040_SetFixedCurrentMode(SettedSource);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // MessageBoxResult.No is the default answer, so pressing Enter in the prompt does not
            // start the restore.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                (HartDevice as ZENDAVO_TT106H).CS188_SaveRestoreFactory(false);
            }
        }

        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A value of -1 means nothing is selected. The throw is caught by this method's
                // own catch, so the user sees the message text and the error is logged.
                if (this.cbPollingAddr.SelectedIndex != -1)
                    (HartDevice as UniversalDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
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
                // Convert.ToUInt32 throws on text that is not a number and on values below 0 or
                // above uint.MaxValue. Both cases end in the catch.
                uint number = Convert.ToUInt32(tbAssemblyNum.Text);
                // This caps the value at 24 bits. 16777215 passes, and 16777216 is rejected. Below
                // the cap the cast to int cannot overflow.
                if (number >= 16777216)
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }
                (HartDevice as UniversalDevice).C019_WriteAssemblyNum((int)number);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The CS216–CS220 methods are called here with no argument to read. The write handler
        /// calls the same methods with a value.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as ZENDAVO_TT106H).CS216_ReadSetLowSaturationCurrentValue();
            (HartDevice as ZENDAVO_TT106H).CS217_ReadSetHightSaturationCurrentValue();
            (HartDevice as ZENDAVO_TT106H).CS218_ReadSetCurrentLevelError();
            (HartDevice as ZENDAVO_TT106H).CS219_ReadSetLowCurrentLevelValue();
            (HartDevice as ZENDAVO_TT106H).CS220_ReadSetHightCurrentLevelValue();
        }

        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All four currents are parsed before any command is sent, so one bad entry aborts
                // the whole write.
                float CurrentLowValue = TextParser.GetFloat(tbAlarmCurrentLowValue.Text);
                float CurrentHighValue = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                // The alarm level enum is resolved inside the first call's arguments, before that
                // call runs. An empty combo therefore throws before any command reaches the
                // device.
                float CurrentSaturationLowValue = TextParser.GetFloat(tbSaturaionCurrentLowValue.Text);
                float CurrentSaturationHighValue = TextParser.GetFloat(tbSaturationCurrentHighValue.Text);
                (HartDevice as ZENDAVO_TT106H).CS218_ReadSetCurrentLevelError(Enums.GetValueFromDescription<Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));
                (HartDevice as ZENDAVO_TT106H).CS220_ReadSetHightCurrentLevelValue(CurrentHighValue);
                (HartDevice as ZENDAVO_TT106H).CS219_ReadSetLowCurrentLevelValue(CurrentLowValue);
                (HartDevice as ZENDAVO_TT106H).CS216_ReadSetLowSaturationCurrentValue(CurrentSaturationLowValue);
                (HartDevice as ZENDAVO_TT106H).CS217_ReadSetHightSaturationCurrentValue(CurrentSaturationHighValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при ошибке");
            }
        }

        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibReadCurrent4Value_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C003_ReadCurrent4Value();
        }

        private void bCalibWriteUID_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ReadRawPV(int sensorNum)
        {
        }

        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
        }

        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that bubbles up from nested selectors such as
            // combo boxes and the DataGrid. Comparing OriginalSource keeps only real tab changes
            // of the outer tab control.
            if ((e.OriginalSource == tabControlGeneral) && (tabRevise.IsSelected))
            {
                // Opening the revise tab always rebinds both controls to the first sensor's data,
                // Revise[0].
                nudRevisePointCount.DataContext = (this.HartDevice as ZENDAVO_TT106H).Revise[0];
                nudRevisePointCount.UpdateLayout();
                dgRevisePoints.DataContext = (this.HartDevice as ZENDAVO_TT106H).Revise[0];
                dgRevisePoints.UpdateLayout();
            }
        }

        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C048_ReadAdditionalDeviceStatus();
        }

        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // As with the factory restore, No is the default answer, so the reset needs an
            // explicit Yes.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                (HartDevice as CommonDevice).C042_DeviceReset();
            }
        }

        private void bReadVariableMapping_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as CommonDevice).C050_ReadDynamicVariableAssignments();
        }

        private void bWriteVariableMapping_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is passed as the variable code; -1 means that slot has no selection,
            // and every slot must be chosen.
            int PV = cbPVMapping.SelectedIndex;
            int SV = cbSVMapping.SelectedIndex;
            int TV = cbTVMapping.SelectedIndex;
            int QV = cbQVMapping.SelectedIndex;
            // All four slots must be selected. If any one is missing, nothing is written and only
            // the error is shown and logged.
            if (PV != -1 && SV != -1 && TV != -1 && QV != -1)
                (HartDevice as CommonDevice).C051_WriteDynamicVariableAssignments(PV, SV, TV, QV);
            else
            {
                MessageBox.Show("Выберете соответствие переменной", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных соответствия переменной");
            }
        }

        /// <summary>
        /// All three calls are reads for sensor index 0. CS132 receives the sensor number, while
        /// CS134 and C014 take no argument.
        /// </summary>
        private void bReadSensor1Settings_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as ZENDAVO_TT106H).CS132_ReadSensorParams(0);
            (HartDevice as ZENDAVO_TT106H).CS134_ReadSetR0Correction();
            (HartDevice as ZENDAVO_TT106H).C014_ReadPVSensorInfo();
        }

        private void bReadSensor2Settings_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bWriteSensor1Settings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each unselected combo returns early with a short message. This path does not go
                // through the catch, so it is not logged.
                if (cbSensor1Type.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип ЧЭ");
                    return;
                }

                if (cbSensor1ConnectionSheme.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип подключения ЧЭ");
                    return;
                }

                if (cbSensor1CJType.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип компенсации ХС");
                    return;
                }

                float CJValue = TextParser.GetFloat(tbSensor1CJFixedValue.Text);
                // The combo indexes are passed as codes, so the order of the items in the XAML
                // defines the values sent.
                int type = (int)cbSensor1Type.SelectedIndex;
                int wire = (int)cbSensor1ConnectionSheme.SelectedIndex;
                int cold = (int)cbSensor1CJType.SelectedIndex;
                WriteSensorSettings(0, type, wire, cold, CJValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров сенсора 1");
            }
        }

        private void bWriteSensor2Settings_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Takes combo indexes and the cold-junction value and forwards them in a single CS133
        /// command.
        /// </summary>
        private void WriteSensorSettings(int sensorNum, int sensorType, int sensorConnection, int sensorCJType, float cjValue)
        {
            // For any sensor type code of 12 or more, the connection scheme is replaced with 0
            // before sending, whatever the user chose.
            if (sensorType >= 12)
                sensorConnection = 0;

            (HartDevice as ZENDAVO_TT106H).CS133_SetSensorParam(sensorType, sensorConnection, sensorCJType, cjValue);
        }

        private void bWriteSensor1R0Correction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A parse error is caught below. The range check happens in WriteR0Correction,
                // which reports its own error.
                float correction = TextParser.GetFloat(tbSensor1R0Correction.Text);
                WriteR0Correction(0, correction);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи коррекции R0 сенсора 1");
            }
        }

        private void bWriteSensor2R0Correction_Click(object sender, RoutedEventArgs e)
        {
        }

        private void WriteR0Correction(int sensorNum, float value)
        {
            // Accepts values from 0.9 to 1.1 inclusive, so 1.05 is sent and 1.2 is rejected. A
            // rejection only shows a message and does not throw, so the caller logs nothing.
            if (value < 0.9f || value > 1.1f)
            {
                MessageBox.Show("Значение должно быть в диапазоне от 0.9 до 1.1", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            (HartDevice as ZENDAVO_TT106H).CS134_ReadSetR0Correction(value);
        }

        private void cbReviseSensorType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo index selects the entry in Revise, so item 0 maps to Revise[0] and item 1
            // to Revise[1].
            int num = cbReviseSensorType.SelectedIndex;
            if (num == -1)
            {
                MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            // The null checks let this handler run when one of the controls is not yet assigned,
            // which can happen if the event fires while the XAML is still loading.
            if (nudRevisePointCount != null)
            {
                nudRevisePointCount.DataContext = (this.HartDevice as ZENDAVO_TT106H).Revise[num];
                nudRevisePointCount.UpdateLayout();
            }
            if (dgRevisePoints != null)
            {
                dgRevisePoints.DataContext = (this.HartDevice as ZENDAVO_TT106H).Revise[num];
                dgRevisePoints.UpdateLayout();
            }
        }

        private void bReadRevise_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as ZENDAVO_TT106H).CS138_ReadSetReviseCount();
        }

        private void bWriteRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            // Takes Revise[0], sorted by GetSorted. Each point is sent under its position in that
            // sorted list, and the point count is written only after all points have been sent.
            var sensorRevise = (HartDevice as ZENDAVO_TT106H).Revise[0].GetSorted();
            for (int idx = 0; idx < sensorRevise.Count; idx++)
            {
                (HartDevice as ZENDAVO_TT106H).CS139_ReadSetRevisePoint(idx, sensorRevise[idx].X,
                    sensorRevise[idx].Y);
            }
            (HartDevice as ZENDAVO_TT106H).CS138_ReadSetReviseCount((HartDevice as ZENDAVO_TT106H).Revise[0].Count);
        }

        private void bResetDefaultRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as ZENDAVO_TT106H).Revise[0].Count = 16;
            // Sets the X values of the first 16 points to fixed values from -200 to 850 in
            // ascending order. Y values stay as they are, and nothing is sent to the device until
            // the points are written.
            var globalReviseArray = new float[]
            {
                -200,
                -150,
                -100,
                -50,
                0,
                50,
                100,
                150,
                200,
                300,
                400,
                500,
                600,
                700,
                800,
                850
            };
            for (int idx = 0; idx < 16; idx++)
            {
                (HartDevice as ZENDAVO_TT106H).Revise[0].Points[idx].X = globalReviseArray[idx];
            }
        }

        private void bSetPointIdentification_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bSetDefaultTDD_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bReadPVSerial_Click(object sender, RoutedEventArgs e)
        {
            (HartDevice as UniversalDevice).C014_ReadPVSensorInfo();
        }

        private void bWritePVSerial_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // int.Parse throws on empty text, text that is not a number, and numbers outside
                // the int range. In each case the catch below shows and logs the error, and no
                // command is sent.
                int serialNum = int.Parse(tbPVSerial.Text);
                (HartDevice as CommonDevice).C049_WritePrimaryVariableTransducerSerialNumber(serialNum);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи серийного номера PV");
            }

        }
    }
}
