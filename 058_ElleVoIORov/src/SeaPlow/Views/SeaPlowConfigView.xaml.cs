/*
 * Code-behind of SeaPlowConfigView; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Rov.SeaPlow.Views
{
    public partial class SeaPlowConfigView : UserControl
    {
        public SeaPlowConfigView()
        {
            InitializeComponent();
        }
    }
}
