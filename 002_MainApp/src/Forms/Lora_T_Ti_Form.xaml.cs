/*
 * Puts a WPF control in front of a single Lora_T_Ti device object. The device is the DataContext
 * for the XAML bindings, and most button handlers pass straight to one of its methods. Destructive
 * actions (factory reset, reboot, band change, battery reset) run only after a Yes/No dialog whose
 * default is No. When the special tab is selected, the control hides panels that older firmware
 * lacks. The device talks back through two paths: FreqOfChannelsRcvdEvent opens an RSSI chart
 * window, and BYArchive's busy change builds the archive chart and list. The archive list can then
 * be exported to a semicolon-separated CSV file.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;
using MainApp.ModbusDevices;
using Microsoft.Win32;
using OxyPlot;
using System.Windows;
using System;
using System.Threading.Tasks;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для Lora_T_Ti_Form.xaml
    /// </summary>
    public partial class Lora_T_Ti_Form : System.Windows.Controls.UserControl, ModbusDevices.IModbusDevice
    {
        /// <summary>
        /// Both properties read and write through to the device object, so the form keeps no copy
        /// of its own. Setting them from outside changes the same object that the bindings and
        /// handlers use.
        /// </summary>
        public Modbus.BasicDevice ModbusDevice { get => device.BasicDevice; set => device.BasicDevice = value; }
        public Modbus.ReportServerID  ReportServerID { get => device.ReportServerID; set => device.ReportServerID = value; }
        /// <summary>
        /// Passes straight through to the device. Any values it reads reach the UI only through the
        /// bindings set up in the constructor.
        /// </summary>
        public void ReadAllRegs()
        {
            device.ReadAllRegs();
        }

        /// <summary>
        /// Created together with the form and owned by it. Every handler, binding and event
        /// subscription in this control shares this one instance.
        /// </summary>
        private MainApp.ModbusDevices.Lora_T_Ti device = new MainApp.ModbusDevices.Lora_T_Ti();

        public Lora_T_Ti_Form()
        {
            InitializeComponent();
            // XAML bindings resolve against the device object, so values it reads show up without
            // any code here.
            DataContext = device;

            // The scan result comes back through this event and not as a return value of
            // ReadAllRSSI.
            device.FreqOfChannelsRcvdEvent += FreqOfChannelsRcvd;
            // The factory tab is disabled and collapsed at construction, and no handler in this
            // control shows it again.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void BResetToFactory_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // MessageBoxResult.No is the default result, so closing or dismissing the dialog does
            // not start the reset.
            if (System.Windows.MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\n" +
                "Отменить данное действие невозможно","Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                device.ResetToFactoryDevice();
            }
        }

        private void BCalibrationADCCalc_Click(object sender, System.Windows.RoutedEventArgs e)
        {
         
        }

        private void BReadCalibrationADC_Click(object sender, System.Windows.RoutedEventArgs e)
        {
           
        }

        private void bCalibWriteToFactory_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as list views inside the
            // tabs. Comparing OriginalSource with tabControlGeneral lets only the outer tab switch
            // run the firmware checks.
            if (e.OriginalSource == tabControlGeneral && tabSpecial.IsSelected)
            {
                // The three thresholds are checked one after another. For FwVersion 340, the
                // battery grid stays because 340 ≥ 326, radio status and the RSSI scan are hidden
                // because 340 < 346, and stats and date/time are hidden because 340 < 353.
                if(device.ReportServerID.FwVersion < 326)
                {
                    gridBattery.Visibility = Visibility.Collapsed;
                }
                if (device.ReportServerID.FwVersion < 346)
                {
                    gbRadioStatus.Visibility = Visibility.Collapsed;
                    bScanRSSI.IsEnabled = false;
                }
                if (device.ReportServerID.FwVersion < 353)
                {
                    gbStats.Visibility = Visibility.Collapsed;
                    // On firmware below 353 the battery reset button gets a different caption, and
                    // its confirmation dialog stays the same.
                    bResetBattery.Content = "Сброс состояния батареи";
                    gbDateTimeDevice.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void bDeviceReset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                device.RebootDevice();
            }
        }

        private void bReadLoraKeys_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            device.ReadLoraKeys();
        }

        private void bReadTransmitterInfo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            device.ReadTransmitterInfo();
        }

        private void bReadMainParams_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            device.ReadDeviceParams();
        }

        private void bWriteMainParams_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Declared outside the try block so the parsed values are still in scope for the write
            // after it.
            float th_min, th_max, th_hyst;
            try
            {
                // All three fields are parsed before anything is sent. If any one of them fails,
                // the error is shown and nothing is written.
                th_min = Converters.TextParser.GetFloat(tbThresholdMin.Text);
                th_max = Converters.TextParser.GetFloat(tbThresholdMax.Text);
                th_hyst = Converters.TextParser.GetFloat(tbThresholdHyst.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            // Only firmware up to 336 needs the transmit interval to be a whole multiple of the
            // measure interval, e.g. 600 s with 60 s passes, 90 s with 60 s is refused, and so is
            // a measure interval of 0.
            if(device.ReportServerID.FwVersion <= 336 && (device.TransmitterMeasureTime == 0 || device.LoraSendTime % device.TransmitterMeasureTime != 0))
            {
                MessageBox.Show("Время передачи должно быть кратно времени измерения !", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Only the thresholds come from the text boxes. The intervals checked above are read
            // from the device object's properties.
            device.WriteMainParams(th_min, th_max, th_hyst);
        }

        private void bEnableVerifyMode_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            device.SetVerifyMode(true);
        }

        private void bDisableVerifyMode_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            device.SetVerifyMode(false);
        }

        private void bMakeMeasureAndSend_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            device.MakeMeasureAndSend();
        }

        private void bReadLoraParams_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            device.ReadLoraParams();
        }

        private void bWriteLoraParams_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            device.WriteLoraParams();
        }

        private void bReadDeviceStatus_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            device.ReadDeviceStatus();
        }

        private void bReadTransmitterStatus_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            device.ReadTransmitterStatus();
        }

        private void bWriteAdcCalibration_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        private void bCalcAdcCalibration_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        private void bReadAdcCurrent4mA_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        private void bReadAdcCurrent20mA_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            
        }

        private void bReadAdcStored_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            
        }

        private void bSaveSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            device.SaveSettings();
        }

        private void bWriteLoopParams_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void bEnterBootloader_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void bWriteLoraBand_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вы уверены что хотите сменить частотный диапазон (потребуется перезагрузка устройства) ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                device.WriteLoraBand();
            }
        }

        private void bReadBatteryPercent_Click(object sender, RoutedEventArgs e)
        {
            device.GetBatteryStatus();
        }

        private void bResetBattery_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вы уверены что хотите сбросить текущее состояние батареи на 100% (данное действие необходимо только после замены на новую) ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                device.ResetBatteryStatus();
            }
        }

        private void bReadRadioStatus_Click(object sender, RoutedEventArgs e)
        {
            device.ReadRadioStatus();
        }

        private async void bScanRSSI_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled for four seconds whether or not the scan result has
            // arrived. FreqOfChannelsRcvd also enables it again once the chart window closes.
            device.ReadAllRSSI();
            bScanRSSI.IsEnabled = false;
            await Task.Delay(4000);
            bScanRSSI.IsEnabled = true;
        }


        /// <summary>
        /// Raised by the device when the channel scan is received; BeginInvoke queues the chart
        /// window on the UI thread and lets the raising serial thread go on with the next reply.
        /// </summary>
        private void FreqOfChannelsRcvd()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The chart window gets an empty first argument and the device's LBT RSSI value,
                // then one series per entry in rssiInfo.
                LorawanLBTRSSI_Form form = new LorawanLBTRSSI_Form("", device.LoraLbtRSSI);
                form.Owner = Application.Current.MainWindow;

                foreach (Lora_T_Ti.RSSIInfo info in device.rssiInfo)
                {
                    form.AddSeries(info.rssi, info.channel, info.freqString);
                }
                // ShowDialog blocks inside the queued UI action until the chart window is closed.
                // Only after that is the scan button enabled again.
                form.ShowDialog();
                bScanRSSI.IsEnabled = true;
            }));
        }


        private void BYArchive_IsBusyChanged(object sender, EventArgs e)
        {
            // IsBusyChanged fires on both transitions, and the chart and list are built only when
            // the archive reader becomes idle.
            if(!BYArchive.IsBusy)
            {
                Lora_T_Ti_Chart.SetTitle(string.Format("Архивные показания {0}", device.TransmitterUID));

                // Series names take the form "Type № SerialNumber", and this list keeps each name
                // from being added twice. Fifty records from one transmitter give one device line.
                System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();

                // Min and Max throw on an empty sequence, so all the range and series work is
                // guarded by this count check.
                if (device.ArchiveRecords.Count > 0)
                {
                    for(int i = 0; i < device.ArchiveRecords.Count; i++)
                    {
                        string devType = string.Format("{0} № {1}", device.ArchiveRecords[i].Type, device.ArchiveRecords[i].SerialNumber);
                        if (!ids.Contains(devType))
                        {
                            ids.Add(devType);
                            Lora_T_Ti_Chart.AddDevice(devType, devType);
                        }
                    }

                    // Each axis range comes from the record values. When every value is equal, say
                    // all 4.0, the range becomes 4..5 so the axis does not collapse to zero
                    // height.
                    var minYPV = device.ArchiveRecords.Min(x => x.Value);
                    var maxYPV = device.ArchiveRecords.Max(x => x.Value);
                    if (minYPV == maxYPV)
                    {
                        maxYPV++;
                    }

                    var minYPercent = device.ArchiveRecords.Min(x => x.Percent);
                    var maxYPercent = device.ArchiveRecords.Max(x => x.Percent);
                    if (minYPercent == maxYPercent)
                    {
                        maxYPercent++;
                    }

                    var minYCurrent = device.ArchiveRecords.Min(x => x.Current);
                    var maxYCurrent = device.ArchiveRecords.Max(x => x.Current);
                    if (minYCurrent == maxYCurrent)
                    {
                        maxYCurrent++;
                    }

                    Lora_T_Ti_Chart.AddSeries("Значение PV", "PV", "YPv", OxyColors.Red, minYPV, maxYPV);
                    Lora_T_Ti_Chart.AddSeries("Процент от диапазона измерения [%]", "%", "YPercent", OxyColors.Blue, minYPercent, maxYPercent);
                    Lora_T_Ti_Chart.AddSeries("Ток [mA]", "Ток", "YCurrent", OxyColors.Brown, minYCurrent, maxYCurrent);


                    // This second pass adds three points per record, one for each axis key, to the
                    // device series named the same way as in the first pass.
                    for (int i = 0; i < device.ArchiveRecords.Count; i++)
                    {
                        string devType = string.Format("{0} № {1}", device.ArchiveRecords[i].Type, device.ArchiveRecords[i].SerialNumber);
                        Lora_T_Ti_Chart.AddDataPoint(devType, "YPv", device.ArchiveRecords[i].Value, device.ArchiveRecords[i].Time);
                        Lora_T_Ti_Chart.AddDataPoint(devType, "YPercent", device.ArchiveRecords[i].Percent, device.ArchiveRecords[i].Time);
                        Lora_T_Ti_Chart.AddDataPoint(devType, "YCurrent", device.ArchiveRecords[i].Current, device.ArchiveRecords[i].Time);
                    }
                }

                // The date range runs from the first record's time to the last one's by position
                // in the list. With fewer than two records the chart is only refreshed.
                if (device.ArchiveRecords.Count >= 2)
                {
                    Lora_T_Ti_Chart.SetDateRange(device.ArchiveRecords[0].Time, device.ArchiveRecords[device.ArchiveRecords.Count - 1].Time);
                }
                else
                {
                    Lora_T_Ti_Chart.UpdateChart();
                }

                lvArchiveData.ItemsSource = device.ArchiveRecords;
                // The default view is sorted by Time descending, so the list shows the newest
                // record first. The export loop reads these same Items and so writes rows in that
                // order.
                CollectionViewSource.GetDefaultView(lvArchiveData.ItemsSource).SortDescriptions.Add(new System.ComponentModel.SortDescription("Time", System.ComponentModel.ListSortDirection.Descending));
                lvArchiveData.Items.Refresh();

                Log.Add(Log.LOG_LEVEL_e.INFO, string.Format("Считывание архива завершено, доступно записей {0}", device.ArchiveRecords.Count));
            }
        }

        private void bCancelReadingArchive_Click(object sender, RoutedEventArgs e)
        {
            device.StopReadingArchive();
        }

        private void bReadAllArchive_Click(object sender, RoutedEventArgs e)
        {
            Lora_T_Ti_Chart.Clear();
            device.StartReadingArchive();
        }

        private void bExportArchiveData_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Файл .CSV (*.csv)|*.csv";
            // The suggested file name includes the transmitter UID that is bound to the device
            // object.
            saveFileDialog.FileName = string.Format("Архив показаний Зав.№{0}.csv", device.TransmitterUID);

            if (saveFileDialog.ShowDialog() == true)
            {
                DataTable tbl = new DataTable ();
                // Column names come from the GridView headers, while the row values below are
                // placed by position. The ten values must match the columns in both order and
                // count: an extra column leaves trailing cells empty, and a missing one makes
                // Rows.Add throw.
                foreach (GridViewColumn column in (lvArchiveData.View as GridView).Columns)
                {
                    tbl.Columns.Add(column.Header.ToString());
                }

                foreach (var item in lvArchiveData.Items)
                {
                    // "N3" follows the current culture, so in ru-RU 1234.5 becomes "1 234,500".
                    // The semicolon delimiter keeps that decimal comma from splitting a cell.
                    tbl.Rows.Add(((Lora_T_Ti.ArchiveRecord)item).Time.ToString("dd.MM.yyyy HH:mm:ss"), ((Lora_T_Ti.ArchiveRecord)item).Type, ((Lora_T_Ti.ArchiveRecord)item).SerialNumber.ToString(),
                        ((Lora_T_Ti.ArchiveRecord)item).Status.ToString(), ((Lora_T_Ti.ArchiveRecord)item).Value.ToString("N3"), ((Lora_T_Ti.ArchiveRecord)item).ValueType.ToString(),
                        ((Lora_T_Ti.ArchiveRecord)item).Percent.ToString("N3"), ((Lora_T_Ti.ArchiveRecord)item).Current.ToString("N3"), ((Lora_T_Ti.ArchiveRecord)item).Battery.ToString(),
                        ((Lora_T_Ti.ArchiveRecord)item).ErrorFlags.ToString());
                }

                try
                {
                    // Only the file write is inside the try block. Errors from building the table
                    // are not caught here.
                    SaveArchiveToCSV(saveFileDialog.FileName, tbl);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Writes a header line of column names and then one line per row. Cells are joined with
        /// ";" and no trailing separator, and DBNull cells are left empty. Nothing is quoted, so a
        /// value holding ";" or a line break would shift the columns.
        /// </summary>
        private void SaveArchiveToCSV(string filePath, DataTable table)
        {
            //столбцы таблицы
            StreamWriter writer = new StreamWriter(filePath, false, Encoding.GetEncoding("Windows-1251"));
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
            //строки таблицы
            foreach (DataRow row in table.Rows)
            {
                for (int i = 0; i < iColCount; i++)
                {
                    if (!Convert.IsDBNull(row[i]))
                    {
                        writer.Write(row[i].ToString());
                    }
                    if (i < iColCount - 1)
                    {
                        writer.Write(";");
                    }
                }
                writer.Write(writer.NewLine);
            }

            // Close flushes the buffered text, so the file is complete only once this line runs.
            writer.Close();
        }

        private void bReadStats_Click(object sender, RoutedEventArgs e)
        {
            device.ReadStats();
        }

        private void BSyncTimeWithPC_Click(object sender, RoutedEventArgs e)
        {
            // The PC time is written first and then read back, so the displayed value is whatever
            // the device actually holds.
            this.device.SetTime(System.DateTime.Now);
            this.device.ReadTime();
        }

        private void BSetTime_Click(object sender, RoutedEventArgs e)
        {
            // When the date-time picker is empty, the PC's current time is sent instead.
            System.DateTime dt = (this.DeviceDateTime.Value == null) ? System.DateTime.Now : this.DeviceDateTime.Value.Value;
            this.device.SetTime(dt);
        }

        private void BReadTime_Click(object sender, RoutedEventArgs e)
        {
            this.device.ReadTime();
        }
    }
}
