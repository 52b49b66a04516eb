/*
 * WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.Video.Views
{
    public partial class VideoChannelView : UserControl
    {
        public VideoChannelView()
        {
            InitializeComponent();
        }
    }
}
