/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class TransverseMercatorView : UserControl
    {
        public TransverseMercatorView()
        {
            InitializeComponent();
        }
    }
}
