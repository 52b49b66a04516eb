/*
 * Code-behind for a WPF user control; its constructor does nothing beyond loading the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class TestHorizontalTransformationView : UserControl
    {
        public TestHorizontalTransformationView()
        {
            InitializeComponent();
        }
    }
}
