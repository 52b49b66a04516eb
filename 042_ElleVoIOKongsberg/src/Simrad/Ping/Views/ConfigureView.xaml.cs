namespace ElleVo.IO.Kongsberg.Simrad.Ping.Views
{
    public partial class ConfigureView
    {
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
