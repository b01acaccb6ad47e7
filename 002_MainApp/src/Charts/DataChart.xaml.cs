/*
 * Plots several value series against one shared date-time axis with OxyPlot, giving each series
 * its own value axis on the left, with each new axis stacked on the next tier. Callers add series
 * with AddSeries, pass points by axis key to AddDataPoint, then call UpdateChart to redraw.
 * SeriesParams, _linearAxes and _lineSeries grow and shrink together, so index i names the same
 * series in all three. SetDateRange and the two pickers narrow the visible time window; a picker
 * change also rescales each value axis to the points inside that window. A custom mouse
 * manipulator takes over the left button and shows a tracker that lists every visible series'
 * value at one time position through DataChartTrackerHitResult.
 */
using System;
using Xceed.Wpf.Toolkit;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Text.RegularExpressions;
using OxyPlot.Wpf;
using Microsoft.Win32;
using System.Collections.ObjectModel;

namespace MainApp.Charts
{
    /// <summary>
    /// Interaction logic for DataChart.xaml
    /// </summary>
    public partial class DataChart : System.Windows.Controls.UserControl
    {
        #region Public properties

        /// <summary>
        /// Данные для отображения на графике
        /// </summary>
        public PlotModel DataChartModel
        {
            get { return _dataChartModel; }
            protected set { _dataChartModel = value; }
        }

        /// <summary>
        /// Дата и время начала диапазона для отображения
        /// </summary>
        public DateTime DisplayFrom { get; set; }

        /// <summary>
        /// Дата и время конца диапазона для отображения
        /// </summary>
        public DateTime DisplayTo { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Until AddSeries runs, the model holds only the Date axis, and DisplayFrom and DisplayTo
        /// are only stored.
        /// </summary>
        public DataChart()
        {
            InitializeComponent();

            this.DataContext = this;

            // Left-button presses, plain or with Shift or Alt, are unbound, and the plain left
            // press is rebound to DataChartTrackerManipulator, so dragging with the left button
            // drives the tracker.
            var actualController = ChartView.ActualController;
            actualController.UnbindMouseDown(OxyMouseButton.Left);
            actualController.UnbindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Shift);
            actualController.UnbindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Alt);
            actualController.BindMouseDown(OxyMouseButton.Left, new DelegatePlotCommand<OxyMouseDownEventArgs>((view, controller, args) => controller.AddMouseManipulator(view, new DataChartTrackerManipulator(view), args)));

            // AddMonths keeps the day of month where it can and clamps it otherwise, so the 31st
            // becomes the last day of a shorter month; the times are then cut to midnight.
            var date = DateTime.Now;
            var t = date.AddMonths(-1);
            var future = date.AddMonths(1);
            DisplayFrom = new DateTime(t.Year, t.Month, t.Day, 0, 0, 0);
            DisplayTo = new DateTime(future.Year, future.Month, future.Day, 0, 0, 0);

            // The items control named Series gets one entry per SeriesParams item and follows the
            // changes that AddSeries and Clear make, because the source is an
            // ObservableCollection.
            Series.ItemsSource = SeriesParams;

            DataChartModel.IsLegendVisible = false;
            DataChartModel.Title = "";

            AddDateTimeAxis();
        }

        /// <summary>
        /// The key "Date" is how UpdateDateTimeAxis finds this axis, so Clear must re-add it after
        /// removing all axes.
        /// </summary>
        void AddDateTimeAxis()
        {
            DataChartModel.Axes.Add(new DateTimeAxis()
            {
                Position = AxisPosition.Bottom,
                Title = "Дата и время",
                Key = "Date",
                MajorGridlineStyle = LineStyle.Dash,
                StringFormat = "dd.MM.yyyy\r\nHH:mm:ss"
            });
        }

