// Stand-in for Infragistics WPF (Ribbon): RadioButtonTool, a plain WPF System.Windows.Controls.RadioButton with the ribbon tool properties.
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    public class RadioButtonTool : System.Windows.Controls.RadioButton, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RadioButtonTool));
        /// <summary>
        /// Unlike the library's RadioButtonTool, only Id has a property here; Caption, KeyTip and
        /// the images need GetValue or SetValue.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(RadioButtonTool));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RadioButtonTool));
        public static readonly DependencyProperty SmallImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(RadioButtonTool));
        public static readonly DependencyProperty LargeImageProperty = RibbonToolHelper.LargeImageProperty.AddOwner(typeof(RadioButtonTool));
        public static readonly DependencyProperty IsQatCommonToolProperty = RibbonToolHelper.IsQatCommonToolProperty.AddOwner(typeof(RadioButtonTool));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
    }
}
