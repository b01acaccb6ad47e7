/*
 * Provides a WPF control for a Lora_T_Ti device object, which is also the DataContext, so bound
 * fields show that object's properties. Most button handlers pass straight through to the device's
 * read, write and reset methods, and some first ask for a Yes/No confirmation. The form hides or
 * disables some controls based on the firmware version in ReportServerID. It opens an RSSI chart
 * dialog when the device raises its channel-frequency event. When the BYArchive indicator stops
 * being busy, it plots the archive records and fills a sorted table, which can be exported to a
 * semicolon-separated CSV file.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using Xceed.Wpf.Toolkit;
using MessageBox = System.Windows.MessageBox;
using MainApp.ModbusDevices;
using MainApp.Forms.ModbusDevices;
using System.Linq;
using System.Data;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Data;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для Lora_T_Ti_Form.xaml
    /// </summary>
    public partial class Lora_T_Ti_Form : UserControl, IModbusDevice
    {
        /// <summary>
        /// The one device instance the form works on. Every handler, every binding and both
        /// properties below use it, so setting ModbusDevice or ReportServerID changes fields of
        /// this instance instead of replacing it.
        /// </summary>
        MainApp.ModbusDevices.Lora_T_Ti device = new MainApp.ModbusDevices.Lora_T_Ti();

        public Modbus.BasicDevice ModbusDevice
        {
            get { return device.BasicDevice; }
            set { device.BasicDevice = value; }
        }

        public Modbus.ReportServerID ReportServerID
        {
            get { return device.ReportServerID; }
            set { device.ReportServerID = value; }
        }

        public void ReadAllRegs()
        {
            device.ReadAllRegs();
        }

        /// <summary>
        /// DataContext is set after InitializeComponent so the XAML bindings resolve against the
        /// device. The factory tab starts both disabled and hidden.
        /// </summary>
        public Lora_T_Ti_Form()
        {
            InitializeComponent();
            DataContext = device;

            // Subscribes before any read is issued, so the RSSI dialog can open as soon as the
            // scan results arrive.
            device.FreqOfChannelsRcvdEvent += FreqOfChannelsRcvd;

            this.tabFactory.IsEnabled = false;
            this.tabFactory.Visibility = Visibility.Hidden;
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // No is passed as the default result, so the irreversible factory reset runs only
            // after an explicit Yes.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                device.ResetToFactoryDevice();
            }
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// SelectionChanged also bubbles up from selectors nested inside the tabs, so the
        /// OriginalSource check reacts only to tab switches of tabControlGeneral itself.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == this.tabControlGeneral)
            {
                if (tabSpecial.IsSelected)
                {
                    // Firmware gating on opening the special tab: below 326 the battery grid is
                    // hidden, and below 346 radio status is hidden and RSSI scanning is disabled.
                    // For example, FwVersion 330 keeps the battery grid but loses the radio status
                    // group.
                    if (device.ReportServerID.FwVersion < 326)
                    {
                        this.gridBattery.Visibility = Visibility.Hidden;
                    }
                    if (device.ReportServerID.FwVersion < 346)
                    {
                        this.gbRadioStatus.Visibility = Visibility.Hidden;
                        bScanRSSI.IsEnabled = false;
                    }
                }
            }
        }


        #region "Special Settings Region"
        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // No is the default here too, so a reboot needs an explicit Yes.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                device.RebootDevice();
            }
        }
        #endregion

        #region "General Settings Region"
        private void bReadLoraKeys_Click(object sender, RoutedEventArgs e)
        {
            device.ReadLoraKeys();
        }

        private void bReadTransmitterInfo_Click(object sender, RoutedEventArgs e)
        {
            device.ReadTransmitterInfo();
        }

        private void bReadMainParams_Click(object sender, RoutedEventArgs e)
        {
            device.ReadDeviceParams();
        }

        private void bWriteMainParams_Click(object sender, RoutedEventArgs e)
        {
            // The three thresholds are parsed from the text boxes before validation and passed to
            // WriteMainParams in min, max, hysteresis order.
            float thrMin = Converters.TextParser.GetFloat(this.tbThresholdMin.Text);
            float thrMax = Converters.TextParser.GetFloat(this.tbThresholdMax.Text);
            float thrHyst = Converters.TextParser.GetFloat(this.tbThresholdHyst.Text);
            // Only firmware 336 and older is checked, and the send time must be a whole multiple
            // of the measurement time. For example, send 600 with measure 60 leaves remainder 0
            // and the write goes ahead, while send 90 with measure 60 leaves 30, so an error is
            // shown and nothing is written.
            if (device.ReportServerID.FwVersion <= 336 && device.LoraSendTime % device.TransmitterMeasureTime != 0)
            {
                MessageBox.Show("Время передачи должно быть кратно времени измерения !", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            device.WriteMainParams(thrMin, thrMax, thrHyst);
        }


        private void bEnableVerifyMode_Click(object sender, RoutedEventArgs e)
        {
            device.SetVerifyMode(true);
        }
        private void bDisableVerifyMode_Click(object sender, RoutedEventArgs e)
        {
            device.SetVerifyMode(false);
        }
        private void bMakeMeasureAndSend_Click(object sender, RoutedEventArgs e)
        {
            device.MakeMeasureAndSend();
        }
        #endregion

        #region "Lora Settings"
        private void bReadLoraParams_Click(object sender, RoutedEventArgs e)
        {
            device.ReadLoraParams();
        }


        private void bWriteLoraParams_Click(object sender, RoutedEventArgs e)
        {
            device.WriteLoraParams();
        }
        #endregion

        #region "Transmitter Status"
        private void bReadDeviceStatus_Click(object sender, RoutedEventArgs e)
        {
            device.ReadDeviceStatus();
        }

        private void bReadTransmitterStatus_Click(object sender, RoutedEventArgs e)
        {
            device.ReadTransmitterStatus();
        }
        #endregion

        #region "Calibration ADC/DAC"

        private void bWriteAdcCalibration_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalcAdcCalibration_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bReadAdcCurrent4mA_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bReadAdcCurrent20mA_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bReadAdcStored_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion


        private void bSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            device.SaveSettings();
        }

        private void bWriteLoopParams_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bEnterBootloader_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bWriteLoraBand_Click(object sender, RoutedEventArgs e)
        {
            // A band change needs a reboot, so it is guarded by the same Yes/No confirmation with
            // No as the default.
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
            // Confirmation guards resetting the stored battery level to 100%.
            if (MessageBox.Show("Вы уверены что хотите сбросить текущее состояние батареи на 100% (данное действие необходимо только после замены на новую) ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                device.ResetBatteryStatus();
            }
        }

        private void bReadRadioStatus_Click(object sender, RoutedEventArgs e)
        {
            device.ReadRadioStatus();
        }

        /// <summary>
        /// async void lets the four-second wait run without freezing the UI. The button stays
        /// disabled during that time so repeated clicks cannot start overlapping scans.
        /// FreqOfChannelsRcvd also re-enables bScanRSSI once the results are shown.
        /// </summary>
        private async void bScanRSSI_Click(object sender, RoutedEventArgs e)
        {
            device.ReadAllRSSI();
            ((Button)sender).IsEnabled = false;
            await Task.Delay(4000);
            ((Button)sender).IsEnabled = true;
        }

        /// <summary>
        /// Runs when the device raises FreqOfChannelsRcvdEvent, possibly off the UI thread, so all
        /// UI work is marshalled through Dispatcher.Invoke. Because Invoke is synchronous and
        /// ShowDialog is modal, the raising thread waits until the user closes the dialog.
        /// </summary>
        private void FreqOfChannelsRcvd()
        {
            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                LorawanLBTRSSI_Form lorawanLbtDlg = new LorawanLBTRSSI_Form("", device.LoraLbtRSSI);
                lorawanLbtDlg.Owner = Application.Current.MainWindow;
                // Adds one chart series per entry in device.rssiInfo, built from that entry's
                // rssi, channel and freqString.
                foreach (Lora_T_Ti.RSSIInfo ch in device.rssiInfo)
                {
                    lorawanLbtDlg.AddSeries(ch.rssi, ch.channel, ch.freqString);
                }

                lorawanLbtDlg.ShowDialog();
                bScanRSSI.IsEnabled = true;
            });
        }

        #region "Archive Read"
        /// <summary>
        /// Handles every IsBusy change but acts only on the change to not-busy, which is taken as
        /// the end of an archive read.
        /// </summary>
        private void BYArchive_IsBusyChanged(object sender, EventArgs e)
        {
            if (!BYArchive.IsBusy)
            {
                Lora_T_Ti_Chart.SetTitle(String.Format("Архивные показания {0}", device.TransmitterUID));
                List<string> devices = new List<string>();
                // Min and Max throw on an empty sequence, so the chart work is guarded by this
                // count check.
                if (device.ArchiveRecords.Count != 0)
                {
                    // First pass: builds a "Type № SerialNumber" key for each record and registers
                    // each distinct key once as a chart device. The List.Contains check stops the
                    // same device from being added twice.
                    for (int i=0; i<device.ArchiveRecords.Count; i++)
                    {
                        string devType = string.Format("{0} № {1}", device.ArchiveRecords[i].Type, device.ArchiveRecords[i].SerialNumber);
                        bool isExist = devices.Contains(devType);
                        if (!isExist)
                        {
                            devices.Add(devType);
                            Lora_T_Ti_Chart.AddDevice(devType, devType);
                        }
                    }

                    //Calc range
                    double rangeMinYPv = device.ArchiveRecords.Min(x => x.Value);
                    double rangeMaxYPv = device.ArchiveRecords.Max(x => x.Value);
                    if (rangeMinYPv == rangeMaxYPv) 
                        rangeMaxYPv = rangeMinYPv + 1;
                    double rangeMinYPercent = device.ArchiveRecords.Min(x => x.Percent);
                    double rangeMaxYPercent = device.ArchiveRecords.Max(x => x.Percent);
                    if (rangeMinYPercent == rangeMaxYPercent) 
                        rangeMaxYPercent = rangeMinYPercent + 1;
                    double rangeMinYCurrent = device.ArchiveRecords.Min(x => x.Current);
                    double rangeMaxYCurrent = device.ArchiveRecords.Max(x => x.Current);
                    if (rangeMinYCurrent == rangeMaxYCurrent) 
                        rangeMaxYCurrent = rangeMinYCurrent + 1;

                    Lora_T_Ti_Chart.AddSeries("Значение PV", "PV", "YPv", OxyPlot.OxyColors.Red, rangeMinYPv, rangeMaxYPv);
                    Lora_T_Ti_Chart.AddSeries("Процент от диапазона измерения [%]", "%", "YPercent", OxyPlot.OxyColors.Blue, rangeMinYPercent, rangeMaxYPercent);
                    Lora_T_Ti_Chart.AddSeries("Ток [mA]", "Ток", "YCurrent", OxyPlot.OxyColors.Brown, rangeMinYCurrent, rangeMaxYCurrent);
                    // Second pass: each record adds three points (PV, percent, current) at its
                    // Time to the series of its device key, so the keys must match the first pass
                    // exactly.
                    for (int i=0; i<device.ArchiveRecords.Count; i++)
                    {
                        string devType = string.Format("{0} № {1}", device.ArchiveRecords[i].Type, device.ArchiveRecords[i].SerialNumber);
                        Lora_T_Ti_Chart.AddDataPoint(devType, "YPv", device.ArchiveRecords[i].Value, device.ArchiveRecords[i].Time);
                        Lora_T_Ti_Chart.AddDataPoint(devType, "YPercent", device.ArchiveRecords[i].Percent, device.ArchiveRecords[i].Time);
                        Lora_T_Ti_Chart.AddDataPoint(devType, "YCurrent", device.ArchiveRecords[i].Current, device.ArchiveRecords[i].Time);
                    }
                }
                // The time span comes from the first and last records in list order, so it depends
                // on that order. With fewer than two records there is no span, and the chart is
                // only refreshed.
                if (device.ArchiveRecords.Count >= 2)
                    Lora_T_Ti_Chart.SetDateRange(device.ArchiveRecords[0].Time, device.ArchiveRecords[device.ArchiveRecords.Count - 1].Time);
                else
                    Lora_T_Ti_Chart.UpdateChart();

                //table
                lvArchiveData.ItemsSource = device.ArchiveRecords;
                // The table's default view is sorted by Time, newest first. Items.Refresh then
                // redraws the list with that sort applied.
                ICollectionView view = CollectionViewSource.GetDefaultView(lvArchiveData.ItemsSource);
                view.SortDescriptions.Add(new System.ComponentModel.SortDescription("Time", System.ComponentModel.ListSortDirection.Descending));                
                lvArchiveData.Items.Refresh();
                Log.Add(Log.LOG_LEVEL_e.INFO, String.Format("Считывание архива завершено, доступно записей {0}", device.ArchiveRecords.Count));
            }
        }

        private void bCancelReadingArchive_Click(object sender, RoutedEventArgs e)
        {
            device.StopReadingArchive();
        }

        private void bReadAllArchive_Click(object sender, RoutedEventArgs e)
        {
            // Clears the chart before a new read so points from an earlier read are not mixed with
            // the new ones.
            Lora_T_Ti_Chart.Clear();
            device.StartReadingArchive();
        }

        /// <summary>
        /// Exports the archive table as shown on screen. Rows come from lvArchiveData.Items, so
        /// they follow the view's newest-first sort. Column names are taken from the GridView
        /// headers.
        /// </summary>
        private void bExportArchiveData_Click(object sender, RoutedEventArgs e)
        {
            // The suggested file name includes the transmitter UID.
            Microsoft.Win32.SaveFileDialog saveFileDlg = new Microsoft.Win32.SaveFileDialog();
            saveFileDlg.Filter = "Файл .CSV (*.csv)|*.csv";
            saveFileDlg.FileName = String.Format("Архив показаний Зав.№{0}.csv", device.TransmitterUID);
            if (saveFileDlg.ShowDialog() == true)
            {
                DataTable tab = new DataTable();
                foreach (GridViewColumn column in (lvArchiveData.View as GridView).Columns)
                {
                    tab.Columns.Add(column.Header.ToString());
                }
                foreach (var item in lvArchiveData.Items)
                {
                    // Values are passed by position, so their order must match the GridView column
                    // order. Value, Percent and Current use "N3": three decimals with the current
                    // culture's separators.
                    tab.Rows.Add(
                        ((Lora_T_Ti.ArchiveRecord)item).Time.ToString("dd.MM.yyyy HH:mm:ss"),
                        ((Lora_T_Ti.ArchiveRecord)item).Type,
                        ((Lora_T_Ti.ArchiveRecord)item).SerialNumber.ToString(),
                        ((Lora_T_Ti.ArchiveRecord)item).Status.ToString(),
                        ((Lora_T_Ti.ArchiveRecord)item).Value.ToString("N3"),
                        ((Lora_T_Ti.ArchiveRecord)item).ValueType.ToString(),
                        ((Lora_T_Ti.ArchiveRecord)item).Percent.ToString("N3"),
                        ((Lora_T_Ti.ArchiveRecord)item).Current.ToString("N3"),
                        ((Lora_T_Ti.ArchiveRecord)item).Battery.ToString(),
                        ((Lora_T_Ti.ArchiveRecord)item).ErrorFlags.ToString());
                }
                // Only failures while writing the file are caught, and they are shown to the user
                // as a message.
                try
                {
                    SaveArchiveToCSV(saveFileDlg.FileName, tab);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Writes the table as semicolon-separated text in the Windows-1251 code page, overwriting
        /// any existing file. The header row comes first, then one line per row.
        /// </summary>
        private void SaveArchiveToCSV(string filePath, DataTable table)
        {
            StreamWriter writer = new StreamWriter(filePath, false, Encoding.GetEncoding("Windows-1251"));
            int icolcount = table.Columns.Count;
            for (int i = 0; i < icolcount; i++)
            {
                // Writing a DataColumn prints its name here, because no expression is set on these
                // columns.
                writer.Write(table.Columns[i]);
                // The separator goes only between fields, so no line ends with a trailing
                // semicolon.
                if (i < icolcount - 1)
                {
                    writer.Write(";");
                }
            }
            writer.Write(writer.NewLine);
            foreach (DataRow dr in table.Rows)
            {
                for (int i = 0; i < icolcount; i++)
                {
                    // DBNull cells become empty fields, so the column count on each line stays the
                    // same.
                    if (!Convert.IsDBNull(dr[i]))
                    {
                        writer.Write(dr[i].ToString());
                    }
                    if (i < icolcount - 1)
                    {
                        writer.Write(";");
                    }
                }
                writer.Write(writer.NewLine);
            }
            // Closing flushes the buffered text to disk; without it the file could be left
            // incomplete.
            writer.Close();
        }
        #endregion
    }
}
