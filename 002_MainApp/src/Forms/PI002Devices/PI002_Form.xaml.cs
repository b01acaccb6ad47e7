/*
 * A settings and archive panel for a PI002_3 HID device. Each button builds a command through the
 * device's HID0xx methods and queues it with AddCommand; when no device is set, the
 * null-conditional calls do nothing. Readings, time, periods, sensor type and password are read or
 * written as variables. Archive reading is started here. When the busy indicator returns to idle,
 * the collected ArchiveRecords are drawn on the chart, bound to the list sorted newest first, and
 * can be exported to a semicolon-separated CSV file.
 */
using MainApp.PI002Devices;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using HIDDevice;
using HIDDevice.Params;
using Xceed.Wpf.Toolkit;
using OxyPlot;
using OxyPlot.Annotations;
using Hart;
using Microsoft.Win32;
using System.Windows.Threading;
using static MainApp.Log;

namespace MainApp.Forms.PI002Devices
{
    /// <summary>
    /// Логика взаимодействия для PI002_3_Form.xaml
    /// </summary>
    public partial class PI002_3_Form : UserControl, IHidDevice
    {
        PI002_3 _device;

        /// <summary>
        /// The setter casts to PI002_3, so assigning any other type throws.
        /// </summary>
        public object Device { get => _device; set => _device = (PI002_3)value; }

        private object _lock = new object();

        public PI002_3_Form()
        {            
            InitializeComponent();
            // The factory tab is disabled and hidden from construction on.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }
        private void BReadStatusErrors_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID002_GetErrorStatus());
        }

