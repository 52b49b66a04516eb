/*
 * Code-behind for the input-register input configuration view; it loads its XAML.
 */
namespace ElleVo.IO.Modbus.Views
{
    public partial class ConfigureModbusInputRegisterInputView
    {
        public ConfigureModbusInputRegisterInputView()
        {
            InitializeComponent();
        }
    }
}
