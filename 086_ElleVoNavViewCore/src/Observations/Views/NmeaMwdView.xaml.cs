/*
 * WPF code-behind for NmeaMwdView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaMwdView : UserControl
    {
        public NmeaMwdView()
        {
            InitializeComponent();
        }
    }
}
