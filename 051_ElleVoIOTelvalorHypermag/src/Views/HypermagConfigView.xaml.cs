using System.Windows;
using System.Windows.Controls;

namespace ElleVo.IO.Telvalor.Hypermag.Views
{
    /// <summary>
    /// Interaction logic for HypermagConfigView.xaml. OK closes the hosting dialog with a true
    /// result; Cancel closes it with false.
    /// </summary>
    public partial class HypermagConfigView : UserControl
    {
        public HypermagConfigView()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null)
                window.DialogResult = true;
        }
    }
}