        /// <summary>
        /// Добавление новой серии на график
        /// </summary>
        /// <param name="LongName">Длинное наименование</param>
        /// <param name="ShortName">Короткое наименование</param>
        /// <param name="Key">Ключ для добавления данных</param>
        /// <param name="ChartColor">Цвет линии на графике, заголовка и разметки оси</param>
        /// <param name="Minimum">Минимальное возможное значение</param>
        /// <param name="Maximum">Максимальное возможное значение</param>
        public void AddSeries(string LongName, string ShortName, string Key, OxyColor ChartColor, double Minimum, double Maximum)
        {
            // The OxyColor is copied channel by channel into a WPF Color for the list entry, and
            // every new series starts visible.
            SeriesParams.Add(new DataChartSeriesParams(LongName, ShortName, true, System.Windows.Media.Color.FromArgb(ChartColor.A, ChartColor.R, ChartColor.G, ChartColor.B)));

            // The pan and zoom limits reach half the range beyond each end, so Minimum 0 and
            // Maximum 100 give absolute limits of -50 and 150.
            _linearAxes.Add(new LinearAxis()
            {
                Position = AxisPosition.Left,
                PositionTier = _positionTier,                
                Title = LongName,
                Key = Key,
                TitleColor = ChartColor,
                TextColor = ChartColor,
                Minimum = Minimum,
                Maximum = Maximum,
                AbsoluteMinimum = Minimum - (Maximum - Minimum) / 2,
                AbsoluteMaximum = (Maximum - Minimum) / 2 + Maximum,
                MajorGridlineStyle = LineStyle.Dash,
                MajorGridlineColor = ChartColor
            });

            // YAxisKey links this series to the axis just built with the same Key.
            _lineSeries.Add(new LineSeries
            {
                Title = LongName,
                YAxisKey = Key,
                Color = ChartColor,
                CanTrackerInterpolatePoints = true
            });

            // Appending to the end of both ArrayLists and SeriesParams keeps the indexes aligned.
            // AddDataPoint, UpdateYAxis and the visibility and color handlers depend on that
            // alignment.
            _positionTier++;

            DataChartModel.Axes.Add((LinearAxis)_linearAxes[_linearAxes.Count - 1]);
            DataChartModel.Series.Add((LineSeries)_lineSeries[_lineSeries.Count - 1]);

            DataChartModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Добавляет точку по указанному ключу
        /// </summary>
        /// <param name="key">Ключ линейной оси</param>
        /// <param name="value">Добавляемое значение</param>
        public void AddDataPoint(string key, float value, DateTime time)
        {
            // The index of the first axis whose Key matches is used as the index into _lineSeries.
            // An unknown key, or a chart with no series, drops the point without notice.
            int seriesNumber = -1;

            if (_linearAxes.Count == 0)
            {
                return;
            }

            for (int i = 0; i < _linearAxes.Count; i++)
            {
                if (((LinearAxis)_linearAxes[i]).Key == key)
                {
                    seriesNumber = i;
                    break;
                }
            }

            // The time is stored as a DateTimeAxis value so the point lines up with the Date axis.
            // Points are appended, not sorted, and the tracker's search expects them in ascending
            // time order; they are drawn only after UpdateChart or another invalidation.
            if (seriesNumber != -1 )
            {
                ((LineSeries)_lineSeries[seriesNumber]).Points.Add(new DataPoint(DateTimeAxis.ToDouble(time), value));
            }
        }

        /// <summary>
        /// Обновление и автомасштабирование графика
        /// </summary>
        public void UpdateChart()
        {
            DataChartModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Установка заголовка графика
        /// </summary>
        public void SetTitle(string title)
        {
            DataChartModel.Title = title;
        }
        #endregion
        #region Protected fields

        protected PlotModel _dataChartModel = new PlotModel();
        /// <summary>
        /// This is the tier the next AddSeries axis takes. It only grows until Clear sets it back.
        /// </summary>
        protected int _positionTier = 0;
        /// <summary>
        /// These ArrayLists hold LinearAxis and LineSeries objects without a type, which is why
        /// every use needs a cast.
        /// </summary>
        protected ArrayList _linearAxes = new ArrayList();
        protected ArrayList _lineSeries = new ArrayList();
        /// <summary>
        /// It is the loop bound in the visibility and color handlers, so it must never hold more
        /// entries than _lineSeries or _linearAxes.
        /// </summary>
        protected ObservableCollection<DataChartSeriesParams> SeriesParams = new ObservableCollection<DataChartSeriesParams>();
        #endregion
        #region Private methods

        /// <summary>
        /// Every series is resynced from SeriesParams[i].IsVisible, not only the one that was
        /// clicked. An entry with IsVisible false hides both its line and its axis, and the tracker
        /// then skips it.
        /// </summary>
        private void CbVisible_Checked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < SeriesParams.Count; i++)
            {
                ((LineSeries)_lineSeries[i]).IsVisible = SeriesParams[i].IsVisible;
                ((LinearAxis)_linearAxes[i]).IsAxisVisible = SeriesParams[i].IsVisible;
            }

            UpdateChart();
        }

