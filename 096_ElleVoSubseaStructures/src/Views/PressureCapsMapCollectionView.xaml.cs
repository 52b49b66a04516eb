/*
 * WPF user control code-behind; the constructor only loads the control's XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.SubseaStructures.Views
{
    public partial class PressureCapsMapCollectionView : UserControl
    {
        public PressureCapsMapCollectionView()
        {
            InitializeComponent();
        }
    }
}
