/*
 * Builds PDF microclimate reports from a device's archive records. The window limits its date
 * pickers to the span of the records. On generate, the user picks a file, and one of two builders
 * fills a GemBox document template and saves it as PDF. Both builders walk the chosen range day by
 * day, take that day's records with GetRecordsInDay and split them into fixed windows with
 * GetRecordsInInterval. For each window they write the record count and the mean temperature,
 * humidity, dew-point temperature and pressure. The detailed report fills a per-day page with
 * twelve two-hour windows, while the general report appends table rows for four three-hour windows
 * from 07:00 to 19:00.
 */
using GemBox.Document;
using GemBox.Document.Tables;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit;

namespace MainApp.Forms.PI002Devices
{
    /// <summary>
    /// Логика взаимодействия для PI002_Report.xaml
    /// </summary>
    public partial class PI002_Report : Window
    {
        /// <summary>
        /// Element type is not checked here: the constructor and GetRecordsInDay cast each element
        /// to HIDDevice.ArchiveRecord, and both builders need the list to be non-null.
        /// </summary>
        protected IList _records;
        protected string _model;
        protected int _serialNumber;
        /// <summary>
        /// Starting folder for the save dialog; the constructor fills it in.
        /// </summary>
        protected string _reportPath = "";
        public PI002_Report(IList Records, string Model, int SerialNumber)
        {
            InitializeComponent();
            // The license is registered before any DocumentModel in this window is loaded or
            // saved.
            ComponentInfo.SetLicense("GEMBOX-LICENSE-KEY-PLACEHOLDER");
            // CreateDirectory returns the folder even when it already exists, so this line both
            // creates the reports folder under the user's Documents folder on first use and yields
            // its full path.
            _reportPath = System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/PointConfigure/reports").FullName;
            _records = Records;
            _model = Model;
            _serialNumber = SerialNumber;
            // With zero or one record the pickers keep their XAML defaults and get no bounds.
            // Otherwise the first and last records' times become the default range, and the
            // Minimum/Maximum pairs stop the start from passing the end and keep both inside that
            // span.
            if ((_records != null) && (_records.Count > 1))
            {
                ReportStartDateTime.Value = ((HIDDevice.ArchiveRecord)_records[0]).Time;
                ReportStartDateTime.Minimum = ReportStartDateTime.Value;
                ReportEndDateTime.Value = ((HIDDevice.ArchiveRecord)_records[_records.Count - 1]).Time;
                ReportEndDateTime.Maximum = ReportEndDateTime.Value;
                ReportEndDateTime.Minimum = ReportStartDateTime.Value;
                ReportStartDateTime.Maximum = ReportEndDateTime.Value;
            }
        }
        /// <summary>
        /// The invalid file-name and path characters are joined into one regex character class,
        /// escaped so each one is taken literally. For example, on Windows "A/B:C" with replacement
        /// "_" becomes "A_B_C".
        /// </summary>
        protected string RemoveIllegalFileNameChars(string input, string replacement = "")
        {
            string regexString = new string(System.IO.Path.GetInvalidFileNameChars()) + new string(System.IO.Path.GetInvalidPathChars());
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(string.Format("[{0}]", System.Text.RegularExpressions.Regex.Escape(regexString)));
            return re.Replace(input, replacement);
        }

