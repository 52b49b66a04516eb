/*
 * WPF code-behind for NmeaVdrView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaVdrView : UserControl
    {
        public NmeaVdrView()
        {
            InitializeComponent();
        }
    }
}
