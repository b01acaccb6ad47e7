/*
 * Plots sensor readings from several devices on one OxyPlot chart, showing one device at a time
 * over a shared time axis. Callers register devices with AddDevice, then curves with AddSeries.
 * Each curve gets a template series and axis in _lineSeries and _linearAxes, plus its own copy in
 * every device already registered, and all of these share index i with SeriesParams. AddDataPoint
 * fills only the per-device copies. Picking a device in the Devices list swaps that device's
 * series and axes into the model and the template lists. The date pickers narrow the visible time
 * window and rescale the selected device's value axes to the points inside it.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Text.RegularExpressions;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using Microsoft.Win32;

namespace MainApp.Charts
{      
    public partial class MultipleDevicesDataChart : UserControl
    {
        /// <summary>
        /// Holds every axis and series on screen; all methods edit it directly and redraw it
        /// through UpdateChart.
        /// </summary>
        protected PlotModel _multipleDevicesdataChartModel = new PlotModel();
        public PlotModel MultipleDevicesDataChartModel
        {
            get { return _multipleDevicesdataChartModel; }
            protected set { _multipleDevicesdataChartModel = value; }
        }
        /// <summary>
        /// Entry i of both lists belongs to SeriesParams[i]. After a device is chosen they hold
        /// that device's objects, so color and visibility changes reach the curves on screen.
        /// </summary>
        protected List<LinearAxis> _linearAxes = new List<LinearAxis>();
        protected List<Series> _lineSeries = new List<Series>();
        /// <summary>
        /// Counts curves added since the last Clear. Each new value axis takes the next tier, so
        /// the left axes stand side by side instead of overlapping.
        /// </summary>
        protected int _positionTier;

        /// <summary>
        /// Per-curve state shown in the Series list: names, a visibility flag and a WPF color,
        /// which UpdateSeriesVisibleState and UpdateSeriesColor copy onto the plot objects.
        /// </summary>
        protected class DataChartSeriesParams
        {
            public string LongName { get; set; }
            public string ShortName { get; set; }
            public bool IsVisible { get; set; }
            public Color ChartColor { get; set; }

            public DataChartSeriesParams(string LongName, string ShortName, bool IsVisible, Color color)
            {
                this.LongName = LongName;
                this.ShortName = ShortName;
                this.IsVisible = IsVisible;
                this.ChartColor = color;
            }

            public DataChartSeriesParams()
            {
            }
        }

        /// <summary>
        /// One observed device, found by Key in AddDataPoint. Its LineSeries and LinearAxes gain
        /// one entry per AddSeries call made after the device was added, so index i matches
        /// SeriesParams[i] only when all devices are added before the first curve.
        /// </summary>
        protected class DataChartDeviceParams
        {
            public string LongName { get; set; }
            public string Key { get; set; }
            public bool IsVisible { get; set; }

            public List<LineSeries> LineSeries = new List<LineSeries>();
            public List<LinearAxis> LinearAxes = new List<LinearAxis>();

            public DataChartDeviceParams(string LongName, string Key, bool IsVisible)
            {
                this.LongName = LongName;
                this.IsVisible = IsVisible;
                this.Key = Key;
            }

            public DataChartDeviceParams()
            {
            }
        }

        protected ObservableCollection<DataChartSeriesParams> SeriesParams = new ObservableCollection<DataChartSeriesParams>();
        protected ObservableCollection<DataChartDeviceParams> DeviceParams = new ObservableCollection<DataChartDeviceParams>();
        /// <summary>
        /// The visible time window; both ends start at midnight and lose their seconds whenever
        /// they are set from the pickers or SetDateRange.
        /// </summary>
        public DateTime DisplayFrom { get; set; }
        public DateTime DisplayTo { get; set; }

        /// <summary>
        /// Title as the caller set it; the device name is appended only on the model, so this keeps
        /// the bare text for the next selection.
        /// </summary>
        protected string ChartName = "";

        public MultipleDevicesDataChart()
        {
            this.InitializeComponent();
            this.DataContext = this;
            
            // Plain, Ctrl and Shift left-clicks are unbound first, so the custom tracker
            // manipulator is the only left-button action.
            var controller = this.ChartView.ActualController;
            controller.UnbindMouseDown(OxyMouseButton.Left);
            controller.UnbindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Control);
            controller.UnbindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Shift);
            controller.BindMouseDown(OxyMouseButton.Left, new DelegatePlotCommand<OxyMouseDownEventArgs>((view, ctrl, args) => {
                ctrl.AddMouseManipulator(view, new DataChartTrackerManipulator(view), args);
            }));
            
            // For example, a control built on 15 March at 14:20 starts with the window 15 February
            // 00:00 to 15 April 00:00.
            var now = DateTime.Now;
            var dtFrom = now.AddMonths(-1);
            var dtTo = now.AddMonths(1);
            DisplayFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 0);
            DisplayTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 0, 0, 0);
            // Both lists show the observable collections directly, so adding or clearing entries
            // updates them on screen.
            this.Series.ItemsSource = SeriesParams;
            this.Devices.ItemsSource = DeviceParams;

            this.MultipleDevicesDataChartModel.IsLegendVisible = false;
            this.MultipleDevicesDataChartModel.Title = "";
            // The time axis carries the key "Date", which UpdateDateTimeAxis looks up later.
            this.AddDateTimeAxis();
        }

        // Добавить ось времени
        private void AddDateTimeAxis()
        {
            var c = this.MultipleDevicesDataChartModel.Axes;
            c.Add(new DateTimeAxis
            {
                Position = AxisPosition.Bottom,
                Title = "Дата и время",
                Key = "Date",
                MajorGridlineStyle = LineStyle.Dash,
                StringFormat = "dd.MM.yyyy\r\nHH:mm:ss",
            });

        }

        // Добавление наблюдаемого устройства
        public void AddDevice(string LongName, string Key)
        {
            // The device starts hidden and with no curves; only AddSeries calls made after this
            // give it series and axes.
            DeviceParams.Add(new DataChartDeviceParams(LongName, Key, false));
        }

        // Добавление кривой на график
        public void AddSeries(string LongName, string ShortName, string Key, OxyColor ChartColor, double Minimum, double Maximum)
        {
            // A flat range gets one unit either side, so the axis keeps a range.
            if (Maximum == Minimum)
            {
                Minimum -= 1;
                Maximum += 1;
            }
            SeriesParams.Add(new DataChartSeriesParams(
                LongName,
                ShortName,
                true,
                Color.FromArgb(ChartColor.A, ChartColor.R, ChartColor.G, ChartColor.B)));

            // The axis allows zoom and pan up to half the range beyond each end. For Minimum 0 and
            // Maximum 10 the absolute limits are -5 and 15; a flat 5..5 range, widened to 4..6,
            // gets 3 and 7.
            _linearAxes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                PositionTier = _positionTier,
                Title = LongName,
                Key = Key,
                TitleColor = ChartColor,
                TextColor = ChartColor,
                Minimum = Minimum,
                Maximum = Maximum,
                AbsoluteMinimum = Minimum - (Maximum - Minimum) / 2.0,
                AbsoluteMaximum = (Maximum - Minimum) / 2.0 + Maximum,
                MajorGridlineStyle = LineStyle.Dash,
                MajorGridlineColor = ChartColor,
            });

            // The series finds its axis through YAxisKey. With a duplicate Key, AddDataPoint
            // always finds the first curve that has it.
            _lineSeries.Add(new LineSeries
            {
                Title = LongName,
                YAxisKey = Key,
                Color = ChartColor,
                CanTrackerInterpolatePoints = true,
            });

            //Для каждого устройства добавим кривую
            for (int i = 0; i < DeviceParams.Count; i++)
            {
                // Each device gets its own axis and series objects with the same settings, so its
                // points and rescaled ranges stay apart from other devices.
                DeviceParams[i].LinearAxes.Add(new LinearAxis
                {
                    Position = AxisPosition.Left,
                    PositionTier = _positionTier,
                    Title = LongName,
                    Key = Key,
                    TitleColor = ChartColor,
                    TextColor = ChartColor,
                    Minimum = Minimum,
                    Maximum = Maximum,
                    AbsoluteMinimum = Minimum - (Maximum - Minimum) / 2.0,
                    AbsoluteMaximum = (Maximum - Minimum) / 2.0 + Maximum,
                    MajorGridlineStyle = LineStyle.Dash,
                    MajorGridlineColor = ChartColor,
                });

                DeviceParams[i].LineSeries.Add(new LineSeries
                {
                    Title = LongName,
                    YAxisKey = Key,
                    Color = ChartColor,
                    CanTrackerInterpolatePoints = true,
                });
            }

            // The tier advances only after the template and every copy have used the current
            // value, so they all sit in the same column.
            _positionTier++;
            // Until a device is selected, the model shows the empty template axis and series just
            // created.
            MultipleDevicesDataChartModel.Axes.Add(_linearAxes[_linearAxes.Count - 1]);
            MultipleDevicesDataChartModel.Series.Add((LineSeries)_lineSeries[_lineSeries.Count - 1]);
            MultipleDevicesDataChartModel.InvalidatePlot(true);
        }

        // Добавить точки данных
        public void AddDataPoint(string Devicekey, string key, float value, DateTime time)
        {
            int indexLinearAxes = -1;
            int indexDevice = -1;
            // Unknown device keys, devices without curves and unknown curve keys all drop the
            // point silently.
            indexDevice = DeviceParams.ToList().FindIndex(x => x.Key == Devicekey);
            if (indexDevice == -1)
            {
                return;
            }
            if (DeviceParams[indexDevice].LineSeries.Count == 0)
            {
                return;
            }
            // The curve is found by its axis key, and the same index is used into LineSeries,
            // which relies on AddSeries filling both lists in step. The point is not drawn until a
            // redraw such as UpdateChart runs.
            indexLinearAxes = DeviceParams[indexDevice].LinearAxes.FindIndex(x => x.Key == key);
            if (indexLinearAxes == -1)
            {
                return;
            }
            ((LineSeries)DeviceParams[indexDevice].LineSeries[indexLinearAxes]).Points.Add(new DataPoint(DateTimeAxis.ToDouble(time), value));
        }

        // Заголовок и подзаголовок, задаваемые в разметке формы
        public string Title { get => ChartName; set => SetTitle(value); }
        /// <summary>
        /// The subtitle lives only on the model, while Title is also kept in ChartName.
        /// </summary>
        public string SubTitle { get => MultipleDevicesDataChartModel.Subtitle; set => MultipleDevicesDataChartModel.Subtitle = value; }

        // Обновить график
        public void UpdateChart()
        {
            // Passing true makes OxyPlot re-read the series data instead of only repainting.
            this.MultipleDevicesDataChartModel.InvalidatePlot(true);           
        }

        // Задать основной заголовок графика
        public void SetTitle(string title)
        {
            // ChartName keeps the title so Devices_SelectionChanged can rebuild the title with the
            // device name from it.
            ChartName = title;
            this.MultipleDevicesDataChartModel.Title = ChartName;
        }

        // Переключение видимости определенного графика-кривой
        private void UpdateSeriesVisibleState()
        {
            // Uses the SeriesParams count as the index into _lineSeries and _linearAxes; a hidden
            // curve also hides its axis.
            for (int i = 0; i < SeriesParams.Count; i++)
            {
                ((LineSeries)_lineSeries[i]).IsVisible = SeriesParams[i].IsVisible;
                _linearAxes[i].IsAxisVisible = SeriesParams[i].IsVisible;
            }
            UpdateChart();
        }

        private void CbVisible_Checked(object sender, RoutedEventArgs e)
        {
            // The Checked and Unchecked handlers both re-apply every curve's flag, so neither
            // needs to know which item changed.
            UpdateSeriesVisibleState();
        }

        private void CbVisible_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateSeriesVisibleState();
        }

        // Изменить цвет определенного графика-кривой
        private void UpdateSeriesColor()
        {
            // Each WPF color is converted to OxyColor and set on the curve, axis title, tick
            // labels and grid lines, so a curve and its axis stay matched.
            for (int i = 0; i < SeriesParams.Count; i++)
            {
                ((LineSeries)_lineSeries[i]).Color = OxyColor.FromArgb(SeriesParams[i].ChartColor.A, SeriesParams[i].ChartColor.R, SeriesParams[i].ChartColor.G, SeriesParams[i].ChartColor.B);
                _linearAxes[i].TitleColor = OxyColor.FromArgb(SeriesParams[i].ChartColor.A, SeriesParams[i].ChartColor.R, SeriesParams[i].ChartColor.G, SeriesParams[i].ChartColor.B);
                _linearAxes[i].TextColor = OxyColor.FromArgb(SeriesParams[i].ChartColor.A, SeriesParams[i].ChartColor.R, SeriesParams[i].ChartColor.G, SeriesParams[i].ChartColor.B);
                _linearAxes[i].MajorGridlineColor = OxyColor.FromArgb(SeriesParams[i].ChartColor.A, SeriesParams[i].ChartColor.R, SeriesParams[i].ChartColor.G, SeriesParams[i].ChartColor.B);
            }
            UpdateChart();
        }

        private void CPLineColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Nullable<Color>> e)
        {
            // Like the visibility handlers, this recolors all curves rather than only the one that
            // changed.
            UpdateSeriesColor();
        }

        private void CopyToClipboard()
        {
            // Copies the view as it is rendered, at its current size and zoom.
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

        private string RemoveIllegalFileNameChars(string input, string replacement = "")
        {
            // Builds one escaped character class of every character invalid in file names or
            // paths, then replaces each match. For example, "T/1" with "_" becomes "T_1".
            var regexSearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            var r = new Regex(string.Format("[{0}]", Regex.Escape(regexSearch)));
            return r.Replace(input, replacement);
        }

        private void ExportToPng()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Изображение PNG (*.png)|*.png";
            // The suggested file name is the model title, which after a device selection includes
            // the device name.
            saveFileDialog.FileName = RemoveIllegalFileNameChars(this.MultipleDevicesDataChartModel.Title, "_");
            if (saveFileDialog.ShowDialog() == true)
            {
                // Renders ActualModel off screen at 1920 by 1080 pixels and 96 dpi, whatever the
                // on-screen size.
                PngExporter.Export(ChartView.ActualModel, saveFileDialog.FileName, 1920, 1080, 96);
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
            // Returns every axis to its set Minimum and Maximum, undoing user zoom and pan. For
            // value axes those come from AddSeries or UpdateYAxis.
            MultipleDevicesDataChartModel.ResetAllAxes();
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

        public void Clear()
        {
            // Axes.Clear also removes the time axis, so it is added back below. Devices are
            // cleared too and must be added again before any curves.
            MultipleDevicesDataChartModel.Axes.Clear();
            MultipleDevicesDataChartModel.Series.Clear();
            _linearAxes.Clear();
            _lineSeries.Clear();
            SeriesParams.Clear();
            DeviceParams.Clear();
            // The next AddSeries starts again at the first axis column.
            _positionTier = 0;
            MultipleDevicesDataChartModel.ResetAllAxes();
            AddDateTimeAxis();
            UpdateChart();
        }

        // Установка отображаемого диапазона в график
        private void UpdateDateTimeAxis()
        {
            // The window is applied only when From is before To; an empty or reversed window
            // leaves the axis as it was.
            if (DateTime.Compare(DisplayFrom, DisplayTo) < 0)
            {
                var axis = this.MultipleDevicesDataChartModel.Axes.OfType<DateTimeAxis>().FirstOrDefault(a => a.Key == "Date");
                axis.Minimum = DateTimeAxis.ToDouble(DisplayFrom);
                axis.Maximum = DateTimeAxis.ToDouble(DisplayTo);
                // The absolute limits equal the window, so the user cannot pan or zoom the time
                // axis outside it.
                axis.AbsoluteMinimum = DateTimeAxis.ToDouble(DisplayFrom);
                axis.AbsoluteMaximum = DateTimeAxis.ToDouble(DisplayTo);

                UpdateChart();
            }
        }

        // Установка диапазона оси Х
        public void SetDateRange(DateTime from, DateTime to)
        {
            // The handlers are detached so that setting the pickers here does not run them once
            // per change; they are attached again at the end.
            this.DTPFrom.ValueChanged -= DTPFrom_ValueChanged;
            this.DTPTo.ValueChanged -= DTPTo_ValueChanged;

            // Seconds are dropped, so 14:35:47 becomes 14:35:00.
            var dtFrom = new DateTime(from.Year, from.Month, from.Day, from.Hour, from.Minute, 0);
            var dtTo = new DateTime(to.Year, to.Month, to.Day, to.Hour, to.Minute, 0);
            DisplayFrom = dtFrom;
            this.DTPFrom.Value = dtFrom;
            // Both pickers are limited to the given range, so later picks can only narrow the
            // window inside it.
            this.DTPFrom.Minimum = dtFrom;
            this.DTPFrom.Maximum = dtTo;
            DisplayTo = dtTo;
            this.DTPTo.Value = dtTo;
            this.DTPTo.Minimum = dtFrom;
            this.DTPTo.Maximum = dtTo;

            UpdateDateTimeAxis();

            this.DTPFrom.ValueChanged += DTPFrom_ValueChanged;
            this.DTPTo.ValueChanged += DTPTo_ValueChanged;
        }

        private void DTPFrom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A cleared picker is ignored, and the window keeps its last start.
            if (!((Xceed.Wpf.Toolkit.DateTimePicker)sender).Value.HasValue) return;
            DateTime dt = ((Xceed.Wpf.Toolkit.DateTimePicker)sender).Value.Value;
            dt = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);
            DisplayFrom = dt;
            // The selected device's Y axes are rescaled to the new window before the time axis is
            // applied.
            if (this.Devices.SelectedIndex != -1)
            {
                UpdateYAxis(this.Devices.SelectedIndex);
            }
            UpdateDateTimeAxis();
        }

        private void DTPTo_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!((Xceed.Wpf.Toolkit.DateTimePicker)sender).Value.HasValue) return;
            DateTime dt = ((Xceed.Wpf.Toolkit.DateTimePicker)sender).Value.Value;
            dt = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);
            DisplayTo = dt;
            if (this.Devices.SelectedIndex != -1)
            {
                UpdateYAxis(this.Devices.SelectedIndex);
            }
            UpdateDateTimeAxis();
        }

        private void Devices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sLV = (ListView)sender;
            int si = sLV.SelectedIndex;
            if (si == -1)
            {
                return;
            }

            // The model is rebuilt for the chosen device: the time axis first, with the current
            // window, then the device's curves.
            MultipleDevicesDataChartModel.Series.Clear();
            MultipleDevicesDataChartModel.Axes.Clear();
            AddDateTimeAxis();
            UpdateDateTimeAxis();

            // Rescaling before the axes are added means they enter the model with ranges fitted to
            // the visible points.
            UpdateYAxis(si);

            // The device's objects replace the template entries, so visibility, color and later
            // rescaling act on what is on screen. The loop stops at the shorter list.
            for (int i = 0; i < _lineSeries.Count && i < DeviceParams[si].LineSeries.Count; i++)
            {
                _lineSeries[i] = DeviceParams[si].LineSeries[i];
                _linearAxes[i] = DeviceParams[si].LinearAxes[i];
                MultipleDevicesDataChartModel.Series.Add((LineSeries)_lineSeries[i]);
                MultipleDevicesDataChartModel.Axes.Add(_linearAxes[i]);
            }
            // The model title becomes the caller's title followed by the device name; ChartName
            // itself is unchanged.
            MultipleDevicesDataChartModel.Title = ChartName + " датчик " + DeviceParams[si].LongName;

            // The current visibility and color choices are re-applied to the newly shown curves.
            UpdateSeriesColor();
            UpdateSeriesVisibleState();
        }

        private void UpdateYAxis(int deviceIdx)
        {
            double min = 0, max = 0;
            var rangeStart = DateTimeAxis.ToDouble(DisplayFrom);
            var rangeEnd = DateTimeAxis.ToDouble(DisplayTo);
            for (int i = 0; i < DeviceParams[deviceIdx].LineSeries.Count; i++)
            {
                // Only points inside the display window count; a curve with none keeps its
                // previous axis range.
                var points = ((LineSeries)DeviceParams[deviceIdx].LineSeries[i]).Points.FindAll(p => p.X >= rangeStart && p.X <= rangeEnd);
                if (points?.Count > 0)
                {
                    min = points[0].Y;
                    max = points[0].Y;
                    // Both start at the first point's Y, so the results are the true minimum and
                    // maximum in the window. For example, values 12, 8 and 15 give 8 and 15.
                    min = points.Min(p => p.Y < min ? p.Y : min);
                    max = points.Max(p => p.Y > max ? p.Y : max);
                    // A flat curve gets one unit either side, so its axis keeps a range.
                    if (max == min)
                    {
                        min -= 1;
                        max += 1;
                    }
                    DeviceParams[deviceIdx].LinearAxes[i].Minimum = min;
                    DeviceParams[deviceIdx].LinearAxes[i].Maximum = max;
                    // Pan and zoom are allowed half the span beyond each end, so 8..15 gets
                    // absolute limits of 4.5 and 18.5.
                    DeviceParams[deviceIdx].LinearAxes[i].AbsoluteMinimum = min - (max - min) / 2.0;
                    DeviceParams[deviceIdx].LinearAxes[i].AbsoluteMaximum = (max - min) / 2.0 + max;
                }
            }
        }
    }
}
