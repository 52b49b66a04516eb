// Stand-in for Infragistics WPF (Ribbon): ToggleButtonTool, a plain WPF System.Windows.Controls.Primitives.ToggleButton with the ribbon tool properties.
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    public class ToggleButtonTool : System.Windows.Controls.Primitives.ToggleButton, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(ToggleButtonTool));
        /// <summary>
        /// Unlike the library's ToggleButtonTool, only Id has a property here; Caption, KeyTip and
        /// the images need GetValue or SetValue.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(ToggleButtonTool));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(ToggleButtonTool));
        public static readonly DependencyProperty SmallImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(ToggleButtonTool));
        public static readonly DependencyProperty LargeImageProperty = RibbonToolHelper.LargeImageProperty.AddOwner(typeof(ToggleButtonTool));
        public static readonly DependencyProperty IsQatCommonToolProperty = RibbonToolHelper.IsQatCommonToolProperty.AddOwner(typeof(ToggleButtonTool));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
    }
}
