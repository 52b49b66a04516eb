/*
 * Lays out the widget's button panel as a row when the control is wider than tall, and as a column
 * otherwise, including when square. The check runs again on every size change.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Views
{
    /// <summary>
    /// Interaction logic for WidgetView.xaml
    /// </summary>
    public partial class WidgetView : UserControl
    {
        public WidgetView()
        {
            InitializeComponent();
            SizeChanged += WidgetView_SizeChanged;
        }

        private void WidgetView_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (ButtonPanel == null)
                return;

            ButtonPanel.Orientation = ActualWidth > ActualHeight ? Orientation.Horizontal : Orientation.Vertical;
        }
    }
}
