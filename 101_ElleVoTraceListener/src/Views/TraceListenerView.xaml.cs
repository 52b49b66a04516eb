/*
 * WPF user control; InitializeComponent, called in the constructor, loads its XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.TraceListener.Views
{
    public partial class TraceListenerView : UserControl
    {
        public TraceListenerView()
        {
            InitializeComponent();
        }
    }
}
