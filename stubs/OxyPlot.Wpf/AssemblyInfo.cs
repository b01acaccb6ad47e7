// Stand-in for OxyPlot.Wpf: the XAML namespace of PlotView.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]
