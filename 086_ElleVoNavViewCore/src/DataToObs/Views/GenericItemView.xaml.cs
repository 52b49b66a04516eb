/*
 * Code-behind for a WPF user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.DataToObs.Views
{
    public partial class GenericItemView : UserControl
    {
        public GenericItemView()
        {
            InitializeComponent();
        }
    }
}
