// Stand-in for Infragistics WPF (Ribbon): ButtonTool, a plain WPF System.Windows.Controls.Button with the ribbon tool properties.
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    public class ButtonTool : System.Windows.Controls.Button, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(ButtonTool));
        /// <summary>
        /// Unlike the library's ButtonTool, only Id has a property here; Caption, KeyTip and the
        /// images need GetValue or SetValue.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(ButtonTool));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(ButtonTool));
        public static readonly DependencyProperty SmallImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(ButtonTool));
        public static readonly DependencyProperty LargeImageProperty = RibbonToolHelper.LargeImageProperty.AddOwner(typeof(ButtonTool));
        public static readonly DependencyProperty IsQatCommonToolProperty = RibbonToolHelper.IsQatCommonToolProperty.AddOwner(typeof(ButtonTool));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
    }
}
