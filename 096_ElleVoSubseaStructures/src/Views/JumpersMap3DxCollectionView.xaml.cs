/*
 * WPF user control code-behind; the constructor only loads the control's XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.SubseaStructures.Views
{
    public partial class JumpersMap3DxCollectionView : UserControl
    {
        public JumpersMap3DxCollectionView()
        {
            InitializeComponent();
        }
    }
}
