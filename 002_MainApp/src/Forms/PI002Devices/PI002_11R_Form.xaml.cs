/*
 * A WPF panel for a PI002_11R HID device in which every button turns into queued device commands:
 * handlers build requests with the device's HID00x methods and pass them to AddCommand, and
 * nothing is sent or read back synchronously here. Write handlers check every field against its
 * control's own limits before queuing anything. A failed check throws an Exception whose text
 * ShowError displays, so a bad value stops the whole batch. Archive reading is started and stopped
 * on the device, and the records are shown in the list view and chart when the BYArchive busy
 * indicator turns idle. The same records feed the CSV export and the report window. Most handlers
 * use null-conditional calls and do nothing while Device is unset, but the export, archive display
 * and report code read _device directly after their first check.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using HIDDevice;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using System.Globalization;
using MainApp.PI002Devices;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace MainApp.Forms.PI002Devices
{
    /// <summary>
    /// Interaction logic for PI002_11R_Form.xaml
    /// </summary>
    public partial class PI002_11R_Form : UserControl, IHidDevice
    {
        #region Параметры 

        /// <summary>
        /// объект класса HID устройства
        /// </summary>
        private PI002_11R _device;

        /// <summary>
        /// объект класса HID устройства
        /// </summary>
        public object Device { get => _device; set => _device = (PI002_11R)value; }

        /// <summary>
        /// объект блокировки
        /// </summary>
        private object _lock = new object();

        #endregion

        #region Инициализация

        /// <summary>
        /// Конструктор формы
        /// </summary>
        public PI002_11R_Form()
        {
            InitializeComponent();

            // The factory tab is both disabled and collapsed, so the handlers in the "Заводские
            // настройки" region cannot be reached from it unless other code re-enables the tab.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;

        }
        #endregion

        #region раздел "Общее"

        private void ReadSensorInfo_Click(object sender, RoutedEventArgs e)
        {
            // With a null _device the whole statement is skipped, including the HID003 argument,
            // because a null-conditional call does not evaluate its arguments; the reply is not
            // handled in this method.
            _device?.AddCommand(_device?.HID003_GetSensorInfo());
        }

        private void ReadNetworkInfo_Click(object sender, RoutedEventArgs e)
        {
            // Queues four READ requests for the radio variables in this fixed order; each request
            // is queued separately, so a failure of one is not known here.
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.RADIO868_FW, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.RADIO868_HW, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.RADIO868_UID, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.RADIO868_NETWORKKEY, PI002_11R.VariablesDirection.READ));
        }

        #endregion

        #region раздел "Диагностика"

        private void BReadStatusErrors_Click(object sender, RoutedEventArgs e)
        {
            // Only queues the error-status request; the self-test handler below relies on this
            // read to show its results.
            _device?.AddCommand(_device?.HID002_GetErrorStatus());
        }

        /// <summary>
        /// Each of these four one-line handlers queues a single READ of one measurement variable
        /// (current, minimum, maximum, average) and returns at once.
        /// </summary>
        private void BReadActualMeasureValue_Click(object sender, RoutedEventArgs e) => _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MEASURE_CURRENT, PI002_11R.VariablesDirection.READ));

        private void BReadMinMeasureValue_Click(object sender, RoutedEventArgs e) => _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MEASURE_MIN, PI002_11R.VariablesDirection.READ));
        
        private void BReadMaxMeasureValue_Click(object sender, RoutedEventArgs e) => _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MEASURE_MAX, PI002_11R.VariablesDirection.READ));
        
        private void BReadAvgMeasureValue_Click(object sender, RoutedEventArgs e) => _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MEASURE_AVG, PI002_11R.VariablesDirection.READ));

        #endregion

        #region раздел "Настройки"


        /// <summary>
        /// Shows a modal error box with the given text. Write handlers call it from their catch
        /// blocks, and the time handlers call it before returning early.
        /// </summary>
        void ShowError(string msg)
        {
            MessageBox.Show(msg, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        private void BReadPeriodsGeneral_Click(object sender, RoutedEventArgs e)
        {
            // Reads the same three period variables that BWritePeriodsGeneral_Click writes, in the
            // same order.
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MINS_ARCHIVE, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MINS_AVG, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MINS_RADIO, PI002_11R.VariablesDirection.READ));
        }

        private void BWritePeriodsGeneral_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Value, Minimum and Maximum are nullable TimeSpans, and a comparison with null is
                // false. An empty box therefore passes this check, and the later .Value.Value
                // throws InvalidOperationException, which the catch shows as an error.
                var tmp = periodMinsArchive.Value;
                if ((tmp < periodMinsArchive.Minimum) || (tmp > periodMinsArchive.Maximum))
                    throw new Exception(String.Format("Интервал записи в архив \r\nне соответсвует допустимому диапазону от {0} до {1}",periodMinsArchive.Minimum,periodMinsArchive.Maximum));

                tmp = periodMinsAvg.Value;
                if ((tmp < periodMinsAvg.Minimum) || (tmp > periodMinsAvg.Maximum))
                    throw new Exception(String.Format("Время усреднений показаний \r\nне соответсвует допустимому диапазону от {0} до {1}", periodMinsAvg.Minimum, periodMinsAvg.Maximum));

                tmp = periodMinsRadio.Value;
                if ((tmp < periodMinsRadio.Minimum) || (tmp > periodMinsRadio.Maximum))
                    throw new Exception(String.Format("Интервал передачи данных по радио каналу \r\nне соответсвует допустимому диапазону от {0} до {1}", periodMinsRadio.Minimum, periodMinsRadio.Maximum));


                // Writes happen only after all three checks pass. Each period is sent as whole
                // minutes in a UInt16, in the machine's byte order (little-endian on x86/x64).
                // Example: 1 h 30 min gives TotalMinutes 90, so the bytes are {0x5A, 0x00}. The
                // cast drops fractions, so 90.5 minutes is sent as 90.
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MINS_ARCHIVE, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes((UInt16)periodMinsArchive.Value.Value.TotalMinutes)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MINS_AVG, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes((UInt16)periodMinsAvg.Value.Value.TotalMinutes)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MINS_RADIO, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes((UInt16)periodMinsRadio.Value.Value.TotalMinutes)));
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }

        }

        private void BWriteParamsRadio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The key goes through its text form, so a negative, fractional or too large value
                // makes Convert.ToUInt32 throw a format or overflow exception, and a null Value
                // throws a null reference. The catch shows all of them as errors.
                UInt32 networkKey = Convert.ToUInt32(tbRadioNetworkKey.Value.ToString());

                // Value is a Double from the XAML. It is converted through ToString and back in
                // the same (current) culture. An empty box gives a null Value, which the catch
                // turns into an error message.
                float tmpfltMinHum = Convert.ToSingle(tbMinHumidity.Value.ToString(), CultureInfo.CurrentCulture);
                // Each limit is checked against its own control's MinValue and MaxValue, which are
                // converted without an explicit culture, unlike the value itself.
                if ((tmpfltMinHum < Convert.ToSingle(tbMinHumidity.MinValue)) || (tmpfltMinHum > Convert.ToSingle(tbMinHumidity.MaxValue)))
                    throw new Exception(String.Format("Минимальная аварийная влажность \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMinHumidity.MinValue, tbMinHumidity.MaxValue));

                float tmpfltMaxHum = Convert.ToSingle(tbMaxHumidity.Value.ToString(), CultureInfo.CurrentCulture);
                if ((tmpfltMaxHum < Convert.ToSingle(tbMaxHumidity.MinValue)) || (tmpfltMaxHum > Convert.ToSingle(tbMaxHumidity.MaxValue)))
                    throw new Exception(String.Format("Максимальная аварийная влажность \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMaxHumidity.MinValue, tbMaxHumidity.MaxValue));

                // The maximum must be strictly greater than the minimum: min 30 with max 30 is
                // rejected, min 30 with max 30.1 passes. The same rule follows for temperature,
                // pressure and dew point.
                if (tmpfltMaxHum <= tmpfltMinHum)
                    throw new Exception("Максимальная аварийная влажность должна быть больше и не равна минимальной");

                float tmpfltMinTemperature = Convert.ToSingle(tbMinTemperature.Value.ToString(), CultureInfo.CurrentCulture);
                if ((tmpfltMinTemperature < Convert.ToSingle(tbMinTemperature.MinValue)) || (tmpfltMinTemperature > Convert.ToSingle(tbMinTemperature.MaxValue)))
                    throw new Exception(String.Format("Минимальная аварийная температура \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMinTemperature.MinValue, tbMinTemperature.MaxValue));

                float tmpfltMaxTemperature = Convert.ToSingle(tbMaxTemperature.Value.ToString(), CultureInfo.CurrentCulture);
                if ((tmpfltMaxTemperature < Convert.ToSingle(tbMaxTemperature.MinValue)) || (tmpfltMaxTemperature > Convert.ToSingle(tbMaxTemperature.MaxValue)))
                    throw new Exception(String.Format("Максимальная аварийная температура \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMaxTemperature.MinValue, tbMaxTemperature.MaxValue));

                if (tmpfltMaxTemperature <= tmpfltMinTemperature)
                    throw new Exception("Максимальная аварийная температура должна быть больше и не равна минимальной");

                float tmpfltMinPressure = Convert.ToSingle(tbMinPressure.Value.ToString(), CultureInfo.CurrentCulture);
                if ((tmpfltMinPressure < Convert.ToSingle(tbMinPressure.MinValue)) || (tmpfltMinPressure > Convert.ToSingle(tbMinPressure.MaxValue)))
                    throw new Exception(String.Format("Минимальное аварийное давление \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMinPressure.MinValue, tbMinPressure.MaxValue));

                float tmpfltMaxPressure = Convert.ToSingle(tbMaxPressure.Value.ToString(), CultureInfo.CurrentCulture);
                if ((tmpfltMaxPressure < Convert.ToSingle(tbMaxPressure.MinValue)) || (tmpfltMaxPressure > Convert.ToSingle(tbMaxPressure.MaxValue)))
                    throw new Exception(String.Format("Максимальное аварийное давление \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMaxPressure.MinValue, tbMaxPressure.MaxValue));

                if (tmpfltMaxPressure <= tmpfltMinPressure)
                    throw new Exception("Максимальное аварийное давление должно быть больше и не равна минимальному");

                float tmpfltMinTemperatureDP = Convert.ToSingle(tbMinTemperatureDP.Value.ToString(), CultureInfo.CurrentCulture);
                if ((tmpfltMinTemperatureDP < Convert.ToSingle(tbMinTemperatureDP.MinValue)) || (tmpfltMinTemperatureDP > Convert.ToSingle(tbMinTemperatureDP.MaxValue)))
                    throw new Exception(String.Format("Минимальная аварийная температура точки росы\r\nне соответсвует допустимому диапазону от {0} до {1}", tbMinTemperatureDP.MinValue, tbMinTemperatureDP.MaxValue));

                float tmpfltMaxTemperatureDP = Convert.ToSingle(tbMaxTemperatureDP.Value.ToString(), CultureInfo.CurrentCulture);
                if ((tmpfltMaxTemperatureDP < Convert.ToSingle(tbMaxTemperatureDP.MinValue)) || (tmpfltMaxTemperatureDP > Convert.ToSingle(tbMaxTemperatureDP.MaxValue)))
                    throw new Exception(String.Format("Максимальная аварийная температура точки росы\r\nне соответсвует допустимому диапазону от {0} до {1}", tbMaxTemperatureDP.MinValue, tbMaxTemperatureDP.MaxValue));

                if (tmpfltMaxTemperatureDP <= tmpfltMinTemperatureDP)
                    throw new Exception("Максимальная аварийная температура точки росы должна быть больше и не равна минимальной");

                // Builds one flags byte in which each checked box sets one bit: humidity bit 0,
                // temperature bit 1, pressure bit 2, dew point bit 3, battery bit 4. An unchecked
                // or indeterminate box (IsChecked null) counts as 0. Example: only humidity and
                // pressure checked gives 0x01 | 0x04 = 0x05.
                Byte alarmSendBits = 0;
                alarmSendBits |= (Byte)(cbIsSendHumidity.IsChecked.GetValueOrDefault() ? 0x01 << 0 : 0x00);
                alarmSendBits |= (Byte)(cbIsSendTemperature.IsChecked.GetValueOrDefault() ? 0x01 << 1 : 0x00);
                alarmSendBits |= (Byte)(cbIsSendPressure.IsChecked.GetValueOrDefault() ? 0x01 << 2 : 0x00);
                alarmSendBits |= (Byte)(cbIsSendTemperatureDP.IsChecked.GetValueOrDefault() ? 0x01 << 3 : 0x00);
                alarmSendBits |= (Byte)(cbIsSendBattery.IsChecked.GetValueOrDefault() ? 0x01 << 4 : 0x00);


                // Ten writes are queued only after every check above has passed. The key is 4
                // bytes from the UInt32, each limit is a 4-byte IEEE 754 single in machine byte
                // order, and the flags are a single byte.
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.RADIO868_NETWORKKEY, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes(networkKey)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MIN_ALARM_HUMIDITY, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes(tmpfltMinHum)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MAX_ALARM_HUMIDITY, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes(tmpfltMaxHum)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MIN_ALARM_TEMPERATURE, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes(tmpfltMinTemperature)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MAX_ALARM_TEMPERATURE, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes(tmpfltMaxTemperature)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MIN_ALARM_PRESSURE, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes(tmpfltMinPressure)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MAX_ALARM_PRESSURE, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes(tmpfltMaxPressure)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MIN_ALARM_TEMPERATUREDP, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes(tmpfltMinTemperatureDP)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MAX_ALARM_TEMPERATUREDP, PI002_11R.VariablesDirection.WRITE, BitConverter.GetBytes(tmpfltMaxTemperatureDP)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.ALARM_SEND_BITS, PI002_11R.VariablesDirection.WRITE, new Byte[] { alarmSendBits }));

            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        private void BReadParamsRadio_Click(object sender, RoutedEventArgs e)
        {
            // Reads back the same ten variables in the same order as BWriteParamsRadio_Click
            // writes them.
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.RADIO868_NETWORKKEY, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MIN_ALARM_HUMIDITY, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MAX_ALARM_HUMIDITY, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MIN_ALARM_TEMPERATURE, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MAX_ALARM_TEMPERATURE, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MIN_ALARM_PRESSURE, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MAX_ALARM_PRESSURE, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MIN_ALARM_TEMPERATUREDP, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MAX_ALARM_TEMPERATUREDP, PI002_11R.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.ALARM_SEND_BITS, PI002_11R.VariablesDirection.READ));
        }


        /// <summary>
        /// Asks for confirmation before resetting the accumulated minimum, maximum and average. The
        /// Style replaces the Yes/No button captions, and the default result is No, so closing the
        /// box does nothing.
        /// </summary>
        private void ResetAvgValues()
        {
            MessageBox msg2 = new MessageBox();
            Style st = new Style();
            st.Setters.Add(new Setter(MessageBox.YesButtonContentProperty, "Да"));
            st.Setters.Add(new Setter(MessageBox.NoButtonContentProperty, "Нет"));

            if (MessageBox.Show("Вы уверены, что хотите сбросить минимальные, \r\nмаксимальные и средние накопленные показания ?",
                        "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, st) == MessageBoxResult.Yes)
            {
                // The three READ requests are queued after the reset command, so the values
                // fetched are the ones left after the reset.
                _device?.AddCommand(_device?.HID009_ResetMeasure());
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MEASURE_MIN, PI002_11R.VariablesDirection.READ));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MEASURE_MAX, PI002_11R.VariablesDirection.READ));
                _device?.AddCommand(_device?.HID005_Variable(PI002_11R.VariablesTable.MEASURE_AVG, PI002_11R.VariablesDirection.READ));
            }
        }

        /// <summary>
        /// This button and BResetAvgValues_Click share the same confirmation and command sequence.
        /// </summary>
        private void BResetAvgValues2_Click(object sender, RoutedEventArgs e)
        {
            ResetAvgValues();
        }

        private void BResetAvgValues_Click(object sender, RoutedEventArgs e)
        {
            ResetAvgValues();
        }

        private void BSyncTimeWithPC_Click(object sender, RoutedEventArgs e)
        {
            // Rejects a PC clock set before 2019 and quotes the picker's Minimum in the message.
            // Otherwise it sends the local time (DateTime.Now), not UTC.
            if (DateTime.Now.Year < 2019)
            {
                ShowError($"Установленное время на ПК меньше допустимой настройки прибора {DeviceDateTime.Minimum}");
                return;
            }

            _device?.AddCommand(_device?.HID007_WriteTime(DateTime.Now));
        }
        private void BSetTime_Click(object sender, RoutedEventArgs e)
        {
            // An empty picker gives DateTime's default, which the year check below rejects.
            DateTime time=DeviceDateTime.Value.GetValueOrDefault();
            if (time.Year < 2019)
            {
                ShowError($"Выбранное время меньше допустимой настройки прибора {DeviceDateTime.Minimum}");
                return;
            }

            _device?.AddCommand(_device?.HID007_WriteTime(time));
        }

        private void BReadTime_Click(object sender, RoutedEventArgs e)
        {
            // Only queues the read; nothing here updates DeviceDateTime.
            _device?.AddCommand(_device?.HID006_ReadTime());
        }

        private void BWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            // The password text is ASCII-encoded, so each non-ASCII character becomes '?'. Only
            // the CRC32 of those bytes, cast to int, is sent, never the text itself. An empty box
            // still sends the checksum of zero bytes.
            byte[] strBytes = Encoding.ASCII.GetBytes(tbDeviceAccessPassword.Text);
            _device?.AddCommand(_device?.HID004_WriteAccessPassword((int)Crc32.Get(strBytes, 0, strBytes.Length)));
        }

        private void BWriteFactoryNumber_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BWriteFactoryPassword_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Reboot needs a Yes in a box whose default is No; the message warns that accumulated
        /// min/max/average readings are reset by it.
        /// </summary>
        private void BRebootDevice_Click(object sender, RoutedEventArgs e)
        {
            MessageBox msg2 = new MessageBox();
            Style st = new Style();
            st.Setters.Add(new Setter(MessageBox.YesButtonContentProperty, "Да"));
            st.Setters.Add(new Setter(MessageBox.NoButtonContentProperty, "Нет"));

            if (MessageBox.Show("Вы уверены, что хотите перезагрузить устройство ?\r\nПосле выполнения данной команды будут сброшены минимальные, максимальные и средние накопленные показания.",
                        "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, st) == MessageBoxResult.Yes)
            {
                _device?.AddCommand(_device?.HID010_ResetDevice());
            }
        }

        private void BSelfTest_Click(object sender, RoutedEventArgs e)
        {
            MessageBox msg = new MessageBox();
            // The information box is modal and offers only OK, so the self-test command is queued
            // after the user closes it and cannot be cancelled from here.
            MessageBox.Show("Результатом самотестирования является обновления статусов ошибок устройства.\r\nСчитать которые можно во вкладке \"Дополнительные сведения\".",
                        "Внимание", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
            _device?.AddCommand(_device?.HID011_SelfTest());
        }

        /// <summary>
        /// Factory reset uses the same Yes/No confirmation; the message tells the user the
        /// application must be restarted afterwards.
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            MessageBox msg2 = new MessageBox();
            Style st = new Style();
            st.Setters.Add(new Setter(MessageBox.YesButtonContentProperty, "Да"));
            st.Setters.Add(new Setter(MessageBox.NoButtonContentProperty, "Нет"));

            if (MessageBox.Show("Вы уверены, что хотите сбросить настройки на заводские установки ?\r\nПосле выполнения данной команды, необходимо перезагрузить приложение.",
                        "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, st) == MessageBoxResult.Yes)
            {
                _device?.AddCommand(_device?.HID012_ResetToFactory());
            }
        }

        private void BWriteSettigsAsFactory_Click(object sender, RoutedEventArgs e)
        {
           

        }

        #endregion

        #region раздел "Архив"

        private void BReadAllArchive_Click(object sender, RoutedEventArgs e)
        {
            // The chart is cleared before the device starts reading, and the results are displayed
            // later by BYArchive_IsBusyChanged. The argument is true when the auto-find-end box is
            // unchecked.
            PI002Chart.Clear();
            _device?.StartReadingArchive(!IsArchiveAutoFindEndData.IsChecked.Value);
      
        }

        private void BExportArchiveData_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Файл .CSV (*.csv)|*.csv";
            // The default file name embeds the device serial number; this line reads _device
            // without a null check.
            dlg.FileName = string.Format("Архив показаний ПИ-002_11 Зав.№{0}.csv", _device.SerialNumber);
            if (dlg.ShowDialog() == true)
            {
                DataTable dt = new DataTable();

                // Table columns come from the list view headers in their current order, but each
                // row is filled positionally as time, serial, humidity, temperature, dew point,
                // pressure. The GridView columns must stay in that order, or values land under the
                // wrong headers.
                foreach (GridViewColumn s in ((GridView)lvArchiveData.View).Columns)
                    dt.Columns.Add(s.Header.ToString());
                // Every item must be an ArchiveRecord for these casts. The numbers use "N2", two
                // decimals with current-culture separators, so 21.456 becomes "21.46" or "21,46",
                // and the time uses a fixed day-first pattern.
                foreach (var it in lvArchiveData.Items)
                    dt.Rows.Add(((ArchiveRecord)it).Time.ToString("dd.MM.yyyy HH:mm:ss"),
                        ((ArchiveRecord)it).SerialNumber.ToString(),
                        ((ArchiveRecord)it).Humidity.ToString("N2"),
                        ((ArchiveRecord)it).Temperature.ToString("N2"),
                        ((ArchiveRecord)it).TemperatureDP.ToString("N2"),
                        ((ArchiveRecord)it).Pressure.ToString("N2")
                    );

                // Only the file write is inside the try; building the table above is not covered
                // by it.
                try
                {
                    SaveArchiveToCSV(dlg.FileName, dt);
                }
                catch (Exception ex)
                {
                    ShowError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes a semicolon-separated file in Windows-1251 and overwrites any existing file
        /// because append is false. The header comes from the column names, and no separator
        /// follows the last field of a line. Values are written as-is with no quoting, DBNull cells
        /// become empty fields, and each line ends with the writer's NewLine.
        /// </summary>
        private void SaveArchiveToCSV(string filePath, DataTable table)
        {
            var sw = new StreamWriter(filePath, false, Encoding.GetEncoding("Windows-1251"));
            int icolcount = table.Columns.Count;
            for (int i = 0; i < icolcount; i++)
            {
                sw.Write(table.Columns[i]);
                if (i < icolcount - 1)
                    sw.Write(";");
            }
            sw.Write(sw.NewLine);
            foreach (DataRow drow in table.Rows)
            {
                for (int i = 0; i < icolcount; i++)
                {
                    if (!Convert.IsDBNull(drow[i]))
                        sw.Write(drow[i].ToString());
                    if (i < icolcount - 1)
                        sw.Write(";");
                }
                sw.Write(sw.NewLine);
            }
            sw.Close();
        }

        private void BCancelReadingArchive_Click(object sender, RoutedEventArgs e)
        {
            // Asks the device to stop reading; records already read stay in ArchiveRecords.
            _device?.StopReadingArchive();
        }

        private void BClearArchiveData_Click(object sender, RoutedEventArgs e)
        {
            // Clears the device's own list, which is the same object bound as ItemsSource, so
            // Refresh shows an empty view, and clears the chart too.
            _device?.ArchiveRecords.Clear();
            lvArchiveData.Items.Refresh();
            PI002Chart.Clear();
        }

        /// <summary>
        /// Runs on every IsBusy change but acts only when the indicator turns idle, which is when
        /// archive reading is taken as finished.
        /// </summary>
        private void BYArchive_IsBusyChanged(object sender, EventArgs e)
        {
            if (!BYArchive.IsBusy)
            {
                // Binds the view to the device's list itself rather than a copy, which is why the
                // clear and refresh in BClearArchiveData_Click empty the view.
                lvArchiveData.ItemsSource = _device.ArchiveRecords;
                lvArchiveData.Items.Refresh();
                PI002Chart.SetTitle($"Архивные показания ПИ-002/11М R868 зав.№ {_device.SerialNumber}");

                // Each series is keyed by a Y-axis name with a fixed range, for example
                // temperature -30 to 70 °C and pressure 70 to 130 kPa. AddDataPoint below uses
                // those keys, so they must match exactly.
                PI002Chart.AddSeries("Температура [°C]", "Температура", "YTemperature", OxyColors.Red, -30, 70);
                PI002Chart.AddSeries("Относительная влажность воздуха [%]", "Влажность", "YHumidity", OxyColors.Blue, 0, 100);
                PI002Chart.AddSeries("Точка росы [°C]", "Точка росы", "YTemperatureDP",OxyColors.Brown,-60,70);
				PI002Chart.AddSeries("Атмосферное давление [кПа]", "Давление", "YPressure", OxyColors.Green, 70, 130);

                // Adds one point per record to each of the four series, all at that record's Time.
                for (int i = 0; i < _device.ArchiveRecords.Count; i++)
                {
					PI002Chart.AddDataPoint("YPressure", ((ArchiveRecord)_device.ArchiveRecords[i]).Pressure, ((ArchiveRecord)_device.ArchiveRecords[i]).Time);
                    PI002Chart.AddDataPoint("YTemperatureDP", ((ArchiveRecord)_device.ArchiveRecords[i]).TemperatureDP, ((ArchiveRecord)_device.ArchiveRecords[i]).Time);
                    PI002Chart.AddDataPoint("YTemperature", ((ArchiveRecord)_device.ArchiveRecords[i]).Temperature, ((ArchiveRecord)_device.ArchiveRecords[i]).Time);
                    PI002Chart.AddDataPoint("YHumidity", ((ArchiveRecord)_device.ArchiveRecords[i]).Humidity, ((ArchiveRecord)_device.ArchiveRecords[i]).Time);
                }
                // The X range is set from the first record's time to the last record's time by
                // position. With zero or one record the chart is only redrawn.
                if (_device.ArchiveRecords.Count >= 2)
                {
                    PI002Chart.SetDateRange(((ArchiveRecord)_device.ArchiveRecords[0]).Time, ((ArchiveRecord)_device.ArchiveRecords[_device.ArchiveRecords.Count - 1]).Time);
                }
                else
                {
                    PI002Chart.UpdateChart();
                }
                Log.Add(Log.LOG_LEVEL_e.INFO, $"Считывание архива завершено, доступно записей {_device.ArchiveRecords.Count}");
            }
        }
        private void BCreateReport_Click(object sender, RoutedEventArgs e)
        {

            // A report is allowed only when the device exists and holds at least one archive
            // record. The report window is modal and owned by the main window.
            if ((_device?.ArchiveRecords == null) || (_device?.ArchiveRecords.Count == 0))
            {
                ShowError("Сначала необходимо считать архив измерений");
                return;
            }
            PI002_Report report = new PI002_Report(_device.ArchiveRecords, PI002_11R.ClassDeviceName, _device.SerialNumber)
            {
                Owner = Application.Current.MainWindow
            };
            report.ShowDialog();

        }

        #endregion

        #region Заводские настройки
        private void BWritePeriodMeasure_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BSetFixedSensor_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

    }
}
