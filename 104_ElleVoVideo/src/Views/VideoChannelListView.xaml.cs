/*
 * WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.Video.Views
{
    public partial class VideoChannelListView : UserControl
    {
        public VideoChannelListView()
        {
            InitializeComponent();
        }
    }
}
