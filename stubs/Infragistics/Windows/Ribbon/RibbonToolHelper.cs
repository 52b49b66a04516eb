// Stand-in for Infragistics WPF (Ribbon): RibbonToolHelper, the properties that all ribbon tools share (registered once, added to each tool).
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    public static class RibbonToolHelper
    {
        public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached(
            "Id", typeof(string), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty CaptionProperty = DependencyProperty.RegisterAttached(
            "Caption", typeof(string), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty KeyTipProperty = DependencyProperty.RegisterAttached(
            "KeyTip", typeof(string), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty SmallImageProperty = DependencyProperty.RegisterAttached(
            "SmallImage", typeof(ImageSource), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty LargeImageProperty = DependencyProperty.RegisterAttached(
            "LargeImage", typeof(ImageSource), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsQatCommonToolProperty = DependencyProperty.RegisterAttached(
            "IsQatCommonTool", typeof(bool), typeof(RibbonToolHelper), new FrameworkPropertyMetadata(false));
    }
}
