/*
 * Code-behind for the LAS telegram observation view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class LasTelegramObservationView : UserControl
    {
        public LasTelegramObservationView()
        {
            InitializeComponent();
        }
    }
}
