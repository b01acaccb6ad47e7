// Stand-in for Xceed.Wpf.Toolkit.CheckComboBox: a drop-down list of check boxes over ItemsSource;
// SelectedItems holds the checked items, Text their comma-joined names, and each check or uncheck
// raises ItemSelectionChanged.
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class CheckComboBox : UserControl
    {
        private readonly StackPanel _list = new StackPanel { Margin = new Thickness(4) };
        private readonly TextBlock _shown = new TextBlock();

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CheckComboBox), new PropertyMetadata(null, (d, e) => ((CheckComboBox)d).Fill()));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CheckComboBox), new PropertyMetadata(""));

        public static readonly RoutedEvent ItemSelectionChangedEvent =
            EventManager.RegisterRoutedEvent("ItemSelectionChanged", RoutingStrategy.Bubble, typeof(ItemSelectionChangedEventHandler), typeof(CheckComboBox));

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public IList SelectedItems { get; } = new ObservableCollection<object>();

        public event ItemSelectionChangedEventHandler ItemSelectionChanged
        {
            add { AddHandler(ItemSelectionChangedEvent, value); }
            remove { RemoveHandler(ItemSelectionChangedEvent, value); }
        }

        public CheckComboBox()
        {
            var drop = new ToggleButton { Content = _shown, HorizontalContentAlignment = HorizontalAlignment.Left, MinHeight = 22 };
            var popup = new Popup { Child = new Border { Child = new ScrollViewer { Content = _list, MaxHeight = 300 }, Background = SystemColors.WindowBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) }, PlacementTarget = drop, StaysOpen = false };
            drop.Checked += (s, e) => { popup.MinWidth = drop.ActualWidth; popup.IsOpen = true; };
            popup.Closed += (s, e) => drop.IsChecked = false;
            var grid = new Grid();
            grid.Children.Add(drop);
            grid.Children.Add(popup);
            Content = grid;
        }

        private void Fill()
        {
            _list.Children.Clear();
            SelectedItems.Clear();
            UpdateText();
            if (ItemsSource == null) return;
            foreach (object item in ItemsSource)
            {
                var box = new CheckBox { Content = item, Tag = item, Margin = new Thickness(2) };
                box.Checked += (s, e) => Select(item, true);
                box.Unchecked += (s, e) => Select(item, false);
                _list.Children.Add(box);
            }
        }

        private void Select(object item, bool isSelected)
        {
            if (isSelected) SelectedItems.Add(item);
            else SelectedItems.Remove(item);
            UpdateText();
            RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, isSelected));
        }

        private void UpdateText()
        {
            // Text and SelectedItems are only written here, from box clicks. Setting Text or
            // changing SelectedItems from outside checks no box, whereas in Xceed's CheckComboBox
            // both drive the selection.
            Text = string.Join(",", SelectedItems.Cast<object>());
            _shown.Text = Text;
        }
    }
}
