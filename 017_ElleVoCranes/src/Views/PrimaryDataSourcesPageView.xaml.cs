/*
 * User control whose constructor only loads its XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Cranes.Views
{
    public partial class PrimaryDataSourcesPageView : UserControl
    {
        public PrimaryDataSourcesPageView()
        {
            InitializeComponent();
        }
    }
}
