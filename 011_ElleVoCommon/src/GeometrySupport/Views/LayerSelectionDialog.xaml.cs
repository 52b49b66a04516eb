using System.Windows;

namespace ElleVo.Common.GeometrySupport.Views
{
    /// <summary>
    /// Asks which layer of a drawing to load; OK closes it with a true result.
    /// </summary>
    public partial class LayerSelectionDialog : Window
    {
        public LayerSelectionDialog()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
