// Stand-in for Infragistics WPF (Ribbon): MenuTool, a plain WPF System.Windows.Controls.MenuItem with the ribbon tool properties.
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    public class MenuTool : System.Windows.Controls.MenuItem, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(MenuTool));
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(MenuTool));
        /// <summary>
        /// Unlike the library's MenuTool, KeyTip, SmallImage and LargeImage have no properties
        /// here, only these fields for GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(MenuTool));
        public static readonly DependencyProperty SmallImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(MenuTool));
        public static readonly DependencyProperty LargeImageProperty = RibbonToolHelper.LargeImageProperty.AddOwner(typeof(MenuTool));
        public static readonly DependencyProperty IsQatCommonToolProperty = RibbonToolHelper.IsQatCommonToolProperty.AddOwner(typeof(MenuTool));

        public static readonly DependencyProperty UseLargeImagesProperty = DependencyProperty.Register(
            "UseLargeImages", typeof(bool), typeof(MenuTool), new FrameworkPropertyMetadata(false));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }
    }
}
