/*
 * Code-behind of ImageSourcesConfigView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class ImageSourcesConfigView : UserControl
    {
        public ImageSourcesConfigView()
        {
            InitializeComponent();
        }
    }
}
