/*
 * Code-behind for the transceiver selection configuration view; the constructor only loads its
 * XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class ConfigureTransceiverSelectionView : UserControl
    {
        public ConfigureTransceiverSelectionView()
        {
            InitializeComponent();
        }
    }
}