        private void BReadActualMeasureValue_Click(object sender, RoutedEventArgs e)
        {
            // Four separate read commands are queued, one each for the current, minimum, maximum
            // and average measurements.
            _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.MEASURE_CURRENT, PI002_3.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.MEASURE_MIN, PI002_3.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.MEASURE_MAX, PI002_3.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.MEASURE_AVG, PI002_3.VariablesDirection.READ));
        }
        private void ShowError(String msg)
        {
            Xceed.Wpf.Toolkit.MessageBox.Show(msg, "Ошибка", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void BReadPeriodsGeneral_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.MINS_ARCHIVE, PI002_3.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.MINS_AVG, PI002_3.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.DISPLAY_TIME_OUT, PI002_3.VariablesDirection.READ));
        }

        private void BWritePeriodsGeneral_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty picker makes .Value throw. The catch below turns that, and the range
                // errors, into a message box.
                TimeSpan periodArchive = periodMinsArchive.Value.Value;
                TimeSpan periodAvg = periodMinsAvg.Value.Value;
                TimeSpan periodDisplay = periodDisplayOff.Value.Value;

                // Each period is checked against its picker's own Minimum and Maximum before
                // anything is sent, so one bad value blocks all three writes.
                if (periodArchive < periodMinsArchive.Minimum || periodArchive > periodMinsArchive.Maximum)
                    throw new Exception($"Интервал записи в архив \r\nне соответсвует допустимому диапазону" +
                                          $" от {periodMinsArchive.Minimum} до {periodMinsArchive.Maximum}");
                if (periodAvg < periodMinsAvg.Minimum || periodAvg > periodMinsAvg.Maximum)
                    throw new Exception($"Время усреднений показаний \r\nне соответсвует допустимому диапазону" +
                                          $" от {periodMinsAvg.Minimum} до {periodMinsAvg.Maximum}");
                if (periodDisplay < periodDisplayOff.Minimum || periodDisplay > periodDisplayOff.Maximum)
                    throw new Exception($"Время работы дисплея \r\nне соответсвует допустимому диапазону" +
                                          $" от {periodDisplayOff.Minimum} до {periodDisplayOff.Maximum}");

                // Periods go out as whole minutes. A value of 1:30 gives TotalMinutes 90, cast to
                // ushort and turned into two bytes in the machine's byte order. Fractional minutes
                // are cut off, so 90.5 becomes 90.
                _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.MINS_ARCHIVE, PI002_3.VariablesDirection.WRITE, BitConverter.GetBytes((ushort)periodArchive.TotalMinutes)));
                _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.MINS_AVG, PI002_3.VariablesDirection.WRITE, BitConverter.GetBytes((ushort)periodAvg.TotalMinutes)));
                // The display timeout goes out as a four-byte Int32, unlike the two-byte fields
                // above.
                _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.DISPLAY_TIME_OUT, PI002_3.VariablesDirection.WRITE, BitConverter.GetBytes((Int32)periodDisplay.TotalMinutes)));
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }



        private void ResetAvgValues()
        {
            Xceed.Wpf.Toolkit.MessageBox messageBox = new Xceed.Wpf.Toolkit.MessageBox();
            Style messageBoxRussianStyle = new Style();
            // The style only swaps the Yes/No button captions. It is passed to Show with No as the
            // default result.
            messageBoxRussianStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.YesButtonContentProperty, "Да"));
            messageBoxRussianStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.NoButtonContentProperty, "Нет"));

            if (Xceed.Wpf.Toolkit.MessageBox.Show("Вы уверены, что хотите сбросить минимальные, \r\nмаксимальные и средние накопленные показания ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, messageBoxRussianStyle) == MessageBoxResult.Yes)
            {
                // After the reset, minimum, maximum and average are read back, so the display
                // shows the cleared values.
                _device?.AddCommand(_device?.HID009_ResetMeasure());
                _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.MEASURE_MIN, PI002_3.VariablesDirection.READ));
                _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.MEASURE_MAX, PI002_3.VariablesDirection.READ));
                _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.MEASURE_AVG, PI002_3.VariablesDirection.READ));
            }
        }

        private void BResetAvgValues_Click(object sender, RoutedEventArgs e)
        {
            ResetAvgValues();
        }

        private void BSyncTimeWithPC_Click(object sender, RoutedEventArgs e)
        {
            // Rejects a PC clock earlier than year 2019. The message quotes the picker's Minimum.
            if (DateTime.Now.Year < 2019)
            {
                ShowError($"Установленное время на ПК меньше допустимой настройки прибора {DeviceDateTime.Minimum}");
                return;
            }
            _device?.AddCommand(_device?.HID007_WriteTime(DateTime.Now));
        }

        private void BSetTime_Click(object sender, RoutedEventArgs e)
        {
            // An empty picker yields DateTime's default, year 1, which the same year check
            // rejects.
            DateTime datetime = DeviceDateTime.Value.GetValueOrDefault();
            if (datetime.Year < 2019)
            {
                ShowError($"Выбранное время меньше допустимой настройки прибора {DeviceDateTime.Minimum}");
                return;
            }
            _device?.AddCommand(_device?.HID007_WriteTime(datetime));
        }

        private void BReadTime_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID006_ReadTime());
        }

        private void BWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            // The password is never sent as text. Its ASCII bytes, where non-ASCII characters
            // become '?', are hashed with Crc32, and the 32-bit result is written.
            byte[] pass = Encoding.ASCII.GetBytes(tbDeviceAccessPassword.Text);
            _device?.AddCommand(_device?.HID004_WriteAccessPassword((Int32)Crc32.Get(pass, 0, pass.Length)));
        }

        private void BWriteFactoryNumber_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BWriteFactoryPassword_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BRebootDevice_Click(object sender, RoutedEventArgs e)
        {
            Xceed.Wpf.Toolkit.MessageBox messageBox = new Xceed.Wpf.Toolkit.MessageBox();
            Style messageBoxRussianStyle = new Style();
            messageBoxRussianStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.YesButtonContentProperty, "Да"));
            messageBoxRussianStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.NoButtonContentProperty, "Нет"));

            if (Xceed.Wpf.Toolkit.MessageBox.Show("Вы уверены, что хотите перезагрузить устройство ?\r\nПосле выполнения данной команды будут сброшены минимальные, максимальные и средние накопленные показания.", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, messageBoxRussianStyle) == MessageBoxResult.Yes)
            {               
                _device?.AddCommand(_device?.HID010_ResetDevice());
            }
        }

        private void BSelfTest_Click(object sender, RoutedEventArgs e)
        {
            Xceed.Wpf.Toolkit.MessageBox messageBox = new Xceed.Wpf.Toolkit.MessageBox();
            // The notice is informational only; the self-test is queued whatever the user clicks.
            MessageBoxResult result = Xceed.Wpf.Toolkit.MessageBox.Show("Результатом самотестирования является обновления статусов ошибок устройства.\r\nСчитать которые можно во вкладке \"Дополнительные сведения\".", "Внимание", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
            _device?.AddCommand(_device?.HID011_SelfTest());
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            Xceed.Wpf.Toolkit.MessageBox messageBox = new Xceed.Wpf.Toolkit.MessageBox();
            Style messageBoxRussianStyle = new Style();
            messageBoxRussianStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.YesButtonContentProperty, "Да"));
            messageBoxRussianStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.NoButtonContentProperty, "Нет"));

            if (Xceed.Wpf.Toolkit.MessageBox.Show("Вы уверены, что хотите сбросить настройки на заводские установки ?\r\nПосле выполнения данной команды, необходимо перезагрузить приложение.", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, messageBoxRussianStyle) == MessageBoxResult.Yes)
            {               
                _device?.AddCommand(_device?.HID012_ResetToFactory());
            }
        }


        private void BWriteSettigsAsFactory_Click(object sender, RoutedEventArgs e)
        {

        }



        private void BReadAllArchive_Click(object sender, RoutedEventArgs e)
        {
            PI002Chart.Clear();
            // The checkbox is inverted before it is passed: ticking auto-find passes false.
            _device?.StartReadingArchive(!(bool)IsArchiveAutoFindEndData.IsChecked);
        }

        private void BExportArchiveData_Click(object sender, RoutedEventArgs e)
        {
            // The default file name includes the device's serial number; _device is read here
            // without a null check.
            SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "Файл .CSV (*.csv)|*.csv", FileName = $"Архив показаний ПИ-002_3М Зав.№{_device.SerialNumber}.csv" };
            if (saveFileDialog.ShowDialog() == true)
            {
                System.Data.DataTable table = new System.Data.DataTable();

                // Column headers come from the list view's GridView, while each row fills only
                // time and temperature.
                foreach (var item in ((GridView)lvArchiveData.View).Columns)
                {
                    table.Columns.Add(item.Header.ToString());
                }
                foreach (ArchiveRecord item in lvArchiveData.Items)
                {
                    // Rows use the format dd.MM.yyyy HH:mm:ss and two-decimal numbers, so for
                    // example 12.5 becomes "12.50" in the current culture.
                    table.Rows.Add(new object[] { item.Time.ToString("dd.MM.yyyy HH:mm:ss"), item.TemperatureADC.ToString("N2") });
                }
                try
                {
                    SaveArchiveToCSV(saveFileDialog.FileName, table);
                }
                catch (Exception ex)
                {
                    ShowError(ex.Message);
                }
            }
        }

        private void SaveArchiveToCSV(String filePath, System.Data.DataTable table)
        {
            // Writes a header line, then one line per row, with fields separated by ";" and
            // Windows-1251 encoding. The file is overwritten.
            System.IO.StreamWriter writer = new System.IO.StreamWriter(filePath, false, Encoding.GetEncoding("Windows-1251"));

            int iColCount = table.Columns.Count;
            for (int i = 0; i < iColCount; i++)
            {
                writer.Write(table.Columns[i]);
                if (i < iColCount - 1)
                {
                    writer.Write(";");
                }
            }
            writer.Write(writer.NewLine);

            // Write rows
            foreach (System.Data.DataRow dr in table.Rows)
            {
                for (int i = 0; i < iColCount; i++)
                {
                    // DBNull cells are left empty, but the separator is still written, so columns
                    // stay aligned.
                    if (!Convert.IsDBNull(dr[i]))
                    {
                        writer.Write(dr[i].ToString());
                    }
                    if (i < iColCount - 1)
                    {
                        writer.Write(";");
                    }
                }
                writer.Write(writer.NewLine);
            }

            writer.Close();
        }

        private void BCancelReadingArchive_Click(object sender, RoutedEventArgs e)
        {
            _device?.StopReadingArchive();
        }



        private void BClearArchiveData_Click(object sender, RoutedEventArgs e)
        {
            // Clears the collected records, the list and the chart; nothing is sent to the device.
            _device?.ArchiveRecords.Clear();
            lvArchiveData.Items.Refresh();
            PI002Chart.Clear();
        }

        private void BYArchive_IsBusyChanged(object sender, EventArgs e)
        {
            // Work is done only on the transition to idle, which is when archive reading has
            // finished and ArchiveRecords is complete.
            if (!BYArchive.IsBusy)
            {
                PI002Chart.SetTitle($"Архивные показания ПИ-002/3М зав.№ {_device.SerialNumber}");
                // The chart is rebuilt from scratch: title, one temperature series, then one point
                // per record in list order.
                PI002Chart.AddSeries("Температура [°C]", "Температура", "YTemperature", OxyColors.Red, -245, 860);

                for (int i = 0; i < _device.ArchiveRecords.Count; i++)
                {
                    PI002Chart.AddDataPoint("YTemperature", _device.ArchiveRecords[i].TemperatureADC, _device.ArchiveRecords[i].Time);
                }
                // An explicit date range needs a first and a last record, so with zero or one
                // record the chart is only refreshed.
                if (_device.ArchiveRecords.Count >= 2)
                    PI002Chart.SetDateRange(_device.ArchiveRecords[0].Time, _device.ArchiveRecords[_device.ArchiveRecords.Count - 1].Time);
                else
                    PI002Chart.UpdateChart();


                // пересоздаем биндинги, способ немного "грязноват", но работает !
                lvArchiveData.ItemsSource = _device.ArchiveRecords;
                // Sorting applies to the default view of ArchiveRecords, so the list shows the
                // newest record first while the chart keeps the stored order.
                CollectionViewSource.GetDefaultView(lvArchiveData.ItemsSource).SortDescriptions.Add(new System.ComponentModel.SortDescription("Time", System.ComponentModel.ListSortDirection.Descending));

                lvArchiveData.Items.Refresh();

                Add(LOG_LEVEL_e.INFO, $"Считывание архива завершено, доступно записей {_device.ArchiveRecords.Count}");
            }
        }





        private void BClearArchive_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BWritePVType_Click(object sender, RoutedEventArgs e)
        {
            // A null selection is rejected before the description lookup.
            if (cbPVType.SelectedValue == null)
            {
                ShowError("Не выбран тип датчика");
                return;
            }
            // The combo text is mapped back to the enum through its Description, and the enum
            // value is sent as a single byte.
            Enums.PVType pvType = Enums.GetValueFromDescription<Enums.PVType>(cbPVType.SelectedValue.ToString());
            _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.ADC_SENSOR_TYPE, PI002_3.VariablesDirection.WRITE, new byte[1] { (byte)pvType }));            
        }

        private void BReadPVType_Click(object sender, RoutedEventArgs e)
        {
            // Queues a read of the sensor type variable.
            _device?.AddCommand(_device?.HID005_Variable(PI002_3.VariablesTable.ADC_SENSOR_TYPE, PI002_3.VariablesDirection.READ));
        }

        private void DGCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passes the grid's selected row index to the device; -1 when nothing is selected.
            _device.SelectedPointADC = DGCalibrationADC.SelectedIndex;
        }

        private void BWriteCalibrationADC_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BReadRawADC_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BWritePeriodMeasure_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
