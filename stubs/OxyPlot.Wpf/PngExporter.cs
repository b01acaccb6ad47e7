// Stand-in for OxyPlot.Wpf.PngExporter: writes a plot model to a PNG file through the exporter of
// OxyPlot.SkiaSharp.
using System.IO;

namespace OxyPlot.Wpf
{
    public static class PngExporter
    {
        public static void Export(IPlotModel model, string fileName, int width, int height, double resolution = 96)
        {
            using (var stream = File.Create(fileName))
            {
                OxyPlot.SkiaSharp.PngExporter.Export(model, stream, width, height, (float)resolution);
            }
        }
    }
}
