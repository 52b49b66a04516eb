namespace ElleVo.NetworkService.RemoteWorkspace.Views
{
    /// <summary>
    /// Interaction logic for ConfigureRemoteWorkspaceView.xaml
    /// </summary>
    public partial class ConfigureRemoteWorkspaceView
    {
        /// <summary>
        /// Button names must match view-model method names for Caliburn.Micro to bind them.
        /// </summary>
        public ConfigureRemoteWorkspaceView()
        {
            // Must run first so the named buttons exist before any convention binding.
            InitializeComponent();
        }
    }
}
