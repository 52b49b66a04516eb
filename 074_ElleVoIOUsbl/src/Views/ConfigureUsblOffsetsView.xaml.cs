/*
 * Code-behind for the USBL offsets configuration view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class ConfigureUsblOffsetsView : UserControl
    {
        public ConfigureUsblOffsetsView()
        {
            InitializeComponent();
        }
    }
}
