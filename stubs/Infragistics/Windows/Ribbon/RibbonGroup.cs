// Stand-in for Infragistics WPF (Ribbon): RibbonGroup, a captioned items control that holds tools; MaximumSize and MinimumSize are attached to the tools.
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Ribbon
{
    public class RibbonGroup : ItemsControl
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RibbonGroup));
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(RibbonGroup));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RibbonGroup));
        public static readonly DependencyProperty SmallImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(RibbonGroup));

        /// <summary>
        /// The library offers static GetMaximumSize and SetMaximumSize, and likewise for
        /// MinimumSize; this stub has none, so tools take SetValue with these fields.
        /// </summary>
        public static readonly DependencyProperty MaximumSizeProperty = DependencyProperty.RegisterAttached(
            "MaximumSize", typeof(RibbonToolSizingMode), typeof(RibbonGroup), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageAndTextLarge));

        public static readonly DependencyProperty MinimumSizeProperty = DependencyProperty.RegisterAttached(
            "MinimumSize", typeof(RibbonToolSizingMode), typeof(RibbonGroup), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageOnly));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        public ButtonTool DialogBoxLauncherTool { get; set; }
    }
}
