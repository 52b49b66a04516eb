/*
 * Code-behind of a XAML view whose constructor only loads its markup.
 */
namespace ElleVo.IO.Gnss.Views
{
    public partial class ConfigureView
    {
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
