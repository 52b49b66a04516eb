/*
 * Code-behind for the geodesy configuration view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class ConfigureGeodesyView : UserControl
    {
        public ConfigureGeodesyView()
        {
            InitializeComponent();
        }
    }
}
