/*
 * WPF user control code-behind whose constructor does nothing but load the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class CalculationsMapCollectionView : UserControl
    {
        public CalculationsMapCollectionView()
        {
            InitializeComponent();
        }
    }
}
