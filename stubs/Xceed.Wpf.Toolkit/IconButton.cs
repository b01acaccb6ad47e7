// Stand-in for Xceed.Wpf.Toolkit.IconButton: a plain button (the program sets no icon).
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class IconButton : Button
    {
    }
}
