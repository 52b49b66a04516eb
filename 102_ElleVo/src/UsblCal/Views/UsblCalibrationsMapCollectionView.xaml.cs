/*
 * Code-behind for a WPF control; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.UsblCal.Views
{
    public partial class UsblCalibrationsMapCollectionView : UserControl
    {
        public UsblCalibrationsMapCollectionView()
        {
            InitializeComponent();
        }
    }
}
