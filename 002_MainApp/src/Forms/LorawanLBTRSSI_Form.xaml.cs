/*
 * Shows a channel scan as a bar chart of RSSI per channel with a horizontal threshold line. The
 * constructor builds the plot with a linear RSSI axis and a category axis for channels. AddSeries
 * is then called once per scanned channel to append a bar, a threshold point and a label, and to
 * redraw.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для LorawanLBTRSSI_Form.xaml
    /// </summary>
    public partial class LorawanLBTRSSI_Form : Window
    {

        public PlotModel Model { get; set; }
        protected BarSeries series = new BarSeries()
        {
            XAxisKey = "x1",
            YAxisKey = "y1",
            LabelPlacement = LabelPlacement.Inside,
            LabelFormatString = "{0}"
        };
        protected LineSeries rssiThreshold = new LineSeries();
        protected float rssiThresholdValue;
        public LorawanLBTRSSI_Form(string Title, int RSSIThreshold)
        {
            InitializeComponent();
            Model = new PlotModel();
            Model.Title = Title;
            this.DataContext = this;

            // ExtraGridlines with one zero-filled element draws an additional gridline at 0 dBm.
            Model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title="RSSI, dBm", MinimumPadding = 0.06, MaximumPadding = 0.06, ExtraGridlines = new double[1], Key = "x1" });
            Model.Axes.Add(new CategoryAxis { Position = AxisPosition.Bottom, Title = "Каналы", Key = "y1" });
            rssiThresholdValue = RSSIThreshold;

            Model.Series.Add(series);
            Model.Series.Add(rssiThreshold);
        }

        /// <summary>
        /// Добавление результатов сканирования каналов
        /// </summary>
        public void AddSeries(int rssi, int ch, string freq)
        {
            // Bars above the threshold are red and the rest green; with a threshold of -80, a
            // reading of -75 is red, while -80 and -90 are green.
            OxyColor color = rssi > rssiThresholdValue ? OxyColors.Red : OxyColors.Green;
            series.Items.Add(new BarItem { Value = rssi, Color = color });
            // One threshold point per channel, at its bar's index on the category axis, so the
            // line spans exactly the bars added so far.
            rssiThreshold.Points.Add(new DataPoint(series.Items.Count - 1, rssiThresholdValue));
            (Model.Axes[1] as CategoryAxis).ActualLabels.Add($"{ch} - {freq}");
            // Axes[1] is the category axis, added second in the constructor, so labels line up
            // with bar indices; InvalidatePlot(true) makes the plot re-read the new items.
            Model.InvalidatePlot(true);
        }

    }
}
