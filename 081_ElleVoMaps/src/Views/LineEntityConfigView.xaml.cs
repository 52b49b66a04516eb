using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    /// <summary>
    /// Interaction logic for LineEntityConfigView.xaml
    /// </summary>
    public partial class LineEntityConfigView : UserControl
    {
        /// <summary>
        /// This constructor does not call InitializeComponent.
        /// </summary>
        public LineEntityConfigView()
        {
        }
    }
}
