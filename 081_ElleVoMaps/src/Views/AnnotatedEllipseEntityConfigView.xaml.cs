/*
 * WPF user control whose constructor loads its layout from the paired XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class AnnotatedEllipseEntityConfigView : UserControl
    {
        public AnnotatedEllipseEntityConfigView()
        {
            InitializeComponent();
        }
    }
}
