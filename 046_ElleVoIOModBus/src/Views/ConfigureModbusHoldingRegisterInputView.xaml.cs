/*
 * Code-behind for the holding-register input configuration view; it loads its XAML.
 */
namespace ElleVo.IO.Modbus.Views
{
    public partial class ConfigureModbusHoldingRegisterInputView
    {
        public ConfigureModbusHoldingRegisterInputView()
        {
            InitializeComponent();
        }
    }
}
