/*
 * Code-behind for a WPF user control; its constructor just loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusHeadingSourceView : UserControl
    {
        public StatusHeadingSourceView()
        {
            InitializeComponent();
        }
    }
}
