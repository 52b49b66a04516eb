/*
 * Code-behind of a XAML view whose constructor only loads its markup.
 */
namespace ElleVo.IO.Gnss.MHI.Views
{
    public partial class MhiView
    {
        public MhiView()
        {
            InitializeComponent();
        }
    }
}
