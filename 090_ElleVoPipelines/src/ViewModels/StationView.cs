/*
 * Shows the Station string of a StationViewModel data context as black text on a white background,
 * and refreshes the text whenever the data context changes.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.ViewModels
{
    public class StationViewModel
    {
        public string Station { get; set; }
    }

    public class StationView : TextBlock
    {
        public StationView()
        {
            this.DataContextChanged += this.StationView_DataContextChanged;
            this.Background = System.Windows.Media.Brushes.White;
            this.Foreground = System.Windows.Media.Brushes.Black;
        }

        private void StationView_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Any other data context, including null, sets the text to null.
            this.Text = (DataContext as StationViewModel)?.Station;
        }
    }
}