        /// <summary>
        /// Returns every record whose calendar date equals Date's, ignoring time of day, in list
        /// order. It scans the whole of _records on each call, once per reported day.
        /// </summary>
        protected List<HIDDevice.ArchiveRecord> GetRecordsInDay(DateTime Date)
        {
            var DevicesListInInterval = new List<HIDDevice.ArchiveRecord>();
            for (int i = 0; i < _records.Count; i++)
            {
                var rec = ((HIDDevice.ArchiveRecord)_records[i]);
                if (rec.Time.Year == Date.Year)
                {
                    if (rec.Time.Month == Date.Month)
                    {
                        if (rec.Time.Day == Date.Day)
                        {
                            DevicesListInInterval.Add(((HIDDevice.ArchiveRecord)_records[i]));
                        }
                    }
                }

            }
            return DevicesListInInterval;
        }
        /// <summary>
        /// Half-open window [Start, End): for 07:00–10:00, a record at 07:00:00 is kept and one at
        /// 10:00:00 is not. Input order is preserved.
        /// </summary>
        protected List<HIDDevice.ArchiveRecord> GetRecordsInInterval(DateTime Start, DateTime End, List<HIDDevice.ArchiveRecord> Records)
        {
            var InInterval = new List<HIDDevice.ArchiveRecord>();
            for (int i = 0; i < Records.Count; i++)
            {
                if ((Records[i].Time >= Start) & (Records[i].Time < End))
                {
                    InInterval.Add(Records[i]);
                }
            }
            return InInterval;
        }
        /// <summary>
        /// General report: one table block per day that has records. Each block has a date row and
        /// four rows for 07–10, 10–13, 13–16 and 16–19. Rows are cloned from prototype rows 1 to 5
        /// of the template's first table, and those prototypes are removed afterwards.
        /// </summary>
        protected async void CreateReportGeneral(DateTime Start, DateTime End, string Room, string FileName)
        {
            DateTime StartDateTime;
            DateTime StartDateTime1;
            // The check uses the raw picker values before they are cut to dates. A start of 10:00
            // and an end of 15:00 on the same day passes and reports that one day.
            if (Start >= End)
            {
                ShowError("Даты начала и окончания не должны совпадать или быть в обратном порядке");
                return;
            }
            else
            {
                StartDateTime = new DateTime(Start.Year, Start.Month, Start.Day);
            }
            // EndDateTime is midnight after the chosen end day, an exclusive bound. It is also the
            // date written into DATE_END.
            DateTime EndDateTime = new DateTime(End.Year, End.Month, End.Day); EndDateTime = EndDateTime.AddDays(1);
            DateTime now = DateTime.Now;
            string ReportDate = now.ToString("dd.MM.yyyy") + "г.";
            DocumentModel MultiPage, reportSingle;
            try
            {
                // Any exception while loading, not only a missing file, is reported as a missing
                // template.
                reportSingle = DocumentModel.Load("PI002_GeneralReportTemplate.tmpl", new DocxLoadOptions());
            }
            catch (Exception e)
            {
                ShowError("Шаблон отчета не найден" + "\r\n" + "Необходимо переустановить программу");
                return;
            }

            MultiPage = new DocumentModel();

            // Each bookmark's content is replaced with plain text. A bookmark name absent from the
            // template makes the indexer fail.
            reportSingle.Bookmarks["DEVICE"].GetContent(false).LoadText(_model);
            reportSingle.Bookmarks["SERIAL_NUMBER"].GetContent(false).LoadText(_serialNumber.ToString());
            reportSingle.Bookmarks["ROOM"].GetContent(false).LoadText(Room);
            reportSingle.Bookmarks["DATE_START"].GetContent(false).LoadText(StartDateTime.ToString("dd.MM.yyyy") + "г.");
            reportSingle.Bookmarks["DATE_END"].GetContent(false).LoadText(EndDateTime.ToString("dd.MM.yyyy") + "г.");

            // Only the first table in the document is filled. Row 0 is left in place, and rows 1
            // to 5 serve as the prototypes for the date row and the four window rows.
            Table table = reportSingle.GetChildElements(true, ElementType.Table).Cast<Table>().ToArray()[0];
            StartDateTime1 = new DateTime(StartDateTime.Year, StartDateTime.Month, StartDateTime.Day, 0, 0, 0, 0);
            int iDate = 0;
            // Worked range: start 03.05 14:00 and end 05.05 09:00 become 03.05 00:00 and 06.05
            // 00:00. That is 3 days, so the loop visits 03, 04 and 05.05.
            while (iDate < (EndDateTime - StartDateTime).TotalDays)
            {
                var dayRecords = GetRecordsInDay(StartDateTime1);
                if (dayRecords.Count == 0)
                {
                    // A day with no records produces no rows at all.
                    StartDateTime1 = StartDateTime1.AddDays(1); iDate += 1; continue;
                }
                // Row 1 is the date-row prototype. The clone is appended at the end, so the
                // prototypes keep their indexes 1 to 5 for the whole loop.
                table.Rows.Insert(table.Rows.Count, table.Rows[1].Clone(true));
                table.Rows[table.Rows.Count - 1].Cells[0].Blocks.Cast<Paragraph>(0).Content.LoadText(StartDateTime1.ToString("dd.MM.yyyy") + "г.");
                // The first window is 07:00–10:00. After four 3-hour steps the last one is
                // 16:00–19:00, so records before 07:00 or from 19:00 on do not appear in this
                // report.
                DateTime StartDateTime2 = new DateTime(StartDateTime1.Year, StartDateTime1.Month, StartDateTime1.Day, 7, 0, 0);
                DateTime EndDateTime2 = StartDateTime2.AddHours(3);
                float meanTemp = 0, meanHum = 0, meanTempTd = 0, meanPressure = 0;
                string sMeasCount = "-", sMeanTemp = "-", sMeanHum = "-", sMeanTempTd = "-", sMeanPressure = "-";
                for (int iDateTimeIntervals = 0; iDateTimeIntervals < 4; iDateTimeIntervals++)
                {
                    // The sums are reset at the start of each window so earlier windows do not add
                    // to it.
                    meanTemp = 0; meanHum = 0; meanTempTd = 0; meanPressure = 0;
                    // The end bound is exclusive, so a record stamped exactly 10:00:00 is counted
                    // in the 10–13 window only.
                    var dateTimeIntervalRecords = GetRecordsInInterval(StartDateTime2, EndDateTime2, dayRecords);

                    // An empty window shows "-" in all five cells rather than dividing by zero.
                    if (dateTimeIntervalRecords.Count == 0)
                    {
                        sMeasCount = "-";
                        sMeanTemp = "-";
                        sMeanHum = "-";
                        sMeanTempTd = "-";
                        sMeanPressure = "-";
                    }
                    else
                    {
                        for (int i = 0; i < dateTimeIntervalRecords.Count; i++)
                        {
                            meanTemp += dateTimeIntervalRecords[i].Temperature;
                            meanHum += dateTimeIntervalRecords[i].Humidity;
                            meanTempTd += dateTimeIntervalRecords[i].TemperatureDP;
                            meanPressure += dateTimeIntervalRecords[i].Pressure;
                        }
                        // Plain arithmetic mean in float, for example temperatures 20.0, 21.0 and
                        // 22.5 sum to 63.5, and 63.5 / 3 gives "21.17" under F2, with the current
                        // culture's decimal separator.
                        meanTemp /= dateTimeIntervalRecords.Count;
                        meanHum /= dateTimeIntervalRecords.Count;
                        meanTempTd /= dateTimeIntervalRecords.Count;
                        meanPressure /= dateTimeIntervalRecords.Count;
                        sMeasCount = dateTimeIntervalRecords.Count.ToString();
                        sMeanTemp = meanTemp.ToString("F2");
                        sMeanHum = meanHum.ToString("F2");
                        sMeanTempTd = meanTempTd.ToString("F2");
                        sMeanPressure = meanPressure.ToString("F2");
                    }

                    // Prototype rows 2 to 5 match windows 0 to 3, so each window row takes its own
                    // template formatting. Cell 0 of that row is left as cloned.
                    table.Rows.Insert(table.Rows.Count, table.Rows[iDateTimeIntervals + 2].Clone(true));
                    table.Rows[table.Rows.Count - 1].Cells[1].Blocks.Cast<Paragraph>(0).Content.LoadText(sMeasCount);
                    table.Rows[table.Rows.Count - 1].Cells[2].Blocks.Cast<Paragraph>(0).Content.LoadText(sMeanTemp);
                    table.Rows[table.Rows.Count - 1].Cells[3].Blocks.Cast<Paragraph>(0).Content.LoadText(sMeanHum);
                    table.Rows[table.Rows.Count - 1].Cells[4].Blocks.Cast<Paragraph>(0).Content.LoadText(sMeanTempTd);
                    table.Rows[table.Rows.Count - 1].Cells[5].Blocks.Cast<Paragraph>(0).Content.LoadText(sMeanPressure);
                    StartDateTime2 = StartDateTime2.AddHours(3);
                    EndDateTime2 = EndDateTime2.AddHours(3);


                }

                StartDateTime1 = StartDateTime1.AddDays(1);
                iDate += 1;
            }
            // The five prototypes sit at indexes 1 to 5. Each removal shifts the rest down, so
            // removing index 1 five times deletes them all and leaves row 0 and the generated
            // rows.
            table.Rows.RemoveAt(1);
            table.Rows.RemoveAt(1);
            table.Rows.RemoveAt(1);
            table.Rows.RemoveAt(1);
            table.Rows.RemoveAt(1);
            reportSingle.Bookmarks["REPORT_DATE"].GetContent(false).LoadText(DateTime.Now.ToString("dd.MM.yyyy") + "г.");
            PdfSaveOptions optionsPdf = new PdfSaveOptions();
            // The flags are OR-ed, so the PDF allows only the Modify permission.
            optionsPdf.Permissions = PdfPermissions.None | PdfPermissions.Modify;
            try
            {
                // The save runs on a thread-pool thread. After the await, execution returns to the
                // caller's WPF context, so the message box and log entry follow on the UI thread.
                await Task.Run(() => { reportSingle.Save(FileName, optionsPdf); });
                ShowInfo("Отчет с параметрами микроклимата создан");
                Log.Add(Log.LOG_LEVEL_e.INFO, "Отчет с параметрами микроклимата создан");
            }
            catch (Exception e)
            {
                ShowError(e.Message);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка создания отчета микроклимата");
            }
        }
        /// <summary>
        /// Detailed report: for each day that has records, the bookmarks of the one-page template
        /// are overwritten with that day's twelve two-hour windows. The page's sections are then
        /// copied into MultiPage, so the PDF gets one page set per day. Unlike the general report,
        /// this method saves synchronously.
        /// </summary>
        protected void CreateReportDetailed(DateTime Start, DateTime End, string Room, string FileName)
        {
            if (Start >= End)
            {
                ShowError("Даты начала и окончания не должны совпадать или быть в обратном порядке");
                return;
            }
            DateTime StartDateTime = new DateTime(Start.Year, Start.Month, Start.Day);
            // Exclusive bound at midnight after the chosen end day, so the end day itself is
            // included.
            DateTime EndDateTime = new DateTime(End.Year, End.Month, End.Day); EndDateTime = EndDateTime.AddDays(1);
            DateTime now = DateTime.Now;
            string ReportDate = now.ToString("dd.MM.yyyy") + "г.";
            DocumentModel oSingle, MultiPage;
            try
            {
                oSingle = DocumentModel.Load("PI002_ReportTemplate.tmpl", new DocxLoadOptions());
            }
            catch (Exception e)
            {
                ShowError("Шаблон отчета не найден" + "\r\n" + "Необходимо переустановить программу");
                return;
            }

            MultiPage = new DocumentModel();

            oSingle.Bookmarks["DEVICE"].GetContent(false).LoadText(_model);
            oSingle.Bookmarks["SERIAL_NUMBER"].GetContent(false).LoadText(_serialNumber.ToString());
            oSingle.Bookmarks["ROOM"].GetContent(false).LoadText(Room);
            oSingle.Bookmarks["REPORT_DATE"].GetContent(false).LoadText(ReportDate);

            // Midnight of the first day; this date moves forward one day per loop pass.
            DateTime StartDateTime1 = new DateTime(StartDateTime.Year, StartDateTime.Month, StartDateTime.Day, 0, 0, 0, 0);
            int iDate = 0;
            // Loop count is the whole number of days between the two midnights, e.g. 3 for 03.05
            // to 06.05 midnight.
            while (iDate < (EndDateTime - StartDateTime).TotalDays)
            {
                var dayRecords = GetRecordsInDay(StartDateTime1);
                if (dayRecords.Count == 0)
                {
                    // A day with no records adds no page.
                    StartDateTime1 = StartDateTime1.AddDays(1);
                    iDate += 1;
                    continue;
                }
                DateTime StartDateTime2 = StartDateTime1;
                // The windows run 00:00–02:00 through 22:00–24:00 and cover the whole day. They
                // map to bookmarks with suffixes 0 to 11, such as NUM0/T0 to NUM11/T11.
                DateTime EndDateTime2 = StartDateTime2.AddHours(2.0f);
                float meanTemp = 0, meanHum = 0, meanTempTd = 0, meanPressure = 0;
                for (int iDateTimeIntervals = 0; iDateTimeIntervals < 12; iDateTimeIntervals++)
                {
                    meanTemp = 0; meanHum = 0; meanTempTd = 0; meanPressure = 0;
                    // The end bound is exclusive, so a record exactly on a two-hour boundary adds
                    // to the later window only.
                    var dateTimeIntervalRecords = GetRecordsInInterval(StartDateTime2, EndDateTime2, dayRecords);
                    if (dateTimeIntervalRecords.Count == 0)
                    {
                        // An empty window gets an en dash in all five bookmarks. The bookmarks are
                        // rewritten every day, so no value carries over from the previous page.
                        oSingle.Bookmarks["NUM" + iDateTimeIntervals].GetContent(false).LoadText("–");
                        oSingle.Bookmarks["T" + iDateTimeIntervals].GetContent(false).LoadText("–");
                        oSingle.Bookmarks["RH" + iDateTimeIntervals].GetContent(false).LoadText("–");
                        oSingle.Bookmarks["DP" + iDateTimeIntervals].GetContent(false).LoadText("–");
                        oSingle.Bookmarks["P" + iDateTimeIntervals].GetContent(false).LoadText("–");
                    }
                    else
                    {
                        oSingle.Bookmarks["NUM" + iDateTimeIntervals].GetContent(false).LoadText(dateTimeIntervalRecords.Count.ToString());
                        for (int i = 0; i < dateTimeIntervalRecords.Count; i++)
                        {
                            meanTemp += dateTimeIntervalRecords[i].Temperature;
                            meanHum += dateTimeIntervalRecords[i].Humidity;
                            meanTempTd += dateTimeIntervalRecords[i].TemperatureDP;
                            meanPressure += dateTimeIntervalRecords[i].Pressure;
                        }
                        meanTemp /= dateTimeIntervalRecords.Count;
                        meanHum /= dateTimeIntervalRecords.Count;
                        meanTempTd /= dateTimeIntervalRecords.Count;
                        meanPressure /= dateTimeIntervalRecords.Count;
                        oSingle.Bookmarks["T" + iDateTimeIntervals].GetContent(false).LoadText(meanTemp.ToString("F2"));
                        oSingle.Bookmarks["RH" + iDateTimeIntervals].GetContent(false).LoadText(meanHum.ToString("F2"));
                        oSingle.Bookmarks["DP" + iDateTimeIntervals].GetContent(false).LoadText(meanTempTd.ToString("F2"));
                        oSingle.Bookmarks["P" + iDateTimeIntervals].GetContent(false).LoadText(meanPressure.ToString("F2"));
                    }
                    StartDateTime2 = StartDateTime2.AddHours(2);
                    EndDateTime2 = EndDateTime2.AddHours(2);

                }

                // DATE is written after the windows and before the import, so each copied page
                // carries its own day.
                oSingle.Bookmarks["DATE"].GetContent(false).LoadText(StartDateTime1.ToString("dd.MM.yyyy") + "г.");
                foreach (var item in oSingle.Sections)
                {
                    // Import copies the template's current sections, with the bookmark text just
                    // written, into MultiPage. Later edits to oSingle do not change the copied
                    // pages.
                    var imported = MultiPage.Import(item, true, false);
                    MultiPage.Sections.Add(imported);
                }
                StartDateTime1 = StartDateTime1.AddDays(1);
                iDate += 1;
            }
            PdfSaveOptions optionsPdf = new PdfSaveOptions();
            optionsPdf.Permissions = PdfPermissions.None | PdfPermissions.Modify;
            try
            {
                // If every day in the range had no records, MultiPage has no sections when it is
                // saved.
                MultiPage.Save(FileName, optionsPdf);
                ShowInfo("Отчет с параметрами микроклимата создан");
                Log.Add(Log.LOG_LEVEL_e.INFO, "Отчет с параметрами микроклимата создан");
            }
            catch (Exception e)
            {
                ShowError(e.Message);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка создания отчета микроклимата");
            }
        }
        /// <summary>
        /// The dialog's default file name comes from the room and dates. The builders get the raw
        /// picker values and do their own truncation and range check; tStart and tEnd are used only
        /// for the name.
        /// </summary>
        private void bGenerateReport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Файл PDF (*.pdf)|*.pdf";
            DateTime tStart; DateTime tStart1 = ReportStartDateTime.Value ?? DateTime.Now; tStart = new DateTime(tStart1.Year, tStart1.Month, tStart1.Day);
            // tEnd is the day after the chosen end date, so a range of 03.05–05.05 suggests a name
            // ending in "_03.05.yyyy_06.05.yyyy".
            DateTime tEnd; DateTime tEnd1 = ReportEndDateTime.Value ?? DateTime.Now; tEnd = new DateTime(tEnd1.Year, tEnd1.Month, tEnd1.Day); tEnd = tEnd.AddDays(1);
            // An empty room field becomes "Не задано" in both the file name and the ROOM bookmark.
            string Room = (tbRoom.Text == "") ? "Не задано" : tbRoom.Text;
            saveFileDialog.InitialDirectory = _reportPath;
            saveFileDialog.FileName = RemoveIllegalFileNameChars("Отчет о микроклимате " + Room + "_" + tStart.ToString("dd.MM.yyyy") + "_" + tEnd.ToString("dd.MM.yyyy"), "_");
            if (saveFileDialog.ShowDialog() == true)
            {
                // Only the file-name part is cleaned again, since the user may have typed illegal
                // characters. The chosen directory is kept and joined with "/".
                string fileName = RemoveIllegalFileNameChars(System.IO.Path.GetFileName(saveFileDialog.FileName), "_");
                string path = System.IO.Path.GetDirectoryName(saveFileDialog.FileName) + "/" + fileName;
                CreateReportIndicator.IsBusy = true;
                // If the radio button's IsChecked is null, the detailed report is chosen.
                if (rbDelailedReport.IsChecked ?? true)
                {
                    CreateReportDetailed(ReportStartDateTime.Value ?? DateTime.Now, ReportEndDateTime.Value ?? DateTime.Now, Room, path);
                }
                else
                {
                    CreateReportGeneral(ReportStartDateTime.Value ?? DateTime.Now, ReportEndDateTime.Value ?? DateTime.Now, Room, path);
                }
                CreateReportIndicator.IsBusy = false;
            }
        }

        private void ShowError(string msg)
        {
            Xceed.Wpf.Toolkit.MessageBox.Show(msg, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        private void ShowInfo(string msg)
        {
            Xceed.Wpf.Toolkit.MessageBox.Show(msg, "Информация", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
