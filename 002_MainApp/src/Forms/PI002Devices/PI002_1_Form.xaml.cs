/*
 * Provides the WPF control panel for one PI002-family HID device: each button handler turns a user
 * action into a device request built by the device object and handed to its AddCommand, in the
 * order the handler issues them. The device is stored in _device through the Device property and
 * must be set before the handlers can act; handlers written as _device?.AddCommand(_device?.X())
 * do nothing while it is null. Write handlers check the entered values before they queue anything,
 * and destructive commands ask for a Yes/No confirmation first. Reading the archive is started on
 * the device, and the control learns it has finished when BYArchive stops being busy; it then
 * fills the chart and list from _device.ArchiveRecords. The same collection is what the CSV export
 * and the report window read.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit;
using Microsoft.Win32;
using HIDDevice;
using HIDDevice.Params;
using static HIDDevice.Params.Enums;
using MainApp.PI002Devices;
using MainApp.Charts;

namespace MainApp.Forms.PI002Devices
{
    /// <summary>
    /// Логика взаимодействия для PI002_1_Form.xaml
    /// </summary>
    public partial class PI002_1_Form : UserControl, IHidDevice
    {
        /// <summary>
        /// Устройство
        /// </summary>
        private PI002_1 _device;

        /// <summary>
        /// Устройство
        /// </summary>
        public object Device { get { return _device; }  set { _device = (PI002_1)value; } }



        /// <summary>
        /// Класс управления логикой работы
        /// </summary>
        public PI002_1_Form()
        {
            InitializeComponent();
            // Turns the factory tab off and hides it right after the XAML loads, so its controls
            // cannot be used from this control.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }


        private object _lock = new object();


        private void ReadSensorInfo_Click(object sender, RoutedEventArgs e)
        {
            // When _device is null the null-conditional operator skips the whole call, including
            // building the request, so no command is created.
            _device?
                   .AddCommand(_device
                               ?.HID003_GetSensorInfo());
        }


        private void BReadStatusErrors_Click(object sender, RoutedEventArgs e)
        {
            _device?
                   .AddCommand(_device
                               ?.HID002_GetErrorStatus());
        }

        private void BReadActualMeasureValue_Click(object sender, RoutedEventArgs e)
        {
            // Sets the same pattern for the four measure reads: only the VariablesTable entry
            // changes, and the direction is READ with no payload.
            _device?
                   .AddCommand(_device
                               ?.HID005_Variable(PI002_1.VariablesTable.MEASURE_CURRENT, 
                                                 PI002_1.VariablesDirection.READ));
        }

        private void BReadMinMeasureValue_Click(object sender, RoutedEventArgs e)
        {
            _device?
                  .AddCommand(_device
                              ?.HID005_Variable(PI002_1.VariablesTable.MEASURE_MIN, 
                                                PI002_1.VariablesDirection.READ));

        }

        private void BReadMaxMeasureValue_Click(object sender, RoutedEventArgs e)
        {
            _device?
                  .AddCommand(_device
                              ?.HID005_Variable(PI002_1.VariablesTable.MEASURE_MAX, 
                                                PI002_1.VariablesDirection.READ));
        }

        private void BReadAvgMeasureValue_Click(object sender, RoutedEventArgs e)
        {
            _device?
                  .AddCommand(_device
                                 ?.HID005_Variable(PI002_1.VariablesTable.MEASURE_AVG, 
                                                   PI002_1.VariablesDirection.READ));

        }

        private void ShowError(string msg)
        {
            // Every validation and save failure in this control goes through here, so they all
            // share one modal error box with the fixed caption.
            Xceed.Wpf.Toolkit.MessageBox.Show(msg, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
        }


        private void BReadPeriodsGeneral_Click(object sender, RoutedEventArgs e)
        {
            // Queues three separate reads, archive interval, averaging time and display timeout,
            // which are passed to AddCommand in that order.
            _device?
                  .AddCommand(_device
                              ?.HID005_Variable(PI002_1.VariablesTable.MINS_ARCHIVE, 
                                                PI002_1.VariablesDirection.READ));

            _device?
                  .AddCommand(_device
                              ?.HID005_Variable(PI002_1.VariablesTable.MINS_AVG, 
                                                PI002_1.VariablesDirection.READ));

            _device?
                  .AddCommand(_device
                              ?.HID005_Variable(PI002_1.VariablesTable.DISPLAY_TIME_OUT, 
                                                PI002_1.VariablesDirection.READ));
        }

        private void BWritePeriodsGeneral_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The picker values are nullable. If one is empty, the lifted comparisons below
                // are false and no range error is thrown, but the later .Value throws
                // InvalidOperationException, which the catch turns into an error box.
                TimeSpan? periodMin = periodMinsArchive.Value;
                TimeSpan? periodMinAvg = periodMinsAvg.Value;
                TimeSpan? periodSecOff = periodDisplayOff.Value;

                // All three ranges are checked before any write is queued, so a single
                // out-of-range value means none of the three settings are sent.
                if ((periodMin < periodMinsArchive.Minimum) || (periodMin > periodMinsArchive.Maximum))
                    throw new Exception($"Интервал записи в архив \r\nне соответсвует допустимому диапазону от {periodMinsArchive.Minimum} до {periodMinsArchive.Maximum}");

                if ((periodMinAvg < periodMinsAvg.Minimum) || (periodMinAvg > periodMinsAvg.Maximum))
                    throw new Exception($"Время усреднений показаний \r\nне соответсвует допустимому диапазону от {periodMinsAvg.Minimum} до {periodMinsAvg.Maximum}");

                if ((periodSecOff < periodDisplayOff.Minimum) || (periodSecOff > periodDisplayOff.Maximum))
                    throw new Exception($"Время работы дисплея \r\nне соответсвует допустимому диапазону от {periodDisplayOff.Minimum} до {periodDisplayOff.Maximum}");


                // TotalMinutes is a double, and the cast to UInt16 drops the fractional part. For
                // example, 1 h 30 min gives 90, and BitConverter produces two bytes in machine
                // byte order, low byte first on little-endian hardware.
                _device?
                      .AddCommand(_device
                                  ?.HID005_Variable(PI002_1.VariablesTable.MINS_ARCHIVE, 
                                                    PI002_1.VariablesDirection.WRITE, 
                                                    BitConverter.GetBytes((UInt16)periodMin.Value.TotalMinutes)));

                _device?
                      .AddCommand(_device
                                  ?.HID005_Variable(PI002_1.VariablesTable.MINS_AVG, 
                                                    PI002_1.VariablesDirection.WRITE, 
                                                    BitConverter.GetBytes((UInt16)periodMinAvg.Value.TotalMinutes)));

                // This value goes out as four bytes from an Int32 rather than the two bytes used
                // for the first two settings.
                _device?
                      .AddCommand(_device
                                  ?.HID005_Variable(PI002_1.VariablesTable.DISPLAY_TIME_OUT, 
                                                    PI002_1.VariablesDirection.WRITE, 
                                                    BitConverter.GetBytes((Int32)periodSecOff.Value.TotalMinutes)));
            }

            catch (Exception ex)
            {
                // Only the message text is shown; the exception type is not.
                ShowError(ex.Message);
            }


        }

        /// <summary>
        /// Shared by two buttons, so both confirm through the same Yes/No dialog before resetting
        /// the accumulated statistics.
        /// </summary>
        private void ResetAvgValues()
        {
            Xceed.Wpf.Toolkit.MessageBox msgBox = new Xceed.Wpf.Toolkit.MessageBox();

            // The style passed to Show replaces the Yes and No button captions with Russian text;
            // it does not affect behaviour.
            Style btnWithTagStyle = new Style();
            btnWithTagStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.YesButtonContentProperty, "Да"));
            btnWithTagStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.NoButtonContentProperty, "Нет"));

            // MessageBoxResult.No is the default, so closing the dialog or pressing Enter without
            // choosing does not reset anything.
            var result = Xceed.Wpf.Toolkit.MessageBox.Show("Вы уверены, что хотите сбросить минимальные, \r\nмаксимальные и средние накопленные показания ?",
                                                          "Внимание",
                                                          MessageBoxButton.YesNo,
                                                          MessageBoxImage.Question,
                                                          MessageBoxResult.No,
                                                          btnWithTagStyle);
            if (result == MessageBoxResult.Yes)
            {
                // After the reset, the min, max and average reads are queued behind it, so the
                // displayed values are refreshed from the device once the reset has been
                // processed.
                _device?
                      .AddCommand(_device
                                  ?.HID009_ResetMeasure());

                _device?
                      .AddCommand(_device
                                  ?.HID005_Variable(PI002_1.VariablesTable.MEASURE_MIN,
                                                    PI002_1.VariablesDirection.READ));

                _device?
                      .AddCommand(_device
                                  ?.HID005_Variable(PI002_1.VariablesTable.MEASURE_MAX,
                                                    PI002_1.VariablesDirection.READ));

                _device?
                      .AddCommand(_device
                                  ?.HID005_Variable(PI002_1.VariablesTable.MEASURE_AVG,
                                                    PI002_1.VariablesDirection.READ));

            }
        }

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
            // Checks the PC clock itself against the device's earliest supported year. If the
            // system time is older, nothing is sent and the message quotes the picker's Minimum as
            // the limit.
            if (DateTime.Now.Year < 2019)
            {
                ShowError($"Установленное время на ПК меньше допустимой настройки прибора {DeviceDateTime.Minimum}");
                return;
            }

            // DateTime.Now is read a second time here, so the time written is taken when the
            // command is built, not when the check ran.
            _device?
                 .AddCommand(_device
                             ?.HID007_WriteTime(DateTime.Now));

        }

        private void BSetTime_Click(object sender, RoutedEventArgs e)
        {
            // An empty picker gives DateTime's default, which the year check below rejects.
            DateTime selectedDate = DeviceDateTime.Value.GetValueOrDefault();

            // The year test also catches an empty picker, because DateTime's default has year 1.
            if (selectedDate.Year < 2019)
            {
                ShowError($"Выбранное время меньше допустимой настройки прибора {DeviceDateTime.Minimum}");
                return;
            }

            _device?
                 .AddCommand(_device
                             ?.HID007_WriteTime(selectedDate));

        }

        private void BReadTime_Click(object sender, RoutedEventArgs e)
        {
            // Only the request is queued here; the reply is handled by the device object, not by
            // this handler.
            _device?
                 .AddCommand(_device
                             ?.HID006_ReadTime());
        }



        private void BWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            // The device receives a CRC32 of the password, not the text. Encoding.ASCII replaces
            // each non-ASCII character with '?', so two passwords that differ only in such
            // characters give the same checksum.
            byte[] bPass = System.Text.Encoding.ASCII.GetBytes(tbDeviceAccessPassword.Text);
            _device?
                 .AddCommand(_device
                             ?.HID004_WriteAccessPassword((Int32)Crc32.Get(bPass, 0, bPass.Length)));

        }

        private void BWriteFactoryNumber_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BWriteFactoryPassword_Click(object sender, RoutedEventArgs e)
        {

        }


        private void BRebootDevice_Click(object sender, RoutedEventArgs e)
        {
            Xceed.Wpf.Toolkit.MessageBox msgBox = new Xceed.Wpf.Toolkit.MessageBox();

            Style btnWithTagStyle = new Style();
            btnWithTagStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.YesButtonContentProperty, "Да"));
            btnWithTagStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.NoButtonContentProperty, "Нет"));

            // A confirmed reboot also clears the accumulated min, max and average values, as the
            // prompt warns; No is the default button.
            var result = Xceed.Wpf.Toolkit.MessageBox.Show("Вы уверены, что хотите перезагрузить устройство ?\r\n" +
                                                            "После выполнения данной команды будут сброшены минимальные, максимальные и средние накопленные показания.",
                                                          "Внимание",
                                                          MessageBoxButton.YesNo,
                                                          MessageBoxImage.Question,
                                                          MessageBoxResult.No,
                                                          btnWithTagStyle);
            if (result == MessageBoxResult.Yes)
            {
                _device?
                      .AddCommand(_device
                                  ?.HID010_ResetDevice());
            }
        }

        private void BSelfTest_Click(object sender, RoutedEventArgs e)
        {
            Xceed.Wpf.Toolkit.MessageBox msgBox = new Xceed.Wpf.Toolkit.MessageBox();


            // This notice is informational only, and the self-test is queued after it closes
            // whatever the user does.
            Xceed.Wpf.Toolkit.MessageBox.Show("Результатом самотестирования является обновления статусов ошибок устройства.\r\n" +
                                              "Считать которые можно во вкладке \"Дополнительные сведения\".",
                                              "Внимание",
                                              MessageBoxButton.OK,
                                              MessageBoxImage.Information, // Asterisk
                                              MessageBoxResult.OK);

            _device?
                  .AddCommand(_device
                              ?.HID011_SelfTest());
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            Xceed.Wpf.Toolkit.MessageBox msgBox = new Xceed.Wpf.Toolkit.MessageBox();

            Style btnWithTagStyle = new Style();
            btnWithTagStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.YesButtonContentProperty, "Да"));
            btnWithTagStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.NoButtonContentProperty, "Нет"));

            // The factory reset is queued only on an explicit Yes; the prompt tells the user the
            // application must be restarted afterwards.
            var result = Xceed.Wpf.Toolkit.MessageBox.Show("Вы уверены, что хотите сбросить настройки на заводские установки ?\r\n" +
                                                           "После выполнения данной команды, необходимо перезагрузить приложение.",
                                                          "Внимание",
                                                          MessageBoxButton.YesNo,
                                                          MessageBoxImage.Question,
                                                          MessageBoxResult.No,
                                                          btnWithTagStyle);
            if (result == MessageBoxResult.Yes)
            {
                _device?
                      .AddCommand(_device
                                  ?.HID012_ResetToFactory());
            }
        }

        private void BWriteSettigsAsFactory_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BReadAllArchive_Click(object sender, RoutedEventArgs e)
        {
            // The old chart is cleared before reading starts, so stale series are not shown while
            // new records arrive.
            PI002Chart.Clear();
            // A checked auto-find box passes false, and an unchecked box passes true.
            _device?.StartReadingArchive(!IsArchiveAutoFindEndData.IsChecked.Value); // Читать всё ?
        }

        private void BExportArchiveData_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Файл .CSV (*.csv)|*.csv";
            // The suggested file name uses the /2 model name only for PI002_2; every other type
            // gets the /1 name. The serial number is appended so exports from different devices
            // stay apart.
            sfd.FileName = $"Архив показаний {((_device.PI002Type == PI002Type.PI002_2) ? "ПИ-002_2М" : "ПИ-002_1М")} Зав.№{_device.SerialNumber}.csv";

            if (sfd.ShowDialog() == true)
            {
                DataTable saveTable = new DataTable();

                // The CSV columns are taken from the list view's header texts, so their order must
                // match the six values added per row below. DataTable.Rows.Add throws if it gets
                // more values than there are columns.
                foreach (var column in ((GridView)lvArchiveData.View).Columns)
                {
                    saveTable.Columns.Add(column.Header.ToString());
                }

                // Items enumerates the list in its current view order, which after an archive read
                // is newest first.
                foreach (ArchiveRecord record in lvArchiveData.Items)
                {
                    // The N2 values are formatted with the current culture. Where that culture
                    // uses a comma as the decimal mark, the semicolon separator used by
                    // SaveArchiveToCSV keeps fields from splitting.
                    saveTable.Rows.Add(record.Time.ToString("dd.MM.yyyy HH:mm:ss"),
                                       record.SerialNumber.ToString(""),
                                       record.Humidity.ToString("N2"),
                                       record.Temperature.ToString("N2"),
                                       record.TemperatureDP.ToString("N2"),
                                       record.Pressure.ToString("N2"));
                }

                try
                {
                    // Only the file write is inside the try, so I/O errors such as a locked file
                    // are reported in the error box.
                    SaveArchiveToCSV(sfd.FileName, saveTable);
                }
                catch (Exception ex)
                {
                    ShowError(ex.Message);
                }
            }
        }

        private void SaveArchiveToCSV(string filePath, DataTable table)
        {
            // The second argument false overwrites an existing file instead of appending.
            // Windows-1251 is the single-byte Cyrillic code page, so the Russian headers are
            // stored as one byte per character.
            StreamWriter sw = new StreamWriter(filePath, false, Encoding.GetEncoding("Windows-1251"));

            int colCount = table.Columns.Count;

            for (int i = 0; i < colCount; i++)
            {
                // Writing the DataColumn writes its column name; separators go only between
                // fields, so no line ends with a trailing semicolon.
                sw.Write(table.Columns[i]);
                if (i < colCount - 1)
                {
                    sw.Write(";");
                }
            }
            sw.Write(sw.NewLine);

            foreach (DataRow dr in table.Rows)
            {
                for (int i = 0; i < colCount; i++)
                {
                    // A DBNull cell becomes an empty field, but its separator is still written so
                    // the later columns keep their positions. Values are written without quoting.
                    if (!Convert.IsDBNull(dr[i]))
                    {
                        sw.Write(dr[i].ToString());
                    }

                    if (i < colCount - 1)
                    {
                        sw.Write(";");
                    }
                }
                sw.Write(sw.NewLine);
            }
            sw.Close();
        }


        private void BCancelReadingArchive_Click(object sender, RoutedEventArgs e)
        {
            _device?.StopReadingArchive();
        }

        private void BClearArchiveData_Click(object sender, RoutedEventArgs e)
        {
            // Clears the device's record list in place. The list view can still be bound to that
            // same collection, so Refresh is needed to redraw it, and the chart is emptied
            // separately.
            _device?.ArchiveRecords.Clear();
            lvArchiveData.Items.Refresh();
            PI002Chart.Clear();
        }

        private void BYArchive_IsBusyChanged(object sender, EventArgs e)
        {
            // The event fires on both busy transitions; only the change to not busy, meaning
            // reading has finished, rebuilds the chart and list.
            if (!BYArchive.IsBusy)
            {
                // Any type other than PI002_1 is titled as the /2M model.
                if (_device.PI002Type == PI002Type.PI002_1)
                {
                    PI002Chart.SetTitle($"Архивные показания ПИ-002/1М зав.№ {_device.SerialNumber}");
                }
                else
                {
                    PI002Chart.SetTitle($"Архивные показания ПИ-002/2М зав.№ {_device.SerialNumber}");
                }
                

                // Each series is registered under a key such as YTemperature with a fixed axis
                // range, for example -30 to 70 °C. The AddDataPoint calls below must use these
                // same keys.
                PI002Chart.AddSeries("Температура [°C]", "Температура", "YTemperature", OxyPlot.OxyColors.Red, -30, 70);
                PI002Chart.AddSeries("Относительная влажность воздуха [%]", "Влажность", "YHumidity", OxyPlot.OxyColors.Blue, 0, 100);
                PI002Chart.AddSeries("Точка росы [°C]", "Точка росы", "YTemperatureDP", OxyPlot.OxyColors.Brown, -60, 70);
                PI002Chart.AddSeries("Атмосферное давление [кПа]", "Давление", "YPressure", OxyPlot.OxyColors.Green, 70, 130);

                // Each record adds one point to each of the four series, stamped with the record's
                // Time.
                for (int i = 0; i < _device.ArchiveRecords.Count; i++)
                {
                    PI002Chart.AddDataPoint("YPressure", _device.ArchiveRecords[i].Pressure, _device.ArchiveRecords[i].Time);
                    PI002Chart.AddDataPoint("YTemperatureDP", _device.ArchiveRecords[i].TemperatureDP, _device.ArchiveRecords[i].Time);
                    PI002Chart.AddDataPoint("YTemperature", _device.ArchiveRecords[i].Temperature, _device.ArchiveRecords[i].Time);
                    PI002Chart.AddDataPoint("YHumidity", _device.ArchiveRecords[i].Humidity, _device.ArchiveRecords[i].Time);
                }


                // With two or more records the axis is set from the first record's Time to the
                // last one's. With zero or one record, UpdateChart is called instead.
                if (_device.ArchiveRecords.Count >= 2 )
                {
                    PI002Chart.SetDateRange(_device.ArchiveRecords[0].Time, _device.ArchiveRecords[_device.ArchiveRecords.Count - 1].Time);
                }
                else
                {
                    PI002Chart.UpdateChart();
                }

                // Binding the list directly to the device collection lets later in-place changes,
                // such as the clear above, show after Refresh. The added SortDescription orders
                // rows newest first.
                lvArchiveData.ItemsSource = _device.ArchiveRecords;
                CollectionViewSource.GetDefaultView(lvArchiveData.ItemsSource).SortDescriptions.Add(new SortDescription("Time", ListSortDirection.Descending));
                lvArchiveData.Items.Refresh();

                // The log entry records how many records are now available after the read.
                Log.Add(Log.LOG_LEVEL_e.INFO, $"Считывание архива завершено, доступно записей {_device.ArchiveRecords.Count}");
            }
        }

        private void BClearArchive_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BWritePeriodMeasure_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BSetFixedSensor_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BCreateReport_Click(object sender, RoutedEventArgs e)
        {
            // When _device is null, the first test is already true and the || stops there, so a
            // missing device and an empty archive give the same message.
            if (_device?.ArchiveRecords == null || _device?.ArchiveRecords.Count == 0)
            {
                ShowError("Сначала необходимо считать архив измерений");
                return;
            }

            // Any type other than PI002_2 uses the class default name.
            string device = (_device.PI002Type == PI002Type.PI002_2) ? "ПИ-002/2М" : PI002_1.ClassDeviceName;


            // The report gets the live record collection together with the chosen device name and
            // serial. ShowDialog blocks until the report window closes, and the main window is its
            // owner.
            PI002_Report window = new PI002_Report(_device.ArchiveRecords, device, _device.SerialNumber);
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }
    }
}
