using System.Windows.Controls;


namespace ElleVo.IO.Rov.Lanbedex.Views
{
    /// <summary>
    /// Interaction logic for ConfigureView.xaml
    /// </summary>
    public partial class ConfigureView : UserControl
    {
        public ConfigureView()
        {
            // Loads the XAML; Caliburn.Micro binds each named button to the view model method of
            // the same name.
            InitializeComponent();
        }
    }
}
