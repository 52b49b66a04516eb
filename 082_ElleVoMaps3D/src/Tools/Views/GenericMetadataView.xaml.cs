/*
 * WPF user control with no behaviour here beyond loading its XAML content when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Maps3D.Tools.Views
{
    public partial class GenericMetadataView : UserControl
    {
        public GenericMetadataView()
        {
            InitializeComponent();
        }
    }
}
