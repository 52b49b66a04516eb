using System.Windows;

namespace ElleVo.Surface.Tides.Views
{
    /// <summary>
    /// Dialog that lets the user pick which station column of a tide file to import; OK closes
    /// it with a true result, Cancel with false.
    /// </summary>
    public partial class TideImporterStationSelectionView : Window
    {
        public TideImporterStationSelectionView()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
