// Stand-in for Xceed.Wpf.Toolkit.BusyIndicator: shows its content and, while IsBusy, covers it (and blocks the mouse) with
// BusyContent and a running progress bar (look in Themes/Generic.xaml).
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class BusyIndicator : ContentControl
    {
        static BusyIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyIndicator), new FrameworkPropertyMetadata(typeof(BusyIndicator)));
        }

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator),
                new PropertyMetadata(false, (d, e) => ((BusyIndicator)d).OnIsBusyChanged(e)));

        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register("BusyContent", typeof(object), typeof(BusyIndicator), new PropertyMetadata("Please wait..."));

        public static readonly DependencyProperty BusyContentTemplateProperty =
            DependencyProperty.Register("BusyContentTemplate", typeof(DataTemplate), typeof(BusyIndicator));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }

        public DataTemplate BusyContentTemplate
        {
            get { return (DataTemplate)GetValue(BusyContentTemplateProperty); }
            set { SetValue(BusyContentTemplateProperty, value); }
        }

        /// <summary>
        /// Empty in this stub. In Xceed's BusyIndicator this method shows the busy content at once
        /// or after its DisplayAfter delay, and hides it again; that delay property does not exist
        /// here.
        /// </summary>
        protected virtual void OnIsBusyChanged(DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
