/*
 * Arranges the widget's button panel to match the control's shape on every size change: horizontal
 * when the control is wider than it is tall, vertical otherwise.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.IO.Telvalor.Hypermag.Views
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

        private void WidgetView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // No layout change is made until the panel exists.
            if (ButtonPanel == null)
                return;

            ButtonPanel.Orientation = ActualWidth > ActualHeight ? Orientation.Horizontal : Orientation.Vertical;
        }
    }
}
