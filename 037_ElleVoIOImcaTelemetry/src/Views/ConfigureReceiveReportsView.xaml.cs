/*
 * Code-behind of a XAML view whose constructor only loads its markup.
 */
namespace ElleVo.IO.ImcaTelemetry.Views
{
    public partial class ConfigureReceiveReportsView
    {
        public ConfigureReceiveReportsView()
        {
            InitializeComponent();
        }
    }
}
