using System.Windows.Controls;
using System.Windows.Data;
using ElleVo.Geodetics.Controls;

namespace ElleVo.Geodetics.Utilities.Views
{
    /// <summary>
    /// The range/bearing window's view: the start position entry (whose grid or geographic mode
    /// the view model follows) above the rest of the view model's content.
    /// </summary>
    public class GeoDirectInverseView : UserControl
    {
        public GeoDirectInverseView()
        {
            DirectStart = new Coordinate2DControl();
            var content = new ContentControl();
            content.SetBinding(ContentControl.ContentProperty, new Binding());

            var panel = new DockPanel();
            DockPanel.SetDock(DirectStart, Dock.Top);
            panel.Children.Add(DirectStart);
            panel.Children.Add(content);
            Content = panel;
        }

        /// <summary>
        /// The start position control.
        /// </summary>
        public Coordinate2DControl DirectStart { get; }
    }
}
