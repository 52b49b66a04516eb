/*
 * Code-behind of a WPF user control; the constructor just builds its XAML-defined tree.
 */
using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views
{
    public partial class ObservationPropertySourceView : UserControl
    {
        public ObservationPropertySourceView()
        {
            InitializeComponent();
        }
    }
}
