/*
 * Code-behind whose constructor only loads the view's XAML-defined content.
 */
namespace ElleVo.IO.CdlGyro.Views
{
    public partial class ConfigureView
    {
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
