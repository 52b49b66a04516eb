/*
 * WPF user control; the constructor builds its XAML-declared content via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Surface.SqlSurface.Views
{
    public partial class CreateFlatDtmView : UserControl
    {
        public CreateFlatDtmView()
        {
            InitializeComponent();
        }
    }
}
