/*
 * WPF user control; the constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.SubseaStructures.Views
{
    public partial class JumpersMap3DCollectionView : UserControl
    {
        public JumpersMap3DCollectionView()
        {
            InitializeComponent();
        }
    }
}
