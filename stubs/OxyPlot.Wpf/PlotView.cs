// Stand-in for OxyPlot.Wpf.PlotView: shows the OxyPlot.Core PlotModel of its Model property, drawn
// with OxyPlot.SkiaSharp into a bitmap, passes mouse input to ActualController (pan, zoom,
// trackers) and shows the tracker text and the zoom rectangle over the plot.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SkiaSharp;
using OxyPlot.SkiaSharp;

namespace OxyPlot.Wpf
{
    public class PlotView : Control, IPlotView
    {
        private readonly PlotController _defaultController = new PlotController();
        private TrackerHitResult _tracker;
        private OxyRect? _zoomRectangle;
        private bool _updateData = true;
        private bool _renderQueued;

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null, ModelChanged));

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public PlotModel ActualModel { get; private set; }

        /// <summary>
        /// This is always the built-in PlotController. OxyPlot.Wpf's PlotView also has a Controller
        /// property whose controller is used when set. This stub lacks that property, so every
        /// mouse binding goes through this default controller.
        /// </summary>
        public IPlotController ActualController => _defaultController;

        Model IView.ActualModel => ActualModel;

        IController IView.ActualController => ActualController;

        public OxyRect ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);

        public PlotView()
        {
            Focusable = true;
            ClipToBounds = true;
            Background = Brushes.Transparent;
        }

        private static void ModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (PlotView)d;
            if (view.ActualModel != null)
                ((IPlotModel)view.ActualModel).AttachPlotView(null);
            view.ActualModel = (PlotModel)e.NewValue;
            if (view.ActualModel != null)
                ((IPlotModel)view.ActualModel).AttachPlotView(view);
            view.InvalidatePlot(true);
        }

        /// <summary>
        /// Here the model is updated only later, in OnRender, under its SyncRoot. OxyPlot.Wpf's
        /// PlotView updates the model within InvalidatePlot and defers only the redraw. So in this
        /// stub, axis ranges and series data stay stale until the next render pass.
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            _updateData |= updateData;
            if (_renderQueued) return;
            _renderQueued = true;
            Dispatcher.BeginInvoke(new Action(() => { _renderQueued = false; InvalidateVisual(); }));
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
            _tracker = trackerHitResult;
            InvalidateVisual();
        }

        public void HideTracker()
        {
            _tracker = null;
            InvalidateVisual();
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
            _zoomRectangle = rectangle;
            InvalidateVisual();
        }

        public void HideZoomRectangle()
        {
            _zoomRectangle = null;
            InvalidateVisual();
        }

        public void SetClipboardText(string text)
        {
            Clipboard.SetText(text);
        }

        public void SetCursorType(CursorType cursorType)
        {
            switch (cursorType)
            {
                case CursorType.Pan: Cursor = Cursors.Hand; break;
                case CursorType.ZoomRectangle: Cursor = Cursors.SizeNWSE; break;
                case CursorType.ZoomHorizontal: Cursor = Cursors.SizeWE; break;
                case CursorType.ZoomVertical: Cursor = Cursors.SizeNS; break;
                default: Cursor = Cursors.Arrow; break;
            }
        }

        /// <summary>
        /// The plot as it is shown now, at screen resolution.
        /// </summary>
        public BitmapSource ToBitmap()
        {
            double scale = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            return Draw(ActualWidth, ActualHeight, scale, false);
        }

        private BitmapSource Draw(double width, double height, double scale, bool updateData)
        {
            int w = (int)Math.Ceiling(width * scale), h = (int)Math.Ceiling(height * scale);
            if (ActualModel == null || w <= 0 || h <= 0) return null;
            using (var bitmap = new SKBitmap(new SKImageInfo(w, h, SKColorType.Bgra8888, SKAlphaType.Premul)))
            using (var canvas = new SKCanvas(bitmap))
            using (var rc = new SkiaRenderContext { RenderTarget = RenderTarget.Screen, SkCanvas = canvas, DpiScale = (float)scale })
            {
                var model = (IPlotModel)ActualModel;
                canvas.Clear(model.Background.IsVisible() ? new SKColor(model.Background.R, model.Background.G, model.Background.B, model.Background.A) : SKColors.Transparent);
                lock (ActualModel.SyncRoot)
                {
                    model.Update(updateData);
                    model.Render(rc, new OxyRect(0, 0, width, height));
                }
                var result = new WriteableBitmap(w, h, 96 * scale, 96 * scale, PixelFormats.Pbgra32, null);
                result.WritePixels(new Int32Rect(0, 0, w, h), bitmap.GetPixels(), bitmap.ByteCount, bitmap.RowBytes);
                return result;
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Background, null, new Rect(0, 0, ActualWidth, ActualHeight));
            var image = Draw(ActualWidth, ActualHeight, VisualTreeHelper.GetDpi(this).PixelsPerDip, _updateData);
            _updateData = false;
            if (image == null) return;
            dc.DrawImage(image, new Rect(0, 0, ActualWidth, ActualHeight));

            if (_zoomRectangle is OxyRect z)
            {
                dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x40, 0xFF, 0xFF, 0x00)), new Pen(Brushes.Black, 1), new Rect(z.Left, z.Top, z.Width, z.Height));
            }
            if (_tracker != null)
            {
                string text = string.IsNullOrWhiteSpace(_tracker.Text) ? $"{_tracker.Series?.Title} {_tracker.DataPoint}".Trim() : _tracker.Text.Trim();
                var p = new Point(_tracker.Position.X, _tracker.Position.Y);
                var pen = new Pen(Brushes.DimGray, 1) { DashStyle = DashStyles.Dash };
                dc.DrawLine(pen, new Point(p.X, 0), new Point(p.X, ActualHeight));
                var ft = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface("Segoe UI"), 12, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                double x = Math.Min(p.X + 8, Math.Max(0, ActualWidth - ft.Width - 8));
                double y = Math.Min(p.Y + 8, Math.Max(0, ActualHeight - ft.Height - 8));
                dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(0xE0, 0xFF, 0xFF, 0xF0)), new Pen(Brushes.Gray, 1), new Rect(x - 4, y - 2, ft.Width + 8, ft.Height + 4));
                dc.DrawText(ft, new Point(x, y));
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            InvalidateVisual();
        }

        private ScreenPoint Position(MouseEventArgs e)
        {
            var p = e.GetPosition(this);
            return new ScreenPoint(p.X, p.Y);
        }

        private static OxyModifierKeys Modifiers()
        {
            var m = OxyModifierKeys.None;
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0) m |= OxyModifierKeys.Shift;
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0) m |= OxyModifierKeys.Control;
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0) m |= OxyModifierKeys.Alt;
            return m;
        }

        private static OxyMouseButton Button(MouseButton b)
        {
            switch (b)
            {
                case MouseButton.Left: return OxyMouseButton.Left;
                case MouseButton.Middle: return OxyMouseButton.Middle;
                case MouseButton.Right: return OxyMouseButton.Right;
                case MouseButton.XButton1: return OxyMouseButton.XButton1;
                default: return OxyMouseButton.XButton2;
            }
        }

        private OxyMouseEventArgs Args(MouseEventArgs e) => new OxyMouseEventArgs { Position = Position(e), ModifierKeys = Modifiers() };

        /// <summary>
        /// Only mouse input reaches the controller. OxyPlot.Wpf's PlotView also passes key presses
        /// to HandleKeyDown and forwards touch input, which this stub ignores.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Handled) return;
            Focus();
            CaptureMouse();
            var args = new OxyMouseDownEventArgs { ChangedButton = Button(e.ChangedButton), ClickCount = e.ClickCount, Position = Position(e), ModifierKeys = Modifiers() };
            e.Handled = ActualController.HandleMouseDown(this, args);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Handled) return;
            e.Handled = ActualController.HandleMouseMove(this, Args(e));
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Handled) return;
            ReleaseMouseCapture();
            e.Handled = ActualController.HandleMouseUp(this, Args(e));
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            ActualController.HandleMouseEnter(this, Args(e));
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            ActualController.HandleMouseLeave(this, Args(e));
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Handled) return;
            e.Handled = ActualController.HandleMouseWheel(this, new OxyMouseWheelEventArgs { Delta = e.Delta, Position = Position(e), ModifierKeys = Modifiers() });
        }
    }
}
