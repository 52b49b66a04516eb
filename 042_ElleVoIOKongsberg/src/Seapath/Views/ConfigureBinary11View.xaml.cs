namespace ElleVo.IO.Kongsberg.Seapath.Views
{
    public partial class ConfigureBinary11View
    {
        public ConfigureBinary11View()
        {
            InitializeComponent();
        }
    }
}
