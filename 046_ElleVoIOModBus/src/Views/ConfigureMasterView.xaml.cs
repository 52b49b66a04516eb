/*
 * Code-behind for the master configuration view; it loads its XAML.
 */
namespace ElleVo.IO.Modbus.Views
{
    public partial class ConfigureMasterView
    {
        public ConfigureMasterView()
        {
            InitializeComponent();
        }
    }
}
