/*
 * Code-behind for the holding-register output configuration view; it loads its XAML.
 */
namespace ElleVo.IO.Modbus.Views
{
    public partial class ConfigureModbusHoldingRegisterOutputView
    {
        public ConfigureModbusHoldingRegisterOutputView()
        {
            InitializeComponent();
        }
    }
}
