/*
 * WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.FilterCalc.Views
{
    public partial class FilterGatingConfigView : UserControl
    {
        public FilterGatingConfigView()
        {
            InitializeComponent();
        }
    }
}
