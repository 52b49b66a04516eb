namespace ElleVo.IO.Kongsberg.Simrad.Tension.Views
{
    public partial class ConfigureView
    {
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
