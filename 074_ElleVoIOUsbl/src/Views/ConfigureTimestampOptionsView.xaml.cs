/*
 * Code-behind for the timestamp options configuration view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class ConfigureTimestampOptionsView : UserControl
    {
        public ConfigureTimestampOptionsView()
        {
            InitializeComponent();
        }
    }
}
