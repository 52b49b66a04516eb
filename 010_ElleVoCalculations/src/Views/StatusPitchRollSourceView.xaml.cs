/*
 * Code-behind for a WPF user control that only loads its markup when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusPitchRollSourceView : UserControl
    {
        public StatusPitchRollSourceView()
        {
            InitializeComponent();
        }
    }
}
