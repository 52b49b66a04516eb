// Stand-in for Infragistics WPF (Ribbon): LabelTool, a plain WPF System.Windows.Controls.Label with the ribbon tool properties.
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    public class LabelTool : System.Windows.Controls.Label, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(LabelTool));
        /// <summary>
        /// Unlike the library's LabelTool, only Id has a property here; Caption, KeyTip and the
        /// images need GetValue or SetValue.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(LabelTool));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(LabelTool));
        public static readonly DependencyProperty SmallImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(LabelTool));
        public static readonly DependencyProperty LargeImageProperty = RibbonToolHelper.LargeImageProperty.AddOwner(typeof(LabelTool));
        public static readonly DependencyProperty IsQatCommonToolProperty = RibbonToolHelper.IsQatCommonToolProperty.AddOwner(typeof(LabelTool));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
    }
}
