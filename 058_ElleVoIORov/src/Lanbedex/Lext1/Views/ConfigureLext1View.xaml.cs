/*
 * Code-behind for the LEXT1 configuration view; its constructor only loads the layout defined in
 * XAML.
 */
using System.Windows.Controls;


namespace ElleVo.IO.Rov.Lanbedex.Lext1.Views
{
    /// <summary>
    /// Interaction logic for ConfigureLext1View.xaml
    /// </summary>
    public partial class ConfigureLext1View : UserControl
    {
        public ConfigureLext1View()
        {
            InitializeComponent();
        }
    }
}
