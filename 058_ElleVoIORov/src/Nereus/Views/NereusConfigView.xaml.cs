/*
 * Code-behind of NereusConfigView; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Rov.Nereus.Views
{
    public partial class NereusConfigView : UserControl
    {
        public NereusConfigView()
        {
            InitializeComponent();
        }
    }
}
