/*
 * Code-behind of a XAML view whose constructor only loads its markup.
 */
namespace ElleVo.IO.Hydrins.Views
{
    public partial class ConfigureHydrinsView
    {
        public ConfigureHydrinsView()
        {
            InitializeComponent();
        }
    }
}
