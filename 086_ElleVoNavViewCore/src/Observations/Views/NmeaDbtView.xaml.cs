/*
 * Code-behind for the NMEA DBT view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaDbtView : UserControl
    {
        public NmeaDbtView()
        {
            InitializeComponent();
        }
    }
}
