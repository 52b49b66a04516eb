// Stand-in for Infragistics WPF (Controls): XamTabControl, a plain WPF tab control with content after the tab headers.
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Controls
{
    public class XamTabControl : TabControl
    {
        public static readonly DependencyProperty PostTabItemContentProperty = DependencyProperty.Register(
            "PostTabItemContent", typeof(object), typeof(XamTabControl), new FrameworkPropertyMetadata(null));

        public object PostTabItemContent
        {
            get { return GetValue(PostTabItemContentProperty); }
            set { SetValue(PostTabItemContentProperty, value); }
        }
    }
}
