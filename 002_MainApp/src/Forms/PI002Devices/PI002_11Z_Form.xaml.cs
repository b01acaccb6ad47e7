/*
 * A WPF control that drives one PI002_11Z device. Each button handler checks the user's input,
 * builds one or more commands through the device's HID0xx methods, and queues them with
 * AddCommand. Device variables are read or written through HID005_Variable, using a VariablesTable
 * entry and a direction; writes carry the value as a byte array. Every command call goes through
 * ?. on _device, so until Device is assigned those buttons do nothing. Archive reading is started
 * and stopped on the device. When the BYArchive busy flag turns off, the device's ArchiveRecords
 * fill the chart and the list view, and CSV export and the report dialog work from them.
 */
using HIDDevice;
using HIDDevice.Params;
using MainApp.PI002Devices;
using Microsoft.Win32;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit;
using static MainApp.PI002Devices.PI002_11Z;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace MainApp.Forms.PI002Devices
{
    /// <summary>
    /// Логика взаимодействия для PI002_11Z_Form.xaml
    /// </summary>
    public partial class PI002_11Z_Form : UserControl, IHidDevice
    {
        /// <summary>
        /// The device whose commands this form queues. It stays null until Device is set, and the
        /// command handlers reach it only through ?., so clicks before then are ignored.
        /// </summary>
        private PI002_11Z _device;
        private object _lock = new object();
        /// <summary>
        /// Exposes the device as object for IHidDevice. The setter casts, so assigning anything
        /// other than a PI002_11Z or null throws InvalidCastException.
        /// </summary>
        public object Device
        {
            get { return _device; }
            set { _device = (PI002_11Z)value; }
        }

        /* ctor */
        public PI002_11Z_Form()
        {
            InitializeComponent();

            // The factory tab is both disabled and collapsed, so its controls can neither be seen
            // nor reached with the keyboard.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

        private void ReadSensorInfo_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID003_GetSensorInfo());
        }

        private void ReadNetworkInfo_Click(object sender, RoutedEventArgs e)
        {
            // Five separate variable reads are queued, one per radio value, in this order:
            // RADIO_FW, RADIO_EUI64, RADIO_CH, RADIO_PID, RADIO_SSINK.
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.RADIO_FW, VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.RADIO_EUI64, VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.RADIO_CH, VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.RADIO_PID, VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.RADIO_SSINK, VariablesDirection.READ));
        }

        private void BReadStatusErrors_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID002_GetErrorStatus());
        }

        private void BReadActualMeasureValue_Click(object sender, RoutedEventArgs e)
        {
            // This handler and the next three each queue one READ of a single measure variable:
            // current, minimum, maximum and average.
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MEASURE_CURRENT, PI002_11Z.VariablesDirection.READ));
        }

        private void BReadMinMeasureValue_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MEASURE_MIN, PI002_11Z.VariablesDirection.READ));
        }

        private void BReadMaxMeasureValue_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MEASURE_MAX, PI002_11Z.VariablesDirection.READ));
        }

        private void BReadAvgMeasureValue_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MEASURE_AVG, PI002_11Z.VariablesDirection.READ));
        }

        /* helpers */
        private void ShowError(string msg)
        {
            // Shows a modal dialog with only an OK button. The validating handlers below pass
            // their exception message here unchanged, so that message is the text the user reads.
            MessageBox.Show(msg, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void BReadPeriodsGeneral_Click(object sender, RoutedEventArgs e)
        {
            // Reads the same three period variables that BWritePeriodsGeneral_Click writes, in the
            // same order.
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MINS_ARCHIVE, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MINS_AVG, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MINS_RADIO, PI002_11Z.VariablesDirection.READ));
        }

        private void BWritePeriodsGeneral_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Comparisons on TimeSpan? are lifted, so a null value makes both range tests
                // false and passes the check. The later .Value then throws
                // InvalidOperationException, which the catch below shows as an error.
                TimeSpan? dt1 = periodMinsArchive.Value,
                    dt2 = periodMinsAvg.Value,
                    dt3 = periodMinsRadio.Value;
                // Any out-of-range value throws before a command is queued, so the three period
                // writes are queued together or not at all.
                if (dt1 < periodMinsArchive.Minimum || dt1 > periodMinsArchive.Maximum)
                {
                    throw new Exception(String.Format("Интервал записи в архив \r\nне соответсвует допустимому диапазону от {0} до {1}", periodMinsArchive.Minimum, periodMinsArchive.Maximum));
                }
                if (dt2 < periodMinsAvg.Minimum || dt2 > periodMinsAvg.Maximum)
                {
                    throw new Exception(String.Format("Время усреднений показаний \r\nне соответсвует допустимому диапазону от {0} до {1}", periodMinsAvg.Minimum, periodMinsAvg.Maximum));
                }
                if (dt3 < periodMinsRadio.Minimum || dt3 > periodMinsRadio.Maximum)
                {
                    throw new Exception(String.Format("Интервал передачи данных по радио каналу \r\nне соответсвует допустимому диапазону от {0} до {1}", periodMinsRadio.Minimum, periodMinsRadio.Maximum));
                }
                // Each period goes out as whole minutes in a two-byte unsigned value, in the
                // host's byte order, with fractions of a minute dropped. For example, a span of 1
                // h 30 min 40 s has TotalMinutes 90.67, which casts to 90 and gives the bytes {90,
                // 0} on a little-endian PC.
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MINS_ARCHIVE, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes((UInt16)dt1.Value.TotalMinutes)));
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MINS_AVG, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes((UInt16)dt2.Value.TotalMinutes)));
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MINS_RADIO, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes((UInt16)dt3.Value.TotalMinutes)));
            }
            catch (Exception ex)
            {
                // Only the message reaches the user; any exception raised above ends the handler
                // before the remaining commands are queued.
                ShowError(ex.Message);
            }
        }

        private void BWriteParamsRadio_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                // The reconnect count comes from an integer up-down and the interval from a
                // time-span picker. Each is checked against its own Minimum and Maximum, like the
                // periods above.
                Int32? nor = udNumOfReconnects.Value;
                TimeSpan? nre = periodMinsRadioReconnect.Value;
                if (nor < udNumOfReconnects.Minimum || nor > udNumOfReconnects.Maximum)
                {
                    throw new Exception(String.Format("Кол-во переподключений \r\nне соответсвует допустимому диапазону от {0} до {1}", udNumOfReconnects.Minimum, udNumOfReconnects.Maximum));
                }
                if (nre < periodMinsRadioReconnect.Minimum || nre > periodMinsRadioReconnect.Maximum)
                {
                    throw new Exception(String.Format("Интервал между попытками подключений \r\nне соответсвует допустимому диапазону от {0} до {1}", periodMinsRadioReconnect.Minimum, periodMinsRadioReconnect.Maximum));
                }
                /* валидация - влажность */
                float hmin = Convert.ToSingle(tbMinHumidity.Value.ToString(), CultureInfo.CurrentCulture);
                // The text box value is reparsed in the culture it was written in, and MinValue and
                // MaxValue are the boxed Single limits from the XAML. For example, humidity must
                // lie between 0 and 100.
                if (hmin < Convert.ToSingle(tbMinHumidity.MinValue) || hmin > Convert.ToSingle(tbMinHumidity.MaxValue))
                {
                    throw new Exception(String.Format("Минимальная аварийная влажность \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMinHumidity.MinValue, tbMinHumidity.MaxValue));
                }
                float hmax = Convert.ToSingle(tbMaxHumidity.Value.ToString(), CultureInfo.CurrentCulture);
                if (hmax < Convert.ToSingle(tbMaxHumidity.MinValue) || hmax > Convert.ToSingle(tbMaxHumidity.MaxValue))
                {
                    throw new Exception(String.Format("Максимальная аварийная влажность \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMaxHumidity.MinValue, tbMaxHumidity.MaxValue));
                }
                // Besides each bound lying in its own range, the pair must be strictly ordered. A
                // minimum of 30 with a maximum of 30 is rejected, while 30 with 30.1 passes. The
                // temperature, pressure and dew-point pairs below follow the same rule.
                if (hmax <= hmin)
                {
                    throw new Exception("Максимальная аварийная влажность должна быть больше и не равна минимальной");
                }
                /* валидация - температура */
                float tmin = Convert.ToSingle(tbMinTemperature.Value.ToString(), CultureInfo.CurrentCulture);
                if (tmin < Convert.ToSingle(tbMinTemperature.MinValue) || tmin > Convert.ToSingle(tbMinTemperature.MaxValue))
                {
                    throw new Exception(String.Format("Минимальная аварийная температура \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMinTemperature.MinValue, tbMinTemperature.MaxValue));
                }
                float tmax = Convert.ToSingle(tbMaxTemperature.Value.ToString(), CultureInfo.CurrentCulture);
                if (tmax < Convert.ToSingle(tbMaxTemperature.MinValue) || tmax > Convert.ToSingle(tbMaxTemperature.MaxValue))
                {
                    throw new Exception(String.Format("Максимальная аварийная температура \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMaxTemperature.MinValue, tbMaxTemperature.MaxValue));
                }
                if (tmax <= tmin)
                {
                    throw new Exception("Максимальная аварийная температура должна быть больше и не равна минимальной");
                }
                /* валидация - давление */
                float pmin = Convert.ToSingle(tbMinPressure.Value.ToString(), CultureInfo.CurrentCulture);
                if (pmin < Convert.ToSingle(tbMinPressure.MinValue) || pmin > Convert.ToSingle(tbMinPressure.MaxValue))
                {
                    throw new Exception(String.Format("Минимальное аварийное давление \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMinPressure.MinValue, tbMinPressure.MaxValue));
                }
                float pmax = Convert.ToSingle(tbMaxPressure.Value.ToString(), CultureInfo.CurrentCulture);
                if (pmax < Convert.ToSingle(tbMaxPressure.MinValue) || pmax > Convert.ToSingle(tbMaxPressure.MaxValue))
                {
                    throw new Exception(String.Format("Максимальное аварийное давление \r\nне соответсвует допустимому диапазону от {0} до {1}", tbMaxPressure.MinValue, tbMaxPressure.MaxValue));
                }
                if (pmax <= pmin)
                {
                    throw new Exception("Максимальное аварийное давление должно быть больше и не равна минимальному");
                }                
                /* валидация - температура точки росы */
                float tdpmin = Convert.ToSingle(tbMinTemperatureDP.Value.ToString(), CultureInfo.CurrentCulture);
                if (tdpmin < Convert.ToSingle(tbMinTemperatureDP.MinValue) || tdpmin > Convert.ToSingle(tbMinTemperatureDP.MaxValue))
                {
                    throw new Exception(String.Format("Минимальная аварийная температура точки росы\r\nне соответсвует допустимому диапазону от {0} до {1}", tbMinTemperatureDP.MinValue, tbMinTemperatureDP.MaxValue));
                }
                float tdpmax = Convert.ToSingle(tbMaxTemperatureDP.Value.ToString(), CultureInfo.CurrentCulture);
                if (tdpmax < Convert.ToSingle(tbMaxTemperatureDP.MinValue) || tdpmax > Convert.ToSingle(tbMaxTemperatureDP.MaxValue))
                {
                    throw new Exception(String.Format("Максимальная аварийная температура точки росы\r\nне соответсвует допустимому диапазону от {0} до {1}", tbMaxTemperatureDP.MinValue, tbMaxTemperatureDP.MaxValue));
                }
                if (tdpmax <= tdpmin)
                {
                    throw new Exception("Максимальная аварийная температура точки росы должна быть больше и не равна минимальной");
                }
                /* валидация - параметры для отправки в радиоканал */
                Byte alarmSendBits = 0;
                // Builds a one-byte mask of which values are sent over the radio: humidity 1,
                // temperature 2, pressure 4, dew point 8 and battery 16. With humidity and
                // pressure checked, the mask is 1 | 4 = 5. A box whose IsChecked is false or null
                // adds 0.
                alarmSendBits |= (Byte)(cbIsSendHumidity.IsChecked == true ? 1 : 0);
                alarmSendBits |= (Byte)(cbIsSendTemperature.IsChecked == true ? 2 : 0);
                alarmSendBits |= (Byte)(cbIsSendPressure.IsChecked == true ? 4 : 0);
                alarmSendBits |= (Byte)(cbIsSendTemperatureDP.IsChecked == true ? 8 : 0);
                alarmSendBits |= (Byte)(cbIsSendBattery.IsChecked == true ? 16 : 0);
                /* сохранить */
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.NUMBER_OF_RECONNECTS, PI002_11Z.VariablesDirection.WRITE, new Byte[1] { (Byte)nor }));
                // Only after every check passes are the eleven writes queued, as one batch in a
                // fixed order: count, interval, four min/max pairs, then the mask. The interval is
                // sent as one byte of whole minutes, so 15 min gives {15}; the count before it is
                // likewise one byte taken from the low 8 bits of the Int32.
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MINS_OF_RECONNECTS, PI002_11Z.VariablesDirection.WRITE, new Byte[1] { (Byte)nre.Value.TotalMinutes }));
                /* влажность */
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MIN_ALARM_HUMIDITY, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes(hmin)));
                // Each threshold goes out as the 4-byte IEEE single from BitConverter, in host
                // byte order. The same holds for the temperature, pressure and dew-point pairs
                // below.
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MAX_ALARM_HUMIDITY, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes(hmax)));
                /* температура */
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MIN_ALARM_TEMPERATURE, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes(tmin)));
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MAX_ALARM_TEMPERATURE, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes(tmax)));
                /* давление */
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MIN_ALARM_PRESSURE, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes(pmin)));
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MAX_ALARM_PRESSURE, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes(pmax)));
                /* температура точки росы */
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MIN_ALARM_TEMPERATUREDP, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes(tdpmin)));
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MAX_ALARM_TEMPERATUREDP, PI002_11Z.VariablesDirection.WRITE, BitConverter.GetBytes(tdpmax)));
                /* параметры для отправки в радиоканал */
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.ALARM_SEND_BITS, PI002_11Z.VariablesDirection.WRITE, new Byte[1]{alarmSendBits}));

            }
            catch(Exception ex)
            {
                // Any validation failure above lands here before anything was queued, so the
                // device receives either the full set of settings or none of them.
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Reads back the same eleven variables that BWriteParamsRadio_Click writes, in the same
        /// order.
        /// </summary>
        private void BReadParamsRadio_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.NUMBER_OF_RECONNECTS, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MINS_OF_RECONNECTS, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MIN_ALARM_HUMIDITY, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MAX_ALARM_HUMIDITY, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MIN_ALARM_TEMPERATURE, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MAX_ALARM_TEMPERATURE, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MIN_ALARM_PRESSURE, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MAX_ALARM_PRESSURE, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MIN_ALARM_TEMPERATUREDP, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MAX_ALARM_TEMPERATUREDP, PI002_11Z.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(VariablesTable.ALARM_SEND_BITS, PI002_11Z.VariablesDirection.READ));
        }

        /// <summary>
        /// Asks for confirmation with Да/Нет buttons and No as the default. Only after Yes does it
        /// queue the reset, followed by reads of the minimum, maximum and average, so the form
        /// fetches those values again after the reset.
        /// </summary>
        private void ResetAvgValues()
        {
            MessageBox MsgeditMsg = new MessageBox();

            Style style_message = new Style();
            // The style relabels the toolkit dialog's Yes and No buttons, and it is passed to Show
            // as the last argument.
            style_message.Setters.Add(new Setter(MessageBox.YesButtonContentProperty, "Да"));
            style_message.Setters.Add(new Setter(MessageBox.NoButtonContentProperty, "Нет"));

            MessageBoxResult result = MessageBox.Show("Вы уверены, что хотите сбросить минимальные, \r\nмаксимальные и средние накопленные показания ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, style_message);
            if (result == MessageBoxResult.Yes)
            {
                _device?.AddCommand(_device?.HID009_ResetMeasure());
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MEASURE_MIN, PI002_11Z.VariablesDirection.READ));
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MEASURE_MAX, PI002_11Z.VariablesDirection.READ));
                
                _device?.AddCommand(_device?.HID005_Variable(VariablesTable.MEASURE_AVG, PI002_11Z.VariablesDirection.READ));
            }
        }

        private void BResetAvgValues2_Click(object sender, RoutedEventArgs e)
        {
            // This button and BResetAvgValues_Click share the same confirmation and reset path.
            ResetAvgValues();
        }

        private void BResetAvgValues_Click(object sender, RoutedEventArgs e)
        {
            ResetAvgValues();
        }
        private void BSyncTimeWithPC_Click(object sender, RoutedEventArgs e)
        {
            // The year floor is tested against the PC clock before anything is written. The
            // message quotes the picker's Minimum, which is not itself compared here.
            if (DateTime.Now.Year < 2019)
            {
                ShowError(String.Format("Установленное время на ПК меньше допустимой настройки прибора {0}", DeviceDateTime.Minimum));
            }
            else
            {
                // The local PC time as read at the moment of the click is what gets written.
                _device?.AddCommand(_device?.HID007_WriteTime(DateTime.Now));
            }
        }

        private void BSetTime_Click(object sender, RoutedEventArgs e)
        {
            // The picked time is checked against the same 2019 floor as the PC time.
            // An empty picker gives DateTime's default, which the year check below rejects.
            DateTime dt = DeviceDateTime.Value.GetValueOrDefault();
            if (dt.Year < 2019)
            {
                ShowError(String.Format("Выбранное время меньше допустимой настройки прибора {0}", DeviceDateTime.Minimum));
            }
            else
            {
                _device?.AddCommand(_device?.HID007_WriteTime(dt));
            }
        }

        private void BReadTime_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID006_ReadTime());
        }

        private void BWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            // The password text becomes ASCII bytes, with any non-ASCII character turned into '?'.
            // Only the Crc32.Get value over those bytes, cast to Int32, is queued for the device;
            // the text itself is not sent.
            Byte[] bpass = Encoding.ASCII.GetBytes(tbDeviceAccessPassword.Text);
            _device?.AddCommand(_device?.HID004_WriteAccessPassword((Int32)Crc32.Get(bpass, 0, bpass.Length)));
        }

        private void BWriteFactoryNumber_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BWriteFactoryPassword_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BRebootDevice_Click(object sender, RoutedEventArgs e)
        {
            MessageBox MsgeditMsg = new MessageBox();

            Style style_message = new Style();
            style_message.Setters.Add(new Setter(MessageBox.YesButtonContentProperty, "Да"));
            style_message.Setters.Add(new Setter(MessageBox.NoButtonContentProperty, "Нет"));

            // The reboot is confirmed the same way as the reset, with No as the default. The
            // prompt warns that the accumulated minimum, maximum and average values are lost.
            MessageBoxResult result = MessageBox.Show("Вы уверены, что хотите перезагрузить устройство ?\r\nПосле выполнения данной команды будут сброшены минимальные, максимальные и средние накопленные показания.", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, style_message);
            if (result == MessageBoxResult.Yes)
            {
                _device?.AddCommand(_device?.HID010_ResetDevice());
            }

        }

        private void BSelfTest_Click(object sender, RoutedEventArgs e)
        {
            MessageBox MsgeditMsg = new MessageBox();
            // The notice offers only OK, so the self-test is queued once it closes, however it is
            // closed. Its outcome shows up as error statuses, which BReadStatusErrors_Click reads.
            MessageBoxResult result = MessageBox.Show("Результатом самотестирования является обновления статусов ошибок устройства.\r\nСчитать которые можно во вкладке \"Дополнительные сведения\".", "Внимание", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
            _device?.AddCommand(_device?.HID011_SelfTest());
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            MessageBox MsgeditMsg = new MessageBox();

            Style style_message = new Style();
            style_message.Setters.Add(new Setter(MessageBox.YesButtonContentProperty, "Да"));
            style_message.Setters.Add(new Setter(MessageBox.NoButtonContentProperty, "Нет"));

            // Confirmed like the reboot, with No as the default. The prompt tells the user that
            // the application has to be restarted afterwards.
            MessageBoxResult result = MessageBox.Show("Вы уверены, что хотите сбросить настройки на заводские установки ?\r\nПосле выполнения данной команды, необходимо перезагрузить приложение.", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, style_message);
            if (result == MessageBoxResult.Yes)
            {
                _device?.AddCommand(_device?.HID012_ResetToFactory());
            }
        }

        private void BWriteSettigsAsFactory_Click(object sender, RoutedEventArgs e)
        {

        }



        /// <summary>
        /// Обработчик кнопки "Считать всё" архив
        /// </summary>
        private void BReadAllArchive_Click(object sender, RoutedEventArgs e)
        {            
            // The completion handler adds all four series and every point again each time it runs,
            // so the chart is emptied before a new read starts.
            PI002Chart.Clear();
            _device?.StartReadingArchive(false);
        }

        /// <summary>
        /// Обработчик кнопки "Экспорт в csv"
        /// </summary>
        private void BExportArchiveData_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Файл .CSV (*.csv)|*.csv";
            // The suggested file name includes the device's serial number, and the filter limits
            // the dialog to .csv files.
            saveFileDialog.FileName = $"Архив показаний ПИ-002_11 Зав.№{_device.SerialNumber}.csv";

            if (saveFileDialog.ShowDialog() == true)
            {
                // A DataTable is built from what the list view shows: one text column per GridView
                // header, in display order.
                DataTable tbl = new DataTable();
                /* constr table */
                foreach (var c in ((GridView)lvArchiveData.View).Columns)
                {
                    tbl.Columns.Add(c.Header.ToString());
                }
                /* fill data */
                foreach (var o in lvArchiveData.Items)
                {
                    // Values are added by position, so the list view's columns must be, in order:
                    // time, serial number, humidity, temperature, dew point and pressure. Measures
                    // use the current culture's N2 format, so 21.456 becomes "21.46" with that
                    // culture's decimal separator.
                    ArchiveRecord ar = (ArchiveRecord)o;
                    tbl.Rows.Add(
                            ar.Time.ToString("dd.MM.yyyy HH:mm:ss"),
                            ar.SerialNumber.ToString(),
                            ar.Humidity.ToString("N2"),
                            ar.Temperature.ToString("N2"),
                            ar.TemperatureDP.ToString("N2"),
                            ar.Pressure.ToString("N2"));
                }
                /* save to */
                try
                {
                    // A failure while writing, such as a file that can't be opened, is shown as an
                    // error instead of ending the click.
                    SaveArchiveToCSV(saveFileDialog.FileName, tbl);
                }
                catch (Exception ex)
                {
                    ShowError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes a semicolon-separated file in Windows-1251 and overwrites any existing file. It
        /// first writes a header line of column names, then one line per row, with a separator
        /// between fields but none after the last.
        /// </summary>
        private void SaveArchiveToCSV(String filePath, DataTable table)
        {
            StreamWriter writer = new StreamWriter(filePath, false, Encoding.GetEncoding("Windows-1251"));
            int fieldCount = table.Columns.Count;

            for (int i = 0; i < fieldCount; i++)
            {
                // A DataColumn's text form is its name, so the header line repeats the GridView
                // headers.
                writer.Write(table.Columns[i]);
                if (i < fieldCount - 1)
                    writer.Write(";");
            }

            writer.Write(writer.NewLine);

            foreach (DataRow row in table.Rows)
            {
                for (int i = 0; i < fieldCount; i++)
                {
                    // A DBNull cell is written as an empty field, so the semicolons still keep
                    // every row at the same number of fields.
                    if (!Convert.IsDBNull(row[i]))
                    {
                        writer.Write(row[i].ToString());
                    }
                    if (i < fieldCount - 1)
                        writer.Write(";");
                }
                writer.Write(writer.NewLine);
            }
            writer.Close();
        }

        /// <summary>
        /// Обработчик кнопки "Отмена"
        /// </summary>
        private void BCancelReadingArchive_Click(object sender, RoutedEventArgs e)
        {
            // Asks the device to stop reading the archive; nothing on the form is cleared here.
            _device?.StopReadingArchive();
        }

        /// <summary>
        /// Обработчик кнопки "Очистить всё"
        /// </summary>
        private void BClearArchiveData_Click(object sender, RoutedEventArgs e)
        {
            // Clears the device's record list. Once a read has finished, that list is the list
            // view's ItemsSource, so Refresh shows it empty; the chart is emptied as well.
            _device?.ArchiveRecords.Clear();
            lvArchiveData.Items.Refresh();
            PI002Chart.Clear();
        }

        /// <summary>
        /// Завершение считывания архива
        /// </summary>
        private void BYArchive_IsBusyChanged(object sender, EventArgs e)
        {
            if (BYArchive.IsBusy == false)                  // обработчик  сработает при изменении IsBusy  => true->false
            {
                /* data chart */
                PI002Chart.SetTitle($"Архивные показания ПИ-002/11М ZigBee зав.№ {this._device.SerialNumber}");
                // Each series gets fixed Y limits: temperature −30 to 70 °C, humidity 0 to 100 %,
                // dew point −60 to 70 °C and pressure 70 to 130 kPa. The third argument is the key
                // that AddDataPoint uses below.
                PI002Chart.AddSeries("Температура [°C]", "Температура", "YTemperature", OxyPlot.OxyColors.Red, -30f, 70f);
                PI002Chart.AddSeries("Относительная влажность воздуха [%]", "Влажность", "YHumidity", OxyPlot.OxyColors.Blue, 0f, 100f);
                PI002Chart.AddSeries("Точка росы [°C]", "Точка росы", "YTemperatureDP", OxyPlot.OxyColors.Brown, -60f, 70f);
                PI002Chart.AddSeries("Атмосферное давление [кПа]", "Давление", "YPressure", OxyPlot.OxyColors.Green, 70f, 130f);
                for (var i = 0; i < _device.ArchiveRecords.Count; i++)               // забиваем его всеми данными измерений, которые есть
                {
                    // Each record adds one point, at its Time, to every one of the four series.
                    PI002Chart.AddDataPoint("YPressure", _device.ArchiveRecords[i].Pressure, _device.ArchiveRecords[i].Time);
                    PI002Chart.AddDataPoint("YTemperatureDP", _device.ArchiveRecords[i].TemperatureDP, _device.ArchiveRecords[i].Time);
                    PI002Chart.AddDataPoint("YTemperature", _device.ArchiveRecords[i].Temperature, _device.ArchiveRecords[i].Time);
                    PI002Chart.AddDataPoint("YHumidity", _device.ArchiveRecords[i].Humidity, _device.ArchiveRecords[i].Time);
                }
                // With two or more records, the X axis spans the first record's Time to the last
                // one's, in list order. With zero or one record, the chart is only redrawn.
                if (_device.ArchiveRecords.Count >= 2)
                {
                    PI002Chart.SetDateRange(_device.ArchiveRecords[0].Time, _device.ArchiveRecords[_device.ArchiveRecords.Count - 1].Time);
                }
                else
                {
                    PI002Chart.UpdateChart();
                }
                /* update result table */
                lvArchiveData.ItemsSource = _device.ArchiveRecords;
                // Only the default view is sorted, newest first; the list itself, which gives the
                // chart range above, keeps its order.
                CollectionViewSource.GetDefaultView(lvArchiveData.ItemsSource).SortDescriptions.Add(new System.ComponentModel.SortDescription("Time", System.ComponentModel.ListSortDirection.Descending));
                lvArchiveData.Items.Refresh();
                /* logger */
                Log.Add(Log.LOG_LEVEL_e.INFO, $"Считывание архива завершено, доступно записей { _device.ArchiveRecords.Count}");
            }            
        }


        private void BWritePeriodMeasure_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BCreateReport_Click(object sender, RoutedEventArgs e)
        {
            // A report needs records. A null device also ends up here, because the first test is
            // already true for it.
            if (_device?.ArchiveRecords == null || _device?.ArchiveRecords.Count == 0)
            {
                ShowError("Сначала необходимо считать архив измерений");
            }
            else
            {
                // Opens the report as a modal dialog owned by the main window, passing the
                // device's records and serial number along with ClassDeviceName.
                new PI002_Report(_device.ArchiveRecords, ClassDeviceName, _device.SerialNumber) { Owner = Application.Current.MainWindow }.ShowDialog();
            }
        }

        private void BSetFixedSensor_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
