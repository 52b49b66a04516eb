/*
 * Code-behind for the main Modbus configuration view; it loads its XAML.
 */
namespace ElleVo.IO.Modbus.Views
{
    public partial class ConfigureView
    {
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