        /// <summary>
        /// This does the same full resync as CbVisible_Checked, because the loop reads each entry's
        /// current state.
        /// </summary>
        private void CbVisible_Unchecked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < SeriesParams.Count; i++)
            {
                ((LineSeries)_lineSeries[i]).IsVisible = SeriesParams[i].IsVisible;
                ((LinearAxis)_linearAxes[i]).IsAxisVisible = SeriesParams[i].IsVisible;
            }

            UpdateChart();
        }

        /// <summary>
        /// Each entry's ChartColor is converted back to an OxyColor channel by channel and applied
        /// to the line, the axis title, the tick labels and the grid lines.
        /// </summary>
        private void CPLineColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            for (int i = 0; i < SeriesParams.Count; i++)
            {
                ((LineSeries)_lineSeries[i]).Color = OxyColor.FromArgb(SeriesParams[i].ChartColor.A, SeriesParams[i].ChartColor.R, SeriesParams[i].ChartColor.G, SeriesParams[i].ChartColor.B);
                ((LinearAxis)_linearAxes[i]).TitleColor = OxyColor.FromArgb(SeriesParams[i].ChartColor.A, SeriesParams[i].ChartColor.R, SeriesParams[i].ChartColor.G, SeriesParams[i].ChartColor.B);
                ((LinearAxis)_linearAxes[i]).TextColor = OxyColor.FromArgb(SeriesParams[i].ChartColor.A, SeriesParams[i].ChartColor.R, SeriesParams[i].ChartColor.G, SeriesParams[i].ChartColor.B);
                ((LinearAxis)_linearAxes[i]).MajorGridlineColor = OxyColor.FromArgb(SeriesParams[i].ChartColor.A, SeriesParams[i].ChartColor.R, SeriesParams[i].ChartColor.G, SeriesParams[i].ChartColor.B);
            }
            
            UpdateChart();
        }

        /// <summary>
        /// The chart as currently shown is rendered to a bitmap and put on the clipboard, then the
        /// action is logged at INFO level.
        /// </summary>
        private void CopyToClipboard()
        {
            Clipboard.SetImage(ChartView.ToBitmap());
            Log.Add(Log.LOG_LEVEL_e.INFO, "График скопирован в буфер обмена");
        }

        private void BCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            CopyToClipboard();
        }

        private void Menu_CopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            CopyToClipboard();
        }

        /// <summary>
        /// All invalid file-name and path characters are passed through Regex.Escape into one
        /// character class, and every match is replaced. With replacement "_", a title "a/b"
        /// becomes "a_b".
        /// </summary>
        private string RemoveIllegalFileNameChars(string input, string replacement = "")
        {
            var regexSearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            var r = new Regex(string.Format("[{0}]", Regex.Escape(regexSearch)));
            return r.Replace(input, replacement);
        }

        private void ExportToPng()
        {
            // The suggested file name is the chart title with invalid characters replaced by "_".
            // Nothing is written or logged if the dialog is cancelled.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Изображение PNG (*.png)|*.png";
            dialog.FileName = RemoveIllegalFileNameChars(DataChartModel.Title, "_");

            if (dialog.ShowDialog() == true)
            {
                // The image is always 1920x1080 pixels at 96 dpi, whatever the control's size on
                // screen.
                PngExporter.Export(ChartView.ActualModel, dialog.FileName, 1920, 1080, 96);
                Log.Add(Log.LOG_LEVEL_e.INFO, "График экспортирован в PNG");
            }
        }

        private void BExportToPng_Click(object sender, RoutedEventArgs e)
        {
            ExportToPng();
        }

        private void Menu_ExportToPng_Click(object sender, RoutedEventArgs e)
        {
            ExportToPng();
        }

        private void ResetScale()
        {
            // ResetAllAxes drops the user's zoom and pan, so each value axis goes back to the
            // Minimum and Maximum last set by AddSeries or UpdateYAxis.
            DataChartModel.ResetAllAxes();
            UpdateChart();
            Log.Add(Log.LOG_LEVEL_e.INFO, "Сброшен масштаб отображения графика");
        }

        private void Menu_ResetScale_Click(object sender, RoutedEventArgs e)
        {
            ResetScale();
        }

        private void BResetScale_Click(object sender, RoutedEventArgs e)
        {
            ResetScale();
        }

        /// <summary>
        /// Очищает график
        /// </summary>
        public void Clear()
        {
            // The model and the parallel lists are emptied together so their indexes stay aligned.
            // DisplayFrom and DisplayTo are kept, but they are not applied to the new Date axis.
            DataChartModel.Axes.Clear();
            DataChartModel.Series.Clear();

            _linearAxes.Clear();
            _lineSeries.Clear();

            SeriesParams.Clear();

            DataChartModel.ResetAllAxes();
            // _positionTier is reset, so axes added after Clear start again at the first tier.
            _positionTier = 0;
            AddDateTimeAxis();

            UpdateChart();
        }
        
        /// <summary>
        /// DisplayFrom and DisplayTo become both the visible range and the pan and zoom limits of
        /// the Date axis, so the user cannot scroll outside the chosen window. If From is not
        /// strictly earlier than To, the axis is left as it was.
        /// </summary>
        void UpdateDateTimeAxis()
        {
            if(DateTime.Compare(DisplayFrom, DisplayTo) < 0)
            {
                DataChartModel.Axes.OfType<DateTimeAxis>().FirstOrDefault(a => a.Key == "Date").Minimum = DateTimeAxis.ToDouble(DisplayFrom);
                DataChartModel.Axes.OfType<DateTimeAxis>().FirstOrDefault(a => a.Key == "Date").Maximum = DateTimeAxis.ToDouble(DisplayTo);
                DataChartModel.Axes.OfType<DateTimeAxis>().FirstOrDefault(a => a.Key == "Date").AbsoluteMinimum = DateTimeAxis.ToDouble(DisplayFrom);
                DataChartModel.Axes.OfType<DateTimeAxis>().FirstOrDefault(a => a.Key == "Date").AbsoluteMaximum = DateTimeAxis.ToDouble(DisplayTo);
                
                UpdateChart();
            }
        }

        /// <summary>
        /// Установка диапазона диаграммы, приводит к вызову методов обновления интерфейса
        /// </summary>
        public void SetDateRange(DateTime from, DateTime to)
        {
            // The picker handlers are detached while Value, Minimum and Maximum change, so those
            // changes do not run them, and UpdateYAxis is therefore skipped here. The handlers are
            // reattached at the end.
            DTPFrom.ValueChanged -= DTPFrom_ValueChanged;
            DTPTo.ValueChanged -= DTPTo_ValueChanged;
            // обнуляем секунды
            DateTime dtFrom = new DateTime(from.Year, from.Month, from.Day, from.Hour, from.Minute, 0);
            // For example, 10:15:42.5 is stored as 10:15:00.
            DateTime dtTo = new DateTime(to.Year, to.Month, to.Day, to.Hour, to.Minute, 0);

            // Both pickers are given the same bounds, so the user can only narrow the window
            // inside the range passed here.
            DisplayFrom = dtFrom;
            DTPFrom.Value = dtFrom;
            DTPFrom.Minimum = dtFrom;
            DTPFrom.Maximum = dtTo;

            DisplayTo = dtTo;
            DTPTo.Value = dtTo;
            DTPTo.Minimum = dtFrom;
            DTPTo.Maximum = dtTo;            

            UpdateDateTimeAxis();
            DTPFrom.ValueChanged += DTPFrom_ValueChanged;
            DTPTo.ValueChanged += DTPTo_ValueChanged;
        }

        /// <summary>
        /// Обработчик изменение данных в элементе выбора начала диапазона
        /// </summary>
        private void DTPFrom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // обнуляем секунды
            if (!DTPFrom.Value.HasValue)
            {
                return;
            }
            // A cleared picker is ignored. The value axes are rescaled to the points inside the
            // new window before the Date axis is moved.
            DateTime dt = DTPFrom.Value.Value;
            dt = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);

            DisplayFrom = dt;
            UpdateYAxis();
            UpdateDateTimeAxis();
        }

        /// <summary>
        /// Обработчик изменение данных в элементе выбора конца диапазона
        /// </summary>
        private void DTPTo_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // обнуляем секунды
            if (!DTPTo.Value.HasValue)
            {
                return;
            }
            // This mirrors DTPFrom_ValueChanged for the end of the window, so 18:30:59 is stored
            // as 18:30:00.
            DateTime dt = DTPTo.Value.Value;
            dt = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);

            DisplayTo = dt;
            UpdateYAxis();
            UpdateDateTimeAxis();
        }

        /// <summary>
        /// Обновление вертикальной оси
        /// </summary>
        private void UpdateYAxis()
        {
            // For each series, the points inside DisplayFrom..DisplayTo, both ends included, set
            // its axis to their lowest and highest values, with limits half that span beyond each
            // end. Values from 2 to 10 give the range 2..10 and limits -2..14, and a flat 5 gives
            // 4..6 and limits 3..7. A series with no points in the window keeps its old range.
            double min = 0, max = 0;
            double rangeStart = DateTimeAxis.ToDouble(DisplayFrom);
            double rangeEnd = DateTimeAxis.ToDouble(DisplayTo);

            for (int i = 0; i < _lineSeries.Count; i++)
            {
                var pointsInRange = ((LineSeries)_lineSeries[i]).Points.FindAll(p => (p.X >= rangeStart) && (p.X <= rangeEnd));

                if(pointsInRange?.Count > 0)
                {
                    min = pointsInRange[0].Y; max = pointsInRange[0].Y;
                    min = pointsInRange.Min(p => p.Y < min ? p.Y : min);
                    max = pointsInRange.Max(p => p.Y > max ? p.Y : max);
                    // A flat curve gets one unit either side, so its axis keeps a range.
                    if (max == min)
                    {
                        min -= 1;
                        max += 1;
                    }

                    ((LinearAxis)_linearAxes[i]).Minimum = min;
                    ((LinearAxis)_linearAxes[i]).Maximum = max;
                    ((LinearAxis)_linearAxes[i]).AbsoluteMinimum = min - (max - min) / 2;
                    ((LinearAxis)_linearAxes[i]).AbsoluteMaximum = (max - min) / 2 + max;
                }
            }
        }
        #endregion

        /// <summary>
        /// Параметры серии для отображения в списке серий
        /// </summary>
        protected class DataChartSeriesParams
        {
            public string LongName { get; set; }

            public string ShortName { get; set; }

            /// <summary>
            /// The visibility handlers read this back to show or hide the matching line and axis.
            /// </summary>
            public bool IsVisible { get; set; }

            /// <summary>
            /// CPLineColor_SelectedColorChanged reads this and copies it onto the matching series
            /// and axis.
            /// </summary>
            public System.Windows.Media.Color ChartColor { get; set; }

            public DataChartSeriesParams(string LongName, string ShortName, bool IsVisible, System.Windows.Media.Color color)
            {
                this.LongName = LongName;
                this.ShortName = ShortName;
                this.IsVisible = IsVisible;
                ChartColor = color;
            }

            public DataChartSeriesParams()
            {
            }
        }
    }

    /// <summary>
    /// Результат срабатывания трекера на графике
    /// </summary>
    public class DataChartTrackerHitResult : TrackerHitResult
    {
        /// <summary>
        /// Values and Descriptions follow the order of the model's Series collection. A skipped
        /// series keeps 0 in Values and null in Descriptions.
        /// </summary>
        public double[] Values
        {
            get;
            private set;
        }

        public string[] Descriptions
        {
            get;
            private set;
        }

        public DateTime Time
        {
            get;
            private set;
        }

        /// <summary>
        /// The indexer is emitted under the name ValueString. It formats the title, a colon and the
        /// value with at most three decimals in the current culture, so 12.3456 under title T gives
        /// "T: 12.346". A skipped series gives an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("ValueString")]
        public string this[int index]
        {
            get
            {
                if (Descriptions[index] != null)
                {
                    return Descriptions[index] + ": " + String.Format("{0:0.###}", Values[index]);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// The arrays are kept by reference, so later changes the caller makes to them show
        /// through.
        /// </summary>
        public DataChartTrackerHitResult(double[] values, string[] descriptions, DateTime time)
        {
            Values = values;
            Descriptions = descriptions;
            Time = time;
        }
    }

    /// <summary>
    /// Манипулятор-трекер для графиков
    /// </summary>
    public class DataChartTrackerManipulator : MouseManipulator
    {
        /// <summary>
        /// This is the series that picks the time under the pointer. Started sets it and Completed
        /// clears it.
        /// </summary>
        private DataPointSeries currentSeries;

        public DataChartTrackerManipulator(IPlotView plotView) : base(plotView)
        {
        }

        /// <summary>
        /// Ending a drag marks the event handled, forgets the tracked series and hides the tracker.
        /// </summary>
        public override void Completed(OxyMouseEventArgs e)
        {
            base.Completed(e);
            e.Handled = true;
            this.currentSeries = null;
            this.PlotView.HideTracker();
        }

        /// <summary>
        /// This runs on every mouse move during a drag and once on the press through Started. With
        /// no tracked series it hides the tracker; outside the plot area, or with no model, it
        /// leaves the tracker as it is.
        /// </summary>
        public override void Delta(OxyMouseEventArgs e)
        {
            base.Delta(e);
            e.Handled = true;

            if(this.currentSeries == null)
            {
                this.PlotView.HideTracker();
                return;
            }

            var m = this.PlotView.ActualModel;

            if(m == null)
            {
                return;
            }

            OxyRect plotArea = m.PlotArea;
            if (!plotArea.Contains(e.Position.X, e.Position.Y))
            {
                return;
            }
            
            // The pointer position becomes an X value on the series' time scale, and the first
            // point at or after it is chosen.
            var time = this.currentSeries.InverseTransform(e.Position).X;

            var points = this.currentSeries.Points;

            var nearestPoint = points.FirstOrDefault(d => d.X >= time);

            // FirstOrDefault returns a DataPoint with X and Y both 0 when no point lies at or
            // after the pointer, for example past the last point, and then no tracker is shown.
            if (nearestPoint.X != 0.0 || nearestPoint.Y != 0.0)
            {
                // The same index is used for every series below, so all series must hold the same
                // number of points and share timestamps; a series too short for the index is left blank.
                var index = points.IndexOf(nearestPoint);
                // Each model series is cast to DataPointSeries and read at one shared index. i
                // advances for every series, shown or not, so array positions match the model's
                // Series order.
                var serieses = this.PlotView.ActualModel.Series.Cast<DataPointSeries>();
                double[] values = new double[this.PlotView.ActualModel.Series.Count];
                string[] descriptions = new string[this.PlotView.ActualModel.Series.Count];
                int i = 0;

                DateTime time2 = new DateTime(1899, 12, 30);
                // The time is taken from the point found in the tracked series.
                time2 = time2.AddDays(nearestPoint.X);

                foreach (var series in serieses)
                {
                    if (series.IsVisible && index < series.Points.Count)
                    {
                        values[i] = series.Points[index].Y;
                        descriptions[i++] = series.Title;
                    }
                    else
                    {
                        descriptions[i++] = null;
                    }
                }

                // Without an X axis the chosen point cannot be placed on screen, so no tracker is
                // shown.
                if (this.XAxis == null)
                {
                    return;
                }

                // The tracker takes the chosen point's horizontal position but the pointer's
                // height, so it snaps to the data time while following the mouse vertically.
                ScreenPoint hitPoint = this.XAxis.Transform(nearestPoint.X, nearestPoint.Y, this.currentSeries.YAxis);
                hitPoint = new ScreenPoint(hitPoint.X, e.Position.Y);
                var result = new DataChartTrackerHitResult(values, descriptions, time2)
                {
                    Series = this.currentSeries,
                    DataPoint = nearestPoint,
                    Index = index,
                    Item = nearestPoint,
                    Position = hitPoint,
                    PlotModel = this.PlotView.ActualModel
                };

                this.PlotView.ShowTracker(result);
            }
        }

        /// <summary>
        /// Started picks the first visible series. It gets null if none is visible or that series
        /// is not a DataPointSeries. Delta then runs at once so the tracker appears on the press
        /// itself.
        /// </summary>
        public override void Started(OxyMouseEventArgs e)
        {
            base.Started(e);
            this.currentSeries = this.PlotView?.ActualModel?.Series.FirstOrDefault(s => s.IsVisible) as DataPointSeries;
            this.Delta(e);
        }
    }
}
