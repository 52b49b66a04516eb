/*
 * Code-behind of ImageSourceConfigView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class ImageSourceConfigView : UserControl
    {
        public ImageSourceConfigView()
        {
            InitializeComponent();
        }
    }
}
